namespace Peltadex.Mobile
{
	/// <summary>
	/// The app's logger: a subclass writes the entries, the static methods send every entry to the
	/// instance given to SetInstance. Until one is set, entries are dropped.
	/// </summary>
	public abstract class Log
	{
		private static Log s_instance;
		private string m_AppTag;

		public static Log Instance { get { return s_instance; } }

		/// <summary>
		/// appTag is passed with every entry the instance writes.
		/// </summary>
		public static void SetInstance(Log log, string appTag)
		{
			if (log != null)
				log.m_AppTag = appTag;
			s_instance = log;
		}

		public static void Debug(object sender, string msg)	{ Emit(ELevel.Debug, sender, msg); }
		public static void Info(object sender, string msg)	{ Emit(ELevel.Info, sender, msg); }
		public static void Warn(object sender, string msg)	{ Emit(ELevel.Warn, sender, msg); }
		public static void Error(object sender, string msg)	{ Emit(ELevel.Error, sender, msg); }

		/// <summary>
		/// The exception's type, message and stack follow the message on the next lines.
		/// </summary>
		public static void Exception(object sender, string msg, System.Exception e)
		{
			Emit(ELevel.Exception, sender, e == null ? msg : msg + "\n" + e);
		}
		public static void Exception(object sender, System.Exception e, string msg)
		{
			Exception(sender, msg, e);
		}

		protected abstract void Write(ELevel level, string appTag, string senderTag, string msg);

		/// <summary>
		/// A string sender is used as the tag as it is; any other sender gives its type name, plus
		/// its InstanceId when it has one.
		/// </summary>
		private static void Emit(ELevel level, object sender, string msg)
		{
			Log log = s_instance;
			if (log == null)
				return;
			string senderTag;
			if (sender == null)
				senderTag = string.Empty;
			else if (sender is string)
				senderTag = (string)sender;
			else if (sender is IInstanceId)
				senderTag = sender.GetType().Name + "#" + ((IInstanceId)sender).InstanceId;
			else
				senderTag = sender.GetType().Name;
			log.Write(level, log.m_AppTag, senderTag, msg);
		}
	}
}
