namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Conflict handling of an INSERT: fail (SQLite's default), keep the existing row, or replace it.
	/// </summary>
	public enum OnInsertConstraint
	{
		SqliteDefault,
		Ignore,
		OR_IGNORE = Ignore,
		Replace,
	}
}
