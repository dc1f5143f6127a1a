using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Zenvotro.Tests
{
	/// <summary>
	/// A loopback TCP relay in front of the server stand-in that passes what the app sends at a slow
	/// network's rate, so an upload lasts long enough to be seen and stopped (test helper).
	/// </summary>
	public sealed class SlowRelay : IDisposable
	{
		readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
		readonly int m_BackPort;
		readonly int m_BytesPerSecond;

		public SlowRelay(string backAddress, int bytesPerSecond)
		{
			m_BackPort = int.Parse(backAddress.Substring(backAddress.LastIndexOf(':') + 1));
			m_BytesPerSecond = bytesPerSecond;
			m_Listener.Start();
			Task.Run(Accept);
		}

		/// <summary>host:port, as a board link's host and mbsvr carry it.</summary>
		public string Address { get { return "127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

		async Task Accept()
		{
			while(true)
			{
				TcpClient front;
				try { front = await m_Listener.AcceptTcpClientAsync(); }
				catch(Exception) { return; }
				_ = Task.Run(async () =>
				{
					using(front)
					using(var back = new TcpClient())
					{
						await back.ConnectAsync(IPAddress.Loopback, m_BackPort);
						await Task.WhenAny(Slowly(front.GetStream(), back.GetStream()), back.GetStream().CopyToAsync(front.GetStream()));
					}
				});
			}
		}

		async Task Slowly(Stream from, Stream to)
		{
			var buffer = new byte[8192];
			int n;
			while((n = await from.ReadAsync(buffer, 0, buffer.Length)) > 0)
			{
				await to.WriteAsync(buffer, 0, n);
				await Task.Delay(n * 1000 / m_BytesPerSecond);
			}
		}

		public void Dispose() { m_Listener.Stop(); }
	}
}
