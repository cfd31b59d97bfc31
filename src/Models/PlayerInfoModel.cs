namespace Models
{
	/// <summary>
	/// What a player shows the other players of an online quest; sent as a Photon player property.
	/// </summary>
	public class PlayerInfoModel : WebModelBase
	{
		public string nickname { get; set; }

		public string view_id { get; set; }

		public bool IsOnline { get; set; }

		public static PlayerInfoModel GenerateMyModel()
		{
			UserInfos userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
			PlayerInfoModel model = new PlayerInfoModel();
			model.nickname = userInfos.nickname;
			model.view_id = userInfos.view_id;
			return model;
		}
	}
}
