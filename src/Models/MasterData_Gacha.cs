/*
 * Describes one gacha row. Its raw codes are exposed as enums, and its prices are gathered from
 * the price table by gacha_id. It counts as open while one of its periods in the period table
 * contains the current time.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Gacha : WebModelBase
	{
		public enum Types
		{
			Normal = 0,
			Free = 1
		}

		/// <summary>
		/// What draw_type a gacha gives.
		/// </summary>
		public enum DrawType
		{
			CardOnly = 1,
			GadgetOnly = 2,
			CardAndGadget = 3
		}

		public int gacha_id { get; set; }

		public int gacha_type { get; set; }

		public int draw_type { get; set; }

		public string name { get; set; }

		public string description { get; set; }

		public string banner_url { get; set; }

		public Types GachaType
		{
			get { return (Types)gacha_type; }
		}

		public string BannerURL
		{
			get { return banner_url; }
		}

		public List<MasterData_GachaPrice> GachaPrices
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.GachaPrices.FindAll((MasterData_GachaPrice x) => x.gacha_id == gacha_id); }
		}

		public bool IsOpen
		{
			// Period type 1 marks gacha periods, so this checks the periods whose period_id is
			// this gacha_id.
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.IsInAnyPeriod(1, gacha_id); }
		}
	}
}
