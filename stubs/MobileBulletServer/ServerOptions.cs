// Stand-in for the app's real back end: the settings the stand-in server starts with.
using System;
using System.IO;

namespace MobileBulletServer
{
    /// <summary>
    /// How the stand-in starts: where it listens, the seed it loads, and the values that put the app
    /// behind one of its gates (update, not started, closed).
    /// </summary>
    public class ServerOptions
    {
        /// <summary>
        /// The address to listen on; port 0 picks a free loopback port.
        /// </summary>
        public string Urls { get; set; } = "http://127.0.0.1:0";

        public string SeedFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "seed", "seed.json");

        /// <summary>
        /// GetInterfaceVersion's MinimumRequiredVersion; above the app's 44 it shows the update
        /// screen, and calls made with an older version get UnsupportedVersionFault.
        /// </summary>
        public int RequiredVersion { get; set; } = 44;

        /// <summary>
        /// The board's dates; unset they are 30 days before and after the server's start.
        /// </summary>
        public DateTimeOffset? BoardStart { get; set; }
        public DateTimeOffset? BoardEnd { get; set; }

        /// <summary>
        /// Writes one line per call to the console.
        /// </summary>
        public bool LogCalls { get; set; }
    }
}
