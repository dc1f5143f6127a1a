using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// A query over the rows of one table, for a class known only at run time. Where clauses may be
	/// written against any base class or interface of the row class; they are run as SQL when the
	/// query is enumerated.
	/// </summary>
	public class Table : IEnumerable
	{
		internal readonly Database m_db;
		internal readonly TableMetaData m_meta;
		internal readonly List<LambdaExpression> m_where;

		internal Table(Database db, TableMetaData meta, List<LambdaExpression> where)
		{
			m_db = db;
			m_meta = meta;
			m_where = where;
		}

		public Table Where<TBase>(Expression<Func<TBase, bool>> predicate)
		{
			return new Table(m_db, m_meta, With(predicate));
		}

		public int Delete(object item)
		{
			return m_db.Delete(item);
		}

		/// <summary>
		/// Deletes the rows of this query that also match the predicate.
		/// </summary>
		public int Delete<TBase>(Expression<Func<TBase, bool>> predicate)
		{
			return m_db.DeleteWhere(m_meta, With(predicate));
		}

		internal List<LambdaExpression> With(LambdaExpression predicate)
		{
			return new List<LambdaExpression>(m_where) { predicate };
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_db.Select(m_meta, m_where).GetEnumerator();
		}
	}
}
