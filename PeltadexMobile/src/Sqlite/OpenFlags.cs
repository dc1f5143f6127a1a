using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// How a database file is opened; the values are SQLite's SQLITE_OPEN_* flags.
	/// </summary>
	[Flags]
	public enum OpenFlags
	{
		SQLITE_OPEN_READONLY = 0x1,
		SQLITE_OPEN_READWRITE = 0x2,
		SQLITE_OPEN_CREATE = 0x4,
		SQLITE_DEFAULT_FLAGS = SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE,
	}
}
