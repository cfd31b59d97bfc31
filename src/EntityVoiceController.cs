/// <summary>
/// A character's battle voices.
/// </summary>
public class EntityVoiceController
{
    public static string GetVoicePathForVoiceID(int voiceID)
    {
        return string.Format("Sounds/Voice/character_{0}/voice_{0}_", voiceID);
    }
}
