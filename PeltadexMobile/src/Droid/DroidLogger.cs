using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Logger that queues entries and writes them on a background thread to two rotating files,
	/// optionally echoing to logcat and a TCP receiver.
	/// </summary>
	public class DroidLogger : Log
	{
		public DroidLogger(string filepath)
		{
			var dir = Path.GetDirectoryName( filepath ) ?? string.Empty;
			var name = Path.GetFileNameWithoutExtension( filepath ) ?? string.Empty;
			var ext = Path.GetExtension( filepath ) ?? string.Empty;

			// "log.txt" becomes "log0.txt" (older entries) and "log1.txt" (current output).
			m_Filepath0 = Path.Combine(dir, name + "0" + ext);
			m_Filepath1 = Path.Combine(dir, name + "1" + ext);
			m_Buffer = new BlockingCollection<LogEntry>();
			m_WriteLock = new object();

			ReceiverIP = "192.168.100.156";
			ReceiverPort = 57456;
			EchoToLogcat = false;
			EchoToNetwork = false;
			// The consumer thread loops forever and is never stopped (a background thread, so it
			// does not keep the process alive); it is started last so every field it reads is already set.
			new Thread(ConsumeLogEntries) { IsBackground = true }.Start();
		}

		private struct LogEntry
		{
			public readonly DateTimeOffset TimeStamp;
			public readonly ELevel Level;
			public readonly string AppTag;
			public readonly string LogMsg;

			public LogEntry(ELevel level, string appTag, string logMsg)
			{
				TimeStamp = DateTimeOffset.Now;
				Level = level;
				AppTag = appTag;
				LogMsg = logMsg;
			}

			public override string ToString()
			{
				// Example: "03-14 02:05:09.123 D/MyApp   (1234): Sender hello". "hh" is the
				// 12-hour clock with no AM/PM marker.
				return string.Format("{0} {1}/{2,-8}({3}): {4}",
					TimeStamp.ToString("MM-dd hh:mm:ss.fff"),
					Level.ToString()[0],
					AppTag,
					ProcessId,
					LogMsg
				);
			}
		}

		public bool EchoToLogcat { get; set; }

		// Send logging info over a TCP connection to ReceiverIP:ReceiverPort.
		// Output is enabled/disabled by attempting to connect to the remote endpoint.
		public bool EchoToNetwork
		{
			get { return m_EchoToNetwork; }
			set
			{
				// Taken under m_WriteLock so a connection change never happens while the consumer
				// is writing an entry.
				lock (m_WriteLock)
				{
					m_EchoToNetwork = value;

					try
					{
						// Dispose the connection if it's currently active
						if (m_TcpClient != null)
						{
							m_TcpClient.GetStream().Dispose();
							m_TcpClient.Close();
							m_TcpClient = null;
						}

						// Assuming echo is enabled, then try to establish a connection asynchronously
						if (value)
						{
							// Trigger a connection attempt asynchronously
							var newTcpClient = new TcpClient();
							// The callback runs on a pool thread and takes the lock again before
							// touching m_TcpClient.
							newTcpClient.BeginConnect(ReceiverIP, ReceiverPort, ar =>
							{
								lock (m_WriteLock)
								{
									try
									{
										newTcpClient.EndConnect(ar);
										// Echo may have been turned off while connecting; the new
										// client is then left unused.
										if (m_EchoToNetwork)
										{
											m_TcpClient = newTcpClient;
											// The new receiver is sent the full existing log
											// first, so it sees the entries from before the
											// connection.
											DumpLog( m_TcpClient.GetStream() );
										}
									}
									catch (Exception ex)
									{
										// Any connect or dump failure turns echo off; Exception
										// logs through this logger, so the error also ends up in
										// the files.
										m_TcpClient = null;
										m_EchoToNetwork = false;
										Exception( this, ex, "Failed to enable EchoToNetwork" );
									}
								}
							}, null);
						}
					}
					catch (Exception ex)
					{
						m_TcpClient = null;
						m_EchoToNetwork = false;
						Exception( this, ex, "Failed to enable EchoToNetwork" );
					}
				}
			}
		}

		// IP address to which packets are sent if EchoToNetwork is true
		public string ReceiverIP { get; set; }

		// Port on which packets are sent if EchoToNetwork is true
		public int ReceiverPort { get; set; }

		// Write the contents of the log to a text file
		public void DumpLog(string outFilepath)
		{
			using ( var outFile = new FileStream( outFilepath, FileMode.Create, FileAccess.Write ) )
				DumpLog( outFile );
		}

		// Write the contents of the log to a stream
		public void DumpLog(Stream outStream)
		{
			// log.0 is written first, since it contains the earliest entries
			var inFile = new FileInfo( m_Filepath0 );
			// A missing file is skipped, so an empty or newly created log produces no output.
			if ( inFile.Exists )
			{
				using ( var f = inFile.OpenRead() )
					f.CopyTo( outStream );
			}
			inFile = new FileInfo( m_Filepath1 );
			if ( inFile.Exists )
			{
				using ( var f = inFile.OpenRead() )
					f.CopyTo( outStream );
			}
		}

		protected override void Write(ELevel level, string appTag, string senderTag, string msg)
		{
			// Offload the processing of log entries to a consumer thread.
			m_Buffer.Add( new LogEntry(level, appTag, senderTag + " " + msg) );
		}

		/// <summary>
		/// Waits for one entry, then drains all queued ones under a single open of the file, so
		/// bursts cost one open and one flush.
		/// </summary>
		private void ConsumeLogEntries()
		{
			for (;;)
			{
				var entry = m_Buffer.Take();
				lock (m_WriteLock)
				{
					StreamWriter logfile = null, logpipe = null;
					try
					{
						// Reopened for every batch with FileShare.Read, so DumpLog can read the
						// file while it is open here.
						logfile = new StreamWriter( new FileStream( m_Filepath1, FileMode.Append, FileAccess.Write, FileShare.Read ) );
						if( m_TcpClient != null )
						{
							// Wrapped so disposing the writer leaves the network stream open; a
							// failure leaves logpipe null and network echo off.
							try { logpipe = new StreamWriter( new UncloseableStream( m_TcpClient.GetStream() ) ); }
							catch {}
						}

						do
						{
							// Write entry to the log file and, if echoing is enabled, the network stream
							string line = entry.ToString();
							logfile.WriteLine( line );
							if( m_TcpClient != null )
							{
								// A broken connection is ignored here; the file write still
								// succeeds.
								try { logpipe.WriteLine( line ); }
								catch {}
							}

							// Warnings and errors always go to logcat; debug and info only when EchoToLogcat is set.
							switch ( entry.Level )
							{
								case ELevel.Debug:
									if ( EchoToLogcat ) Android.Util.Log.Debug( entry.AppTag, entry.LogMsg );
									break;
								case ELevel.Info:
									if ( EchoToLogcat ) Android.Util.Log.Info( entry.AppTag, entry.LogMsg );
									break;
								case ELevel.Warn:
									Android.Util.Log.Warn( entry.AppTag, entry.LogMsg );
									break;
								case ELevel.Error:
								case ELevel.Exception:
									Android.Util.Log.Error( entry.AppTag, entry.LogMsg );
									break;
								default:
									// An unknown level throws on the consumer thread, which has no
									// handler, and ends logging.
									throw new Exception( "Unknown log level" );
							}
						} while ( m_Buffer.TryTake( out entry ) );

						logfile.Flush();
						if( logpipe != null )
						{
							try { logpipe.Flush(); }
							catch {}
						}
					}
					finally
					{
						if ( logpipe != null )
							logpipe.Dispose();
						if ( logfile != null )
							logfile.Dispose();
					}
				}

				// Whenever the log.1 file grows past a maximum size, move log.1 into log.0
				var info = new FileInfo( m_Filepath1 );
				// Rotation happens outside the lock. 50000 bytes means at most about twice that is
				// kept on disk, and anything older is lost.
				if (info.Exists && info.Length > MaxLogFileSize)
				{
					var info0 = new FileInfo( m_Filepath0 );
					if ( info0.Exists )
						info0.Delete();
					info.MoveTo( info0.FullName );
				}
			}
		}

		private const int MaxLogFileSize = 50000;
		private static readonly int ProcessId = Android.OS.Process.MyPid();

		private readonly string m_Filepath0;	// Older entries moved out of the log file	(e.g. log.0)
		private readonly string m_Filepath1;	// File receiving log output				(e.g. log.1)

		private readonly BlockingCollection<LogEntry> m_Buffer;
		private readonly object m_WriteLock;

		private TcpClient m_TcpClient;
		private bool m_EchoToNetwork; // Sends logging data to debugger pc via a network connection
	}
}
