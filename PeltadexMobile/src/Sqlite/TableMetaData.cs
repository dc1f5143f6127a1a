using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// The table of a mapped class: named after the class, with a column for each instance property
	/// that has a getter and a setter, the getter public or the property marked [Column], and that
	/// is neither [Ignore] nor named by [IgnoreColumns].
	/// </summary>
	public class TableMetaData
	{
		private static readonly ConcurrentDictionary<Type, TableMetaData> s_MetaData = new ConcurrentDictionary<Type, TableMetaData>();

		private readonly Dictionary<string, ColumnMetaData> m_ByName;

		public static TableMetaData GetMetaData(Type type)
		{
			return s_MetaData.GetOrAdd(type, t => new TableMetaData(t));
		}

		private TableMetaData(Type type)
		{
			Type = type;
			Name = type.Name;

			var ignored = new HashSet<string>(type.GetCustomAttributes<IgnoreColumnsAttribute>(true).SelectMany(a => a.Names));
			var props = new List<PropertyInfo>();
			for (var t = type; t != null; t = t.BaseType)
				props.InsertRange(0, t.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(p => p.MetadataToken));

			m_ByName = new Dictionary<string, ColumnMetaData>(StringComparer.OrdinalIgnoreCase);
			var columns = new List<ColumnMetaData>();
			foreach (var p in props)
			{
				// An [Ignore] in a base class also leaves out the overrides below it.
				if (Attribute.IsDefined(p, typeof(IgnoreAttribute), true))
					ignored.Add(p.Name);
				if (p.GetIndexParameters().Length != 0 || p.GetMethod == null || p.SetMethod == null || m_ByName.ContainsKey(p.Name)
				    || !(p.GetMethod.IsPublic || Attribute.IsDefined(p, typeof(ColumnAttribute), true)) || ignored.Contains(p.Name))
					continue;
				var column = new ColumnMetaData(p);
				m_ByName.Add(p.Name, column);
				columns.Add(column);
			}
			Columns = columns.OrderBy(c => c.Order).ToList().AsReadOnly();

			var table = type.GetCustomAttribute<TableAttribute>(true);
			if (table != null && table.PrimaryKey != null)
			{
				PrimaryKey = Column(table.PrimaryKey);
				if (PrimaryKey == null)
					throw new Exception(string.Format("{0}: primary key {1} is not a column", Name, table.PrimaryKey));
				PKAutoInc = table.PKAutoInc;
			}
		}

		public Type Type { get; private set; }
		public string Name { get; private set; }
		public IList<ColumnMetaData> Columns { get; private set; }
		internal ColumnMetaData PrimaryKey { get; private set; }
		internal bool PKAutoInc { get; private set; }

		/// <summary>
		/// The column of that name, or null.
		/// </summary>
		internal ColumnMetaData Column(string name)
		{
			ColumnMetaData column;
			return m_ByName.TryGetValue(name, out column) ? column : null;
		}

		internal ColumnMetaData Key()
		{
			if (PrimaryKey == null)
				throw new Exception(string.Format("{0} has no primary key", Name));
			return PrimaryKey;
		}

		internal object New()
		{
			return Activator.CreateInstance(Type, true);
		}

		/// <summary>
		/// A new item with the column values of the given one (a shallow copy of what is stored).
		/// </summary>
		public object Clone(object item)
		{
			var clone = New();
			foreach (var column in Columns)
				column.Set(clone, column.Get(item));
			return clone;
		}

		internal string CreateSql(OnCreateConstraint constraint)
		{
			var sb = new StringBuilder(constraint == OnCreateConstraint.Ignore ? "create table if not exists \"" : "create table \"");
			sb.Append(Name).Append("\" (");
			sb.Append(string.Join(", ", Columns.Select(c => "\"" + c.Name + "\" " + c.SqlType
				+ (c == PrimaryKey ? (PKAutoInc ? " primary key autoincrement" : " primary key") : string.Empty))));
			return sb.Append(")").ToString();
		}
	}
}
