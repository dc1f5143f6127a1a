using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Keeps a report of each unhandled exception and writes the reports to a file in the application
    /// directory, where the bug report picks them up.
    /// </summary>
    public static class CrashReporting
    {
        private static readonly List<string> m_Pending = new List<string>();

        public static string ReportPath
        {
            get { return Path.Combine(DroidAppBase<GlobalState>.ApplicationDirectory, "crash.log"); }
        }

        public static void Setup(Context context)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, a) =>
            {
                lock (m_Pending)
                    m_Pending.Add(string.Format("{0:u} {1}{2}", DateTime.UtcNow, a.ExceptionObject, Environment.NewLine));
                // The process ends after an unhandled exception, so the report is written at once.
                Flush(context);
            };
        }

        /// <summary>
        /// Appends the reports not yet written to the report file.
        /// </summary>
        public static void Flush(Context context)
        {
            lock (m_Pending)
            {
                if (m_Pending.Count == 0)
                    return;
                File.AppendAllLines(ReportPath, m_Pending);
                m_Pending.Clear();
            }
        }
    }
}
