/// <summary>
/// One explanation of the tutorial: the localization key of its text and where its frame and guide sit.
/// </summary>
public class TutorialDialog
{
	public enum FrameAnchors
	{
		Center,
		Top,
		Bottom
	}

	public enum NaviAnchors
	{
		Left,
		Right
	}

	public FrameAnchors FrameAnchor;

	public NaviAnchors NaviAnchor;

	public string ContentKey;

	public bool DisplayIcon;
}
