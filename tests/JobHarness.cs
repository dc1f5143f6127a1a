using System;
using System.IO;
using AndroidHost;
using MobileBulletServer;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// A job run from the program's start: the back-end stand-in on a free loopback port (the login
	/// address pointed at it), and the app in the Android host with a fresh data dir (test helper).
	/// </summary>
	public sealed class JobHarness : IDisposable
	{
		public readonly Server Server;
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "zenvotro-job-" + Guid.NewGuid().ToString("N"));
		public AppHost Host { get; private set; }

		public JobHarness(ServerOptions options = null)
		{
			Server = Server.Start(options ?? new ServerOptions());
			Environment.SetEnvironmentVariable("ZENVOTRO_LOGIN_URL", Server.LoginUrlFormat);
		}

		/// <summary>Starts the app (again, with the same data dir), with a board link when given.</summary>
		public AppHost Start(string link = null)
		{
			Host?.Dispose();
			Host = new AppHost(DataDir, AppHost.AppManifestPath);
			Host.Launch(link);
			return Host;
		}

		/// <summary>Opens the user's board from its link, accepts the licence and waits for home.</summary>
		public AppHost SignedIn(string hashkey = "HK1")
		{
			Start(Server.BoardLink(hashkey));
			Host.Tap("btn");
			Assert.True(Host.WaitFor("#btn_board"), Host.Screen());
			return Host;
		}

		public void Dispose()
		{
			Host?.Dispose();
			Server.Dispose();
			Environment.SetEnvironmentVariable("ZENVOTRO_LOGIN_URL", null);
			// The data dir stays: the app's log thread, never stopped (as on a device), may still write to it.
		}
	}
}
