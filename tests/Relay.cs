using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvotro.Tests
{
	/// <summary>
	/// A loopback TCP relay in front of the server stand-in (test helper). Held, it keeps each new
	/// connection until the test releases it, so a screen shown "while the server answers" can be seen;
	/// slow, it passes what the app sends at a slow network's rate, so an upload can be seen and stopped.
	/// </summary>
	public sealed class Relay : IDisposable
	{
		readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
		readonly SemaphoreSlim m_Gate;
		readonly int m_BackPort;
		readonly int m_BytesPerSecond;

		public Relay(string backAddress, bool held = false, int bytesPerSecond = 0)
		{
			m_BackPort = int.Parse(backAddress.Substring(backAddress.LastIndexOf(':') + 1));
			m_Gate = held ? new SemaphoreSlim(0) : null;
			m_BytesPerSecond = bytesPerSecond;
			m_Listener.Start();
			Task.Run(Accept);
		}

		/// <summary>host:port, as a board link's host and mbsvr carry it.</summary>
		public string Address { get { return "127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

		/// <summary>Lets that many held (or later) connections through to the server.</summary>
		public void Release(int connections) { m_Gate.Release(connections); }

		async Task Accept()
		{
			while(true)
			{
				TcpClient front;
				try { front = await m_Listener.AcceptTcpClientAsync(); }
				catch(Exception) { return; }
				_ = Task.Run(async () =>
				{
					if(m_Gate != null)
						await m_Gate.WaitAsync();
					using(front)
					using(var back = new TcpClient())
					{
						await back.ConnectAsync(IPAddress.Loopback, m_BackPort);
						await Task.WhenAny(Copy(front.GetStream(), back.GetStream()), back.GetStream().CopyToAsync(front.GetStream()));
					}
				});
			}
		}

		async Task Copy(Stream from, Stream to)
		{
			var buffer = new byte[8192];
			int n;
			while((n = await from.ReadAsync(buffer, 0, buffer.Length)) > 0)
			{
				await to.WriteAsync(buffer, 0, n);
				if(m_BytesPerSecond > 0)
					await Task.Delay(n * 1000 / m_BytesPerSecond);
			}
		}

		public void Dispose()
		{
			m_Listener.Stop();
			m_Gate?.Release(1000);
		}
	}
}
