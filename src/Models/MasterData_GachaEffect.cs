using System.Collections;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// For a gacha and the best rarity drawn, how many of each effect rarity are in the lot the
	/// animation draws from: rates maps effect rarity id to count.
	/// </summary>
	public class MasterData_GachaEffect : WebModelBase
	{
		public int gacha_id { get; set; }

		public int rarity_id { get; set; }

		public Hashtable rates { get; set; }

		public Dictionary<int, int> RateDict
		{
			get
			{
				Dictionary<int, int> result = new Dictionary<int, int>();
				if (rates != null)
				{
					foreach (DictionaryEntry entry in rates)
					{
						result[int.Parse((string)entry.Key)] = System.Convert.ToInt32(entry.Value);
					}
				}
				return result;
			}
		}
	}
}
