using System.Collections;
using UnityEngine;

/// <summary>
/// The battle camera; an animation holds it for the clip's length.
/// </summary>
public class BattleCameraController : SimpleSingleton<BattleCameraController>
{
    public Coroutine PlayAnimation(CameraBehaviour_Animation.AnimationTypes type, CameraAnimation clip, Transform origin)
    {
        return StartCoroutine(Play_IE(clip));
    }

    private IEnumerator Play_IE(CameraAnimation clip)
    {
        yield return new WaitForSeconds(clip != null ? clip.Length : 1f);
    }
}
