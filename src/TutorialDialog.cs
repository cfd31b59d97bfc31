/// <summary>
/// One explanation of the tutorial: the localization key of its text and where its frame sits.
/// </summary>
public class TutorialDialog
{
	public enum FrameAnchors
	{
		Top
	}

	public FrameAnchors FrameAnchor;

	public string ContentKey;
}
