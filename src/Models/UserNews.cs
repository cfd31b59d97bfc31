using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// News ids: force ones open by themselves, list ones mark the news button until read.
	/// </summary>
	public class UserNews : WebModelBase
	{
		public List<int> force { get; set; }

		public List<int> list { get; set; }

		public void Clear()
		{
			force = null;
			list = null;
		}
	}
}
