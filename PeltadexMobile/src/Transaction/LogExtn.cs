namespace Peltadex.Mobile.Transaction
{
	/// <summary>
	/// Log calls in extension form, with the object the message comes from as the sender.
	/// </summary>
	public static class LogExtn
	{
		public static void Warn(this object sender, string msg)
		{
			Log.Warn(sender, msg);
		}

		public static void Exception(this object sender, string msg, System.Exception e)
		{
			Log.Exception(sender, msg, e);
		}
	}
}
