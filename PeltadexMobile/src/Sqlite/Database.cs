using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;
using MetaData = Peltadex.Mobile.Sqlite.TableMetaData;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// One open database file holding a table per mapped class. Statements take their values as ?
	/// arguments and are kept prepared until FlushQueryCache. Every row inserted, updated or deleted
	/// raises DataChanged once its statement has run. Calls may come from any thread; each statement
	/// runs under the database's lock.
	/// </summary>
	public class Database
	{
		private const int MaxCachedStatements = 200;

		private readonly object m_lock = new object();
		private readonly string m_path;
		private SqliteConnection m_conn;
		private readonly Dictionary<string, sqlite3_stmt> m_statements = new Dictionary<string, sqlite3_stmt>();
		private readonly Dictionary<string, ObjectCache> m_caches = new Dictionary<string, ObjectCache>();
		private readonly List<DataChangedArgs> m_changes = new List<DataChangedArgs>();
		private readonly delegate_update m_updateHook;

		public Database(string path, OpenFlags flags)
		{
			m_path = path;
			var mode = (flags & OpenFlags.SQLITE_OPEN_CREATE) != 0 ? SqliteOpenMode.ReadWriteCreate
				: (flags & OpenFlags.SQLITE_OPEN_READWRITE) != 0 ? SqliteOpenMode.ReadWrite : SqliteOpenMode.ReadOnly;
			// Not pooled: Close must really close the file, because callers delete and recreate it.
			m_conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false }.ToString());
			try
			{
				m_conn.Open();
			}
			catch (SqliteException e)
			{
				throw new Exception(string.Format("Cannot open {0}: {1}", path, e.Message));
			}
			m_updateHook = (user, type, db, table, rowid) => m_changes.Add(new DataChangedArgs((ChangeType)type, table.utf8_to_string(), rowid));
			raw.sqlite3_update_hook(m_conn.Handle, m_updateHook, null);
		}

		public event EventHandler<DataChangedArgs> DataChanged;

		/// <summary>
		/// Applied to every item read; the item it returns is the one handed out.
		/// </summary>
		public Func<object, object> ReadItemHook { get; set; }

		/// <summary>
		/// Applied to every item before Insert or Update writes it; it may throw to refuse the write.
		/// </summary>
		public Func<object, object> WriteItemHook { get; set; }

		public void Close()
		{
			lock (m_lock)
			{
				if (m_conn == null)
					return;
				FlushQueryCache();
				FlushObjectCaches();
				m_conn.Dispose();
				m_conn = null;
			}
		}

		public Transaction NewTransaction()
		{
			return new Transaction(this);
		}

		internal void Rollback()
		{
			lock (m_lock)
			{
				// SQLite ends a transaction itself on some errors; there is nothing left to roll back then.
				if (m_conn != null && raw.sqlite3_get_autocommit(m_conn.Handle) == 0)
					Execute("rollback");
				FlushObjectCaches();
			}
		}

		#region Schema

		public static string CreateTableString(Type type, OnCreateConstraint constraint)
		{
			return MetaData.GetMetaData(type).CreateSql(constraint);
		}

		public Table<T> CreateTable<T>(OnCreateConstraint constraint)
		{
			CreateTable(typeof(T), null, constraint);
			return Table<T>();
		}

		/// <summary>
		/// Creates the table of the type, from the given metadata or, when null, the type's own.
		/// </summary>
		public void CreateTable(Type type, MetaData meta, OnCreateConstraint constraint)
		{
			Execute((meta ?? MetaData.GetMetaData(type)).CreateSql(constraint));
		}

		public MetaData TableMetaData<T>()
		{
			return MetaData.GetMetaData(typeof(T));
		}

		public MetaData TableMetaData(Type type)
		{
			return MetaData.GetMetaData(type);
		}

		#endregion

		#region Rows

		public Table<T> Table<T>()
		{
			return new Table<T>(this, MetaData.GetMetaData(typeof(T)), new List<LambdaExpression>());
		}

		public Table Table(Type type)
		{
			return new Table(this, MetaData.GetMetaData(type), new List<LambdaExpression>());
		}

		/// <summary>
		/// The row with that primary key, or null.
		/// </summary>
		public T Find<T>(object primaryKey)
		{
			var meta = MetaData.GetMetaData(typeof(T));
			var key = ColumnMetaData.ToDb(primaryKey);
			lock (m_lock)
			{
				ObjectCache cache;
				object item;
				if (m_caches.TryGetValue(meta.Name, out cache) && cache.Items.TryGetValue(key, out item))
					return (T)item;
				item = Query(meta, "select * from \"" + meta.Name + "\" where \"" + meta.Key().Name + "\" = ?", new[] { key }).FirstOrDefault();
				if (item != null && cache != null)
					cache.Add(key, item);
				return (T)item;
			}
		}

		/// <summary>
		/// The row with that primary key; throws when there is none.
		/// </summary>
		public T Get<T>(object primaryKey)
		{
			var item = Find<T>(primaryKey);
			if (item == null)
				throw new Exception(string.Format("No {0} row with key {1}", typeof(T).Name, primaryKey));
			return item;
		}

		/// <summary>
		/// Inserts the item into the table of its class and returns the number of rows inserted. An
		/// auto-increment key is left to SQLite and written back into the item.
		/// </summary>
		public int Insert(object item, OnInsertConstraint constraint = OnInsertConstraint.SqliteDefault)
		{
			item = WriteItemHook == null ? item : WriteItemHook(item);
			var meta = MetaData.GetMetaData(item.GetType());
			var columns = meta.Columns.Where(c => !(meta.PKAutoInc && c == meta.PrimaryKey)).ToList();
			var sql = Sqlite.Sql("insert ", constraint == OnInsertConstraint.Ignore ? "or ignore " : constraint == OnInsertConstraint.Replace ? "or replace " : string.Empty,
				"into \"", meta.Name, "\" (", string.Join(", ", columns.Select(c => "\"" + c.Name + "\"")), ") values (", string.Join(", ", columns.Select(c => "?")), ")");
			lock (m_lock)
			{
				int changes = Execute(sql, columns.Select(c => c.Get(item)).ToArray());
				if (changes == 1 && meta.PKAutoInc)
					meta.PrimaryKey.Set(item, meta.PrimaryKey.FromDb(raw.sqlite3_last_insert_rowid(m_conn.Handle)));
				return changes;
			}
		}

		/// <summary>
		/// Writes every column of the item to the row with its primary key; returns the rows changed.
		/// </summary>
		public int Update(object item)
		{
			item = WriteItemHook == null ? item : WriteItemHook(item);
			var meta = MetaData.GetMetaData(item.GetType());
			var key = meta.Key();
			var columns = meta.Columns.Where(c => c != key).ToList();
			var sql = Sqlite.Sql("update \"", meta.Name, "\" set ", string.Join(", ", columns.Select(c => "\"" + c.Name + "\" = ?")), " where \"", key.Name, "\" = ?");
			return Execute(sql, columns.Select(c => c.Get(item)).Concat(new[] { key.Get(item) }).ToArray());
		}

		internal int UpdateColumn(MetaData meta, string column, object value, object primaryKey)
		{
			var col = meta.Column(column);
			if (col == null)
				throw new Exception(string.Format("{0} has no column {1}", meta.Name, column));
			return Execute(Sqlite.Sql("update \"", meta.Name, "\" set \"", col.Name, "\" = ? where \"", meta.Key().Name, "\" = ?"), new[] { value, primaryKey });
		}

		public int Delete(object item)
		{
			var meta = MetaData.GetMetaData(item.GetType());
			return Execute(Sqlite.Sql("delete from \"", meta.Name, "\" where \"", meta.Key().Name, "\" = ?"), new[] { meta.Key().Get(item) });
		}

		internal int DeleteWhere(MetaData meta, List<LambdaExpression> where)
		{
			var sql = new StringBuilder("delete from \"").Append(meta.Name).Append('"');
			var args = new List<object>();
			SqlWhere.Append(meta, where, sql, args);
			return Execute(sql.ToString(), args.ToArray());
		}

		internal List<object> Select(MetaData meta, List<LambdaExpression> where)
		{
			var sql = new StringBuilder("select * from \"").Append(meta.Name).Append('"');
			var args = new List<object>();
			SqlWhere.Append(meta, where, sql, args);
			return Query(meta, sql.ToString(), args.ToArray());
		}

		#endregion

		#region Raw SQL

		/// <summary>
		/// Same as Sqlite.Sql.
		/// </summary>
		public string Sql(params object[] parts)
		{
			return Sqlite.Sql(parts);
		}

		/// <summary>
		/// Runs a statement and returns the number of rows it changed. When expectedChanges is given
		/// and differs, a warning is logged.
		/// </summary>
		public int Execute(string sql, object[] args = null, int expectedChanges = -1)
		{
			int changes;
			List<DataChangedArgs> changed;
			lock (m_lock)
			{
				var stmt = Prepare(sql, args);
				try
				{
					while (Step(stmt, sql))
					{
					}
				}
				finally
				{
					raw.sqlite3_reset(stmt);
				}
				changes = raw.sqlite3_changes(m_conn.Handle);
				changed = new List<DataChangedArgs>(m_changes);
				m_changes.Clear();
				foreach (var name in changed.Select(c => c.TableName).Distinct())
					FlushObjectCache(name);
			}
			if (expectedChanges >= 0 && changes != expectedChanges && Sqlite.Log != null)
				Sqlite.Log.Warn(this, string.Format("{0} rows changed instead of {1}: {2}", changes, expectedChanges, sql));
			var handler = DataChanged;
			if (handler != null)
				foreach (var change in changed)
					handler(this, change);
			return changes;
		}

		/// <summary>
		/// The first column of the first row as an int; NULL or no row gives 0.
		/// </summary>
		public int ExecuteScalar(string sql, object[] args = null)
		{
			lock (m_lock)
			{
				var stmt = Prepare(sql, args);
				try
				{
					return Step(stmt, sql) && raw.sqlite3_column_type(stmt, 0) != raw.SQLITE_NULL ? (int)raw.sqlite3_column_int64(stmt, 0) : 0;
				}
				finally
				{
					raw.sqlite3_reset(stmt);
				}
			}
		}

		/// <summary>
		/// Reads the rows of a query into items of T, matching result columns to T's columns by name.
		/// </summary>
		public IEnumerable<T> EnumRows<T>(string sql, object[] args)
		{
			return Query(MetaData.GetMetaData(typeof(T)), sql, args).Cast<T>().ToList();
		}

		private List<object> Query(MetaData meta, string sql, object[] args)
		{
			var items = new List<object>();
			lock (m_lock)
			{
				var stmt = Prepare(sql, args);
				try
				{
					var columns = new ColumnMetaData[raw.sqlite3_column_count(stmt)];
					for (int i = 0; i != columns.Length; ++i)
						columns[i] = meta.Column(raw.sqlite3_column_name(stmt, i).utf8_to_string());
					while (Step(stmt, sql))
					{
						var item = meta.New();
						for (int i = 0; i != columns.Length; ++i)
							if (columns[i] != null)
								columns[i].Set(item, columns[i].FromDb(Value(stmt, i)));
						items.Add(item);
					}
				}
				finally
				{
					raw.sqlite3_reset(stmt);
				}
			}
			return ReadItemHook == null ? items : items.Select(ReadItemHook).ToList();
		}

		private sqlite3_stmt Prepare(string sql, object[] args)
		{
			if (m_conn == null)
				throw new Exception(string.Format("Database {0} is closed", m_path));
			sqlite3_stmt stmt;
			if (!m_statements.TryGetValue(sql, out stmt))
			{
				if (m_statements.Count == MaxCachedStatements)
					FlushQueryCache();
				if (raw.sqlite3_prepare_v2(m_conn.Handle, sql, out stmt) != raw.SQLITE_OK)
					throw Error(sql);
				m_statements.Add(sql, stmt);
			}
			raw.sqlite3_clear_bindings(stmt);
			for (int i = 0; args != null && i != args.Length; ++i)
			{
				var value = ColumnMetaData.ToDb(args[i]);
				var bytes = value as byte[];
				int rc = value == null ? raw.sqlite3_bind_null(stmt, i + 1)
					: value is long ? raw.sqlite3_bind_int64(stmt, i + 1, (long)value)
					: value is double ? raw.sqlite3_bind_double(stmt, i + 1, (double)value)
					: bytes == null ? raw.sqlite3_bind_text(stmt, i + 1, (string)value)
					: bytes.Length == 0 ? raw.sqlite3_bind_zeroblob(stmt, i + 1, 0)
					: raw.sqlite3_bind_blob(stmt, i + 1, bytes);
				if (rc != raw.SQLITE_OK)
					throw Error(sql);
			}
			return stmt;
		}

		private bool Step(sqlite3_stmt stmt, string sql)
		{
			int rc = raw.sqlite3_step(stmt);
			if (rc == raw.SQLITE_ROW)
				return true;
			if (rc == raw.SQLITE_DONE)
				return false;
			throw Error(sql);
		}

		private static object Value(sqlite3_stmt stmt, int i)
		{
			switch (raw.sqlite3_column_type(stmt, i))
			{
				case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(stmt, i);
				case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(stmt, i);
				case raw.SQLITE_TEXT: return raw.sqlite3_column_text(stmt, i).utf8_to_string();
				case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(stmt, i).ToArray();
				default: return null;
			}
		}

		private Exception Error(string sql)
		{
			var message = string.Format("{0} ({1})", raw.sqlite3_errmsg(m_conn.Handle).utf8_to_string(), sql);
			if (Sqlite.Log != null)
				Sqlite.Log.Error(this, message);
			return new Exception(message);
		}

		#endregion

		#region Caches

		/// <summary>
		/// Finalizes the prepared statements; they are prepared again when next used.
		/// </summary>
		public void FlushQueryCache()
		{
			lock (m_lock)
			{
				foreach (var stmt in m_statements.Values)
					stmt.Dispose();
				m_statements.Clear();
			}
		}

		/// <summary>
		/// Find and Get keep up to capacity items of the type by key; a table's cache is dropped
		/// whenever one of its rows changes.
		/// </summary>
		public void SetObjectCacheCapacity(Type type, int capacity)
		{
			lock (m_lock)
				m_caches[MetaData.GetMetaData(type).Name] = new ObjectCache(capacity);
		}

		public void FlushObjectCache(Type type)
		{
			FlushObjectCache(MetaData.GetMetaData(type).Name);
		}

		public void FlushObjectCaches()
		{
			lock (m_lock)
				foreach (var cache in m_caches.Values)
					cache.Clear();
		}

		private void FlushObjectCache(string tableName)
		{
			ObjectCache cache;
			lock (m_lock)
				if (m_caches.TryGetValue(tableName, out cache))
					cache.Clear();
		}

		/// <summary>
		/// Items by key, dropping the oldest when full.
		/// </summary>
		private sealed class ObjectCache
		{
			private readonly int m_capacity;
			private readonly Queue<object> m_order = new Queue<object>();
			public readonly Dictionary<object, object> Items = new Dictionary<object, object>();

			public ObjectCache(int capacity)
			{
				m_capacity = capacity;
			}

			public void Add(object key, object item)
			{
				if (m_capacity <= 0)
					return;
				if (Items.Count == m_capacity)
					Items.Remove(m_order.Dequeue());
				Items.Add(key, item);
				m_order.Enqueue(key);
			}

			public void Clear()
			{
				Items.Clear();
				m_order.Clear();
			}
		}

		#endregion
	}
}
