namespace Models
{
	/// <summary>
	/// The title banner: its image and the page it opens.
	/// </summary>
	public class TopBannerModel
	{
		public string image { get; set; }

		public string url { get; set; }
	}
}
