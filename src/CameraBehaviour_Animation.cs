/// <summary>
/// Camera behaviour that follows an animation; only its kinds are used.
/// </summary>
public class CameraBehaviour_Animation
{
    public enum AnimationTypes
    {
        Victory
    }
}
