using System.Collections.Generic;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// A model shown as a list of rows. The rows are built once by CacheRows and built again
	/// after each model change.
	/// </summary>
	public abstract class ListModelBase : ModelBase
	{
		List<IRowBase> m_Rows;

		protected ListModelBase(IView ownerView)
			: base(ownerView)
		{
			// Subscribed first, so the rows are dropped before any view reads them again.
			ModelChanged += (s, a) => { m_Rows = null; };
		}

		/// <summary>
		/// How many kinds of row the list holds.
		/// </summary>
		public abstract int RowTypeCount { get; }

		protected abstract List<IRowBase> CacheRows();

		public List<IRowBase> Rows
		{
			get { return m_Rows ?? (m_Rows = CacheRows()); }
		}

		public int Count
		{
			get { return Rows.Count; }
		}

		public IRowBase this[int index]
		{
			get { return Rows[index]; }
		}
	}
}
