/// <summary>
/// Cue names of a character's voice sheet played by the menus.
/// </summary>
public static class VoiceIndex
{
	public const string chara_deck_rnd = "chara_deck_rnd";
}
