/*
 * Forwards each of the Sqlite layer's log calls to the app's static Log at the same level, with
 * the same sender, message and exception.
 */
using Peltadex.Mobile;

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Hands the Sqlite layer's log messages to the app's log.
    /// </summary>
    public class SqliteLogger : ILog
    {
        public void Exception(object sender, string message, System.Exception e) { Log.Exception(sender, message, e); }
        public void Error(object sender, string message) { Log.Error(sender, message); }
        public void Warn(object sender, string message) { Log.Warn(sender, message); }
        public void Info(object sender, string message) { Log.Info(sender, message); }
        public void Debug(object sender, string message) { Log.Debug(sender, message); }
    }
}
