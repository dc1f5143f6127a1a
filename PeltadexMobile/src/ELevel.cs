namespace Peltadex.Mobile
{
	/// <summary>
	/// Severity of a log entry, lowest first; loggers print the first letter of the name.
	/// </summary>
	public enum ELevel
	{
		Debug,
		Info,
		Warn,
		Error,
		Exception,
	}
}
