namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Raised by the ORM: SQLite errors, a missing row for Get, a closed database, a class that
	/// cannot be mapped.
	/// </summary>
	public class Exception : System.Exception
	{
		public Exception(string message)
			: base(message)
		{
		}
	}
}
