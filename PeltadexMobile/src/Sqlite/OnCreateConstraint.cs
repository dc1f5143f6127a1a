namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// What CREATE TABLE does when the table exists: fail (SQLite's default) or keep it.
	/// </summary>
	public enum OnCreateConstraint
	{
		SqliteDefault,
		Ignore,
	}
}
