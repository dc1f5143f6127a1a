using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// A query over the rows of the table of T; enumerating it reads the matching rows.
	/// </summary>
	public class Table<T> : Table, IEnumerable<T>
	{
		internal Table(Database db, TableMetaData meta, List<LambdaExpression> where)
			: base(db, meta, where)
		{
		}

		public Table<T> Where(Expression<Func<T, bool>> predicate)
		{
			return new Table<T>(m_db, m_meta, With(predicate));
		}

		public int Insert(T item, OnInsertConstraint constraint = OnInsertConstraint.SqliteDefault)
		{
			return m_db.Insert(item, constraint);
		}

		/// <summary>
		/// Sets one column of the row with the given primary key.
		/// </summary>
		public int Update<TValue>(Expression<Func<T, TValue>> column, TValue value, object primaryKey)
		{
			var body = column.Body.NodeType == ExpressionType.Convert ? ((UnaryExpression)column.Body).Operand : column.Body;
			return Update(((MemberExpression)body).Member.Name, value, primaryKey);
		}

		public int Update(string column, object value, object primaryKey)
		{
			return m_db.UpdateColumn(m_meta, column, value, primaryKey);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_db.Select(m_meta, m_where).Cast<T>().GetEnumerator();
		}
	}
}
