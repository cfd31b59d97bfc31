namespace Models
{
	/// <summary>
	/// The init file's settings for this app version: master_version is the master data version
	/// to load, maintenance is true while the server is closed.
	/// </summary>
	public class VersionModel : WebModelBase
	{
		public string master_version { get; set; }

		public bool maintenance { get; set; }

		/// <summary>
		/// Server addresses read by GameConfig.SetConfig: the API base (paths are appended), the
		/// master data file, the image and web page bases, the Photon server.
		/// </summary>
		public string api_url { get; set; }

		public string master_url { get; set; }

		public string image_url { get; set; }

		public string web_url { get; set; }

		public string photon_url { get; set; }

		public string MasterDataVersion
		{
			get { return master_version; }
		}

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(master_version);
		}
	}
}
