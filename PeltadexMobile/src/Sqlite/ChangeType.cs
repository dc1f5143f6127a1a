namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// The kind of row change, with SQLite's update-hook codes.
	/// </summary>
	public enum ChangeType
	{
		DELETE = 9,
		INSERT = 18,
		UPDATE = 23,
		Delete = DELETE,
	}
}
