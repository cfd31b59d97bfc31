namespace Models
{
	/// <summary>
	/// What a quest campaign raises.
	/// </summary>
	public enum QuestCampaignType
	{
		QuestRareDrop = 1
	}
}
