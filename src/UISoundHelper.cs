/// <summary>
/// Plays the voice lines of the menus: a character's voice of the given number.
/// </summary>
public static class UISoundHelper
{
    /// <summary>
    /// For example, character 1001 with voice 3 plays cue "v_100103" of its voice sheet.
    /// </summary>
    public static void VoicePlay(int characterID, int voiceIndex)
    {
        SoundManager.PlayVoice(string.Format("VOICE/CHARACTER_{0}", characterID), string.Format("v_{0}{1:00}", characterID, voiceIndex));
    }

    public static void VoicePlay(int characterID, ApiConstants.VoiceType voiceType)
    {
        VoicePlay(characterID, (int)voiceType);
    }

    /// <summary>
    /// A cue of the character's voice sheet given by name, such as "chara_launch".
    /// </summary>
    public static void VoicePlay(int characterID, string cueName)
    {
        SoundManager.PlayVoice(string.Format("VOICE/CHARACTER_{0}", characterID), cueName);
    }
}
