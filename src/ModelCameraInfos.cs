using UnityEngine;

/// <summary>
/// The camera moves a model carries.
/// </summary>
public class ModelCameraInfos : MonoBehaviour
{
    public CameraAnimation VictoryClip = new CameraAnimation();
}
