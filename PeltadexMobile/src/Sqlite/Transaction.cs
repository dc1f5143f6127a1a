using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// A transaction begun by Database.NewTransaction; disposing it without Commit rolls it back.
	/// </summary>
	public sealed class Transaction : IDisposable
	{
		private Database m_db;

		internal Transaction(Database db)
		{
			db.Execute("begin");
			m_db = db;
		}

		public void Commit()
		{
			m_db.Execute("commit");
			m_db = null;
		}

		public void Dispose()
		{
			if (m_db != null)
			{
				var db = m_db;
				m_db = null;
				db.Rollback();
			}
		}
	}
}
