using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// One mapped property and how its values are stored: integers, bools, enums and DateTimeOffset
	/// (as UTC ticks, so stored times compare in time order) as integer; double and decimal as real;
	/// string, Guid and int[] (comma separated) as text; byte[] as blob; null as NULL.
	/// </summary>
	public class ColumnMetaData
	{
		private readonly PropertyInfo m_prop;
		private readonly Type m_type;

		internal ColumnMetaData(PropertyInfo prop)
		{
			m_prop = prop;
			m_type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
			var attr = prop.GetCustomAttribute<ColumnAttribute>(true);
			Order = attr == null ? 0 : attr.Order;
			SqlType = SqlTypeOf(m_type);
			if (SqlType == null)
				throw new Exception(string.Format("{0}.{1}: type {2} cannot be stored", prop.DeclaringType.Name, prop.Name, prop.PropertyType.Name));
		}

		public string Name { get { return m_prop.Name; } }
		public Type ClrType { get { return m_prop.PropertyType; } }
		internal int Order { get; private set; }
		internal string SqlType { get; private set; }

		public object Get(object item)
		{
			return m_prop.GetValue(item);
		}

		internal void Set(object item, object value)
		{
			m_prop.SetValue(item, value);
		}

		private static string SqlTypeOf(Type t)
		{
			if (t.IsEnum || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(bool) || t == typeof(DateTimeOffset))
				return "integer";
			if (t == typeof(double) || t == typeof(decimal))
				return "real";
			if (t == typeof(string) || t == typeof(Guid) || t == typeof(int[]))
				return "text";
			if (t == typeof(byte[]))
				return "blob";
			return null;
		}

		/// <summary>
		/// The stored form of a column value or a query argument: null, long, double, string or byte[].
		/// </summary>
		internal static object ToDb(object value)
		{
			if (value == null || value is string || value is byte[])
				return value;
			if (value is bool)
				return (bool)value ? 1L : 0L;
			if (value is DateTimeOffset)
				return ((DateTimeOffset)value).UtcTicks;
			if (value is Guid)
				return value.ToString();
			if (value is int[])
				return string.Join(",", (int[])value);
			if (value is double || value is decimal || value is float)
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (value is Enum || value is int || value is long || value is short)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture);
			throw new Exception(string.Format("Values of type {0} cannot be stored", value.GetType().Name));
		}

		/// <summary>
		/// The property value for a stored value (see ToDb).
		/// </summary>
		internal object FromDb(object value)
		{
			if (value == null)
				return m_type == ClrType && m_type.IsValueType ? Activator.CreateInstance(m_type) : null;
			if (m_type.IsEnum)
				return Enum.ToObject(m_type, value);
			if (m_type == typeof(bool))
				return Convert.ToInt64(value) != 0;
			if (m_type == typeof(DateTimeOffset))
				return new DateTimeOffset(Convert.ToInt64(value), TimeSpan.Zero);
			if (m_type == typeof(Guid))
				return Guid.Parse((string)value);
			if (m_type == typeof(int[]))
				return ((string)value).Length == 0 ? new int[0] : ((string)value).Split(',').Select(int.Parse).ToArray();
			if (m_type == typeof(byte[]))
				return value;
			return Convert.ChangeType(value, m_type, CultureInfo.InvariantCulture);
		}
	}
}
