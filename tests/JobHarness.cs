using System;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using MobileBullet;
using MobileBulletServer;
using SkiaSharp;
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

		/// <summary>Polls every 100 ms until the condition holds; false when it has not within the time.</summary>
		public static bool Until(Func<bool> done, int timeoutMs = 15000)
		{
			for(DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs); !done(); Thread.Sleep(100))
				if(DateTime.UtcNow > end)
					return false;
			return true;
		}

		/// <summary>Waits until the server holds what the app sent.</summary>
		public T Sent<T>(Func<T, bool> match) where T : MobileBaseData
		{
			T row = null;
			Assert.True(Until(() => (row = Server.State.Rows<T>().FirstOrDefault(match)) != null), "the server got no such " + typeof(T).Name);
			return row;
		}

		/// <summary>A file the media picker hands over: a JPEG of that size, or (size 0) that many random bytes.</summary>
		public string MediaFile(string name, int width, int height, int bytes = 0)
		{
			string path = Path.Combine(DataDir, "picked", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if(bytes != 0)
			{
				var data = new byte[bytes];
				new Random(1).NextBytes(data);
				File.WriteAllBytes(path, data);
				return path;
			}
			using(var bitmap = new SKBitmap(width, height))
			{
				using(var canvas = new SKCanvas(bitmap))
					canvas.Clear(SKColors.SteelBlue);
				using(SKData jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
					File.WriteAllBytes(path, jpeg.ToArray());
			}
			return path;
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
