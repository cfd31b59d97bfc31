using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The present box: total presents waiting and the ones sent along.
	/// </summary>
	public class UserPresentContainer : WebModelBase
	{
		public int total { get; set; }

		public List<UserPresentModel> list { get; set; }
	}
}
