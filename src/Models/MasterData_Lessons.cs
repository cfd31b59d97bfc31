/*
 * Holds the lesson rows and exposes the loaded list as Lessons.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Lessons : MasterDataTable<MasterData_Lesson>
	{
		public List<MasterData_Lesson> Lessons
		{
			get { return Rows; }
		}
	}
}
