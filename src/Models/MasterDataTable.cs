using System.Collections;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// One master data table: the rows of one key of the master data file.
	/// </summary>
	public class MasterDataTable<T> where T : WebModelBase
	{
		protected List<T> Rows = new List<T>();

		public bool IsLoaded { get; private set; }

		public void LoadRows(ArrayList rows)
		{
			IsLoaded = rows != null;
			Rows = IsLoaded ? (List<T>)WebModelBase.ConvertValue(rows, typeof(List<T>)) : new List<T>();
		}

		public List<T> FindAll(System.Predicate<T> match)
		{
			return Rows.FindAll(match);
		}

		public T Find(System.Predicate<T> match)
		{
			return Rows.Find(match);
		}
	}
}
