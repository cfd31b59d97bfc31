/*
 * Holds the chapter rows and exposes the loaded list as Chapters.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Chapters : MasterDataTable<MasterData_Chapter>
	{
		public List<MasterData_Chapter> Chapters
		{
			get { return Rows; }
		}
	}
}
