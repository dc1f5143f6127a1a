using System;
using System.Globalization;
using System.Text;
using SQLitePCL;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Process-wide SQLite settings, the native library's version, SQL text builders and the ORM's log.
	/// </summary>
	public static class Sqlite
	{
		static Sqlite()
		{
			Batteries_V2.Init();
		}

		/// <summary>
		/// sqlite3_config options.
		/// </summary>
		public enum ConfigOption
		{
			Serialized = 3,
		}

		/// <summary>
		/// Version of the native SQLite library in use.
		/// </summary>
		public static class NativeBinding
		{
			static NativeBinding()
			{
				Batteries_V2.Init();
			}

			public static string LibVersion() { return raw.sqlite3_libversion().utf8_to_string(); }
			public static int LibVersionNumber() { return raw.sqlite3_libversion_number(); }
			public static string SourceId() { return raw.sqlite3_sourceid().utf8_to_string(); }
		}

		/// <summary>
		/// Receives the ORM's warnings and SQLite errors; may be null.
		/// </summary>
		public static ILog Log { get; set; }

		/// <summary>
		/// Sets a process-wide option. SQLite only takes it before its first database is opened;
		/// later calls leave the mode as it is and are logged.
		/// </summary>
		public static void Configure(ConfigOption option)
		{
			int rc = raw.sqlite3_config((int)option);
			if (rc != raw.SQLITE_OK && Log != null)
				Log.Warn(null, string.Format("sqlite3_config({0}) returned {1}", option, rc));
		}

		/// <summary>
		/// Concatenates the parts (numbers in invariant form) into one SQL text.
		/// </summary>
		public static string Sql(params object[] parts)
		{
			return SqlAppend(new StringBuilder(), parts).ToString();
		}

		public static StringBuilder SqlAppend(StringBuilder sb, params object[] parts)
		{
			foreach (var part in parts)
				sb.Append(Convert.ToString(part, CultureInfo.InvariantCulture));
			return sb;
		}
	}
}
