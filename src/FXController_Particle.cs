/// <summary>
/// A particle effect; nothing is drawn, so playing shows its object.
/// </summary>
public class FXController_Particle : AFXController
{
    public void Play()
    {
        gameObject.SetActive(true);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }
}
