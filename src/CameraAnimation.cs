/// <summary>
/// A camera move of a model, in seconds.
/// </summary>
[System.Serializable]
public class CameraAnimation
{
    public float Length = 1f;
}
