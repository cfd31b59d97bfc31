using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// What this login gave: bonus is non-zero when a login bonus was given today.
	/// </summary>
	public class UserLoginInfos : WebModelBase
	{
		private bool receivedLoginBonus;

		public int bonus { get; set; }

		public int comeback_rank { get; set; }

		public List<UserEventBonusInfo> event_bonus { get; set; }

		public bool HaveToViewLoginBonusWindow
		{
			get { return bonus != 0 && !receivedLoginBonus; }
		}

		public void SetReceivedLoginBonus(bool received)
		{
			receivedLoginBonus = received;
		}
	}
}
