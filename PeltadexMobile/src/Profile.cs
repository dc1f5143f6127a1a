/*
 * Records timing for named code sections on one thread, sends it as framed binary packets to a
 * file or a TCP client, and later rebuilds a call graph from those packets. Named instances come
 * from the single Server. Start/Stop pairs push and pop them on a stack linked through m_parent,
 * and charge elapsed Stopwatch ticks to the instance and to a per-parent Caller record. Dump
 * writes every instance after a header, and Results.Collect reads that same layout, sorts by
 * profile id and turns caller records into Parent and Child lists. Recording and dumping happen
 * only on the thread that ran Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.Net;

namespace Peltadex.Mobile
{
public static class Profile
{
	/// <summary>
	/// Marks the start of each packet; Collect discards 4-byte words until it reads this value, so
	/// a reader can resync mid-stream.
	/// </summary>
	public const uint PacketStartTag = 0xFEEFFEEF;
	public const uint DefaultMaxPacketSize = 65536u;
	/// <summary>
	/// Upper bound in bytes on a packet body, checked by Dump before sending and by Collect before
	/// allocating; it is static and writable, so sender and reader must hold the same value.
	/// </summary>
	public static uint MaxPacketSize = DefaultMaxPacketSize;

	public class CallerMap : Dictionary<int, Caller> { }

	/// <summary>
	/// Count and time a block accrued while called from the parent whose id is ProfileId; a block's
	/// Callers map is keyed by that same id.
	/// </summary>
	public class Caller
	{
		public readonly int ProfileId;
		public int          CallCount;
		public long         TotalCallTime;

		public override string ToString()
		{ return string.Format("[{0}] count: {1} time: {2}", ProfileId, CallCount, TotalCallTime); }

		public Caller(int profile_id)
		{
			ProfileId     = profile_id;
			CallCount     = 0;
			TotalCallTime = 0L;
		}

		internal void Reset()
		{
			CallCount     = 0;
			TotalCallTime = 0L;
		}

		public void Merge(Caller rhs)
		{
			CallCount     += rhs.CallCount;
			TotalCallTime += rhs.TotalCallTime;
		}
	}

	public class Block
	{
		public readonly string    Name;
		public readonly int       ProfileId;
		public int                CallCount;
		/// <summary>
		/// Incl keeps child time and Excl has it taken back out by Accum: a block that runs 10
		/// ticks and calls one child for 3 of them ends with incl 10 and excl 7.
		/// </summary>
		public long               SelfInclChildTimeTicks;
		public long               SelfExclChildTimeTicks;
		public readonly CallerMap Callers;

		public override string ToString()
		{ return string.Format("[{0} {1}] calls: {2} incl: {3} excl: {4}", Name, ProfileId, CallCount, SelfInclChildTimeTicks, SelfExclChildTimeTicks); }

		internal Block(string name, int id)
		{
			Name                   = name;
			ProfileId              = id;
			Callers                = new CallerMap();
			SelfInclChildTimeTicks = 0L;
			SelfExclChildTimeTicks = 0L;
		}

		/// <summary>
		/// Callers is the same dictionary object as rhs.Callers, so caller changes made through
		/// either block show in both.
		/// </summary>
		internal Block(Block rhs)
		{
			Name                   = rhs.Name;
			ProfileId              = rhs.ProfileId;
			CallCount              = rhs.CallCount;
			SelfInclChildTimeTicks = rhs.SelfInclChildTimeTicks;
			SelfExclChildTimeTicks = rhs.SelfExclChildTimeTicks;
			Callers                = rhs.Callers;
		}

		internal void Reset()
		{
			CallCount              = 0;
			SelfInclChildTimeTicks = 0L;
			SelfExclChildTimeTicks = 0L;
			foreach (var c in Callers)
				c.Value.Reset();
		}

		public void Merge(Block rhs)
		{
			CallCount              += rhs.CallCount;
			SelfInclChildTimeTicks += rhs.SelfInclChildTimeTicks;
			SelfExclChildTimeTicks += rhs.SelfExclChildTimeTicks;
			foreach (var c in rhs.Callers)
			{
				var rhs_caller = c.Value;
				// When the key is absent, the rhs Caller object itself is inserted and then
				// shared, and ReferenceEquals stops it being merged into itself and doubled.
				var lhs_caller = GetOrAdd(Callers, c.Key, () => rhs_caller);
				if (!ReferenceEquals(lhs_caller, rhs_caller))
					lhs_caller.Merge(rhs_caller);
			}
		}
	}

	public class Instance : Block
	{
		/// <summary>
		/// m_start is the timestamp time was last charged up to, m_active counts nested Start
		/// calls, and m_parent is the instance on top of the stack when this one started.
		/// </summary>
		internal long     m_start;
		internal int      m_active;
		internal Instance m_parent;

		public Instance(string name, int id) : base(name, id)
		{}

		public void Reset()
		{
			base.Reset();
			m_active = 0;
		}

		/// <summary>
		/// With the Conditional attribute, calls to Start and Stop are dropped from the calling
		/// code unless PROFILE is defined there.
		/// </summary>
		[Conditional("PROFILE")]
		public void Start()
		{ Server.Start(this); }

		[Conditional("PROFILE")]
		public void Stop()
		{ Server.Stop(this); }
	}

	/// <summary>
	/// Maps section names to their instances; the one object lives in s_this, and m_stack is the
	/// top of the chain of running instances.
	/// </summary>
	public class Server : Dictionary<string, Instance>
	{
		public const int Port = 5432;
		#region Private Data
		ILog                 m_log;
		int                  m_id;
		Instance             m_stack;
		readonly Instance    m_root;
		int                  m_dump_count;
		readonly int         m_thread_id;
		TcpListener          m_server;
		TcpClient            m_client;
		BinaryWriter         m_output;

		internal static Server s_this;
		/// <summary>
		/// Stopwatch ticks per millisecond; for example, a 10,000,000 Hz Stopwatch gives 10000.0.
		/// </summary>
		readonly double m_ticks_per_ms = (double)Stopwatch.Frequency / 1000.0;
		#endregion
		#region Construct
		private class DummyLog : ILog
		{
			public void Exception(object sender, string message, Exception e)
			{}
			public void Error(object sender, string message)
			{}
			public void Warn(object sender, string message)
			{}
			public void Info(object sender, string message)
			{}
			public void Debug(object sender, string message)
			{}
		}
		[Conditional("PROFILE")]
		public static void Init()
		{
			// Repeat calls keep the first server, and the calling thread becomes the only one that
			// records.
			if (s_this != null) return;
			var thread_id = Thread.CurrentThread.ManagedThreadId;
			s_this = new Server(thread_id);
		}
		#endregion

		Server(int thread_id)
		{
			try
			{
				m_log            = new DummyLog();
				m_id             = 0;
				m_stack          = null;
				// The root takes id 0, and GetProfileInstance hands out the next ids from m_id++.
				m_root           = new Instance("root", m_id++);
				m_dump_count     = 0;
				m_thread_id      = thread_id;

				this.Add(m_root.Name, m_root);
			}
			catch (Exception e)
			{
				m_log.Exception(this, "Failed to start profile server", e);
				throw;
			}
		}

		[Conditional("PROFILE")]
		public static void SetLogger(ILog log)
		{
			// A null logger is swapped for DummyLog, so m_log never needs a null check.
			s_this.m_log = log ?? new DummyLog();
		}

		public static Instance GetProfileInstance(string sampleId)
		{
			// Without a profile server (Init is compiled away unless PROFILE is defined), and on
			// threads other than the main thread, a dummy instance is returned
			if (s_this == null || Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id)
				return new Instance("dummy", 0);

			Instance inst;
			// The first request for a name creates its instance, and later requests return that
			// same object.
			if (!s_this.TryGetValue(sampleId, out inst))
				s_this.Add(sampleId, inst = new Instance(sampleId, s_this.m_id++));
			return inst;
		}

		#region Start/Stop
		internal static void Start(Instance inst)
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;
			// Only the outermost Start of a nested or recursive pair counts: a second Start raises
			// m_active to 2 and returns without pushing or counting.
			if (++inst.m_active > 1) return;

			inst.m_parent  = s_this.m_stack;
			s_this.m_stack = inst;

			++inst.CallCount;
			var parent = inst.m_parent;
			if (parent != null)
			{
				// The caller record is created here so that Accum can index Callers by the parent
				// id without missing.
				var caller = GetOrAdd(inst.Callers, parent.ProfileId, () => new Caller(parent.ProfileId));
				++caller.CallCount;
			}

			// The timestamp is taken last so the bookkeeping above is not charged to this
			// instance.
			inst.m_start = Stopwatch.GetTimestamp();
		}

		internal static void Stop(Instance inst)
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;
			// The time is read before the m_active checks, and a Stop with no matching Start is
			// ignored.
			var now = Stopwatch.GetTimestamp();
			if (inst.m_active == 0) return;
			if (--inst.m_active > 0) return;

			Accum(inst, now);

			var parent = inst.m_parent;
			s_this.m_stack = inst.m_parent;
			inst.m_parent  = null;
			if (parent != null)
			{
				// Ticks spent in Accum and the stack update are taken from the parent, so profiler
				// overhead is not billed to it.
				var delta = Stopwatch.GetTimestamp() - now;
				parent.SelfExclChildTimeTicks -= delta;
				parent.SelfInclChildTimeTicks -= delta;
			}
		}

		private static void Accum(Instance inst, long now)
		{
			// Moving m_start to now lets Accum run again later, for example from Dump while the
			// instance is still active, without counting the same ticks twice.
			var delta = (now - inst.m_start);
			inst.SelfInclChildTimeTicks += delta;
			inst.SelfExclChildTimeTicks += delta;
			inst.m_start                =  now;

			var parent = inst.m_parent;
			if (parent != null)
			{
				var caller = inst.Callers[parent.ProfileId];
				caller.TotalCallTime        += delta;
				// The child's ticks leave the parent's exclusive time only; the parent's inclusive
				// time keeps them when it stops.
				parent.SelfExclChildTimeTicks -= delta;
			}
		}
		#endregion
		#region Socket Window Comms

		/// <summary>
		/// Writes one packet: the tag, the body size, then a body holding the dump counter, ticks
		/// per ms, root call count and instance count, then each instance with its callers.
		/// </summary>
		public void Dump(BinaryWriter output, bool reset)
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;

			// Accumulate the time of any active profiling calls
			var now = Stopwatch.GetTimestamp();

			// When output is null reset the results and exit
			if (output == null)
			{
				// A null output only clears counters, if reset is set, and sends nothing.
				if (reset)
					foreach (var p in this.Values)
						((Block)p).Reset();
				return;
			}

			bool last_chance = false;
			try
			{
				using (var ms = new MemoryStream())
				using (var w = new BinaryWriter(ms))
				{
					w.Write(m_dump_count);
					w.Write(m_ticks_per_ms);
					w.Write(m_root.CallCount);
					w.Write(Count);
					foreach (var inst in this.Values)
					{
						// Running instances are charged up to now, so open sections show their
						// time so far.
						if (inst.m_active != 0)
							Accum(inst, now);

						w.Write(inst.Name);
						w.Write(inst.ProfileId);
						w.Write(inst.CallCount);
						w.Write(inst.SelfInclChildTimeTicks);
						w.Write(inst.SelfExclChildTimeTicks);

						w.Write(inst.Callers.Count);
						foreach (var caller in inst.Callers)
						{
							w.Write(caller.Value.ProfileId);
							w.Write(caller.Value.CallCount);
							w.Write(caller.Value.TotalCallTime);
						}

						// Each instance is reset only after its values are written.
						if (reset)
							((Block)inst).Reset();
					}
					++m_dump_count;

					// Send to the client.
					uint packet_size = (uint)ms.Length;
					// The size check comes before anything is written to output, so an oversized
					// body sends nothing.
					if (packet_size > MaxPacketSize)
						throw new Exception("Sampled profile data is too large");

					output.Write(PacketStartTag);
					output.Write(packet_size);

					ms.Position = 0;
					ms.CopyTo(output.BaseStream);
				}
				m_log.Info(this, "Profiling data dump successful");
			}
			catch (Exception ex)
			{
				m_log.Warn(this, string.Format("Profile.Server.Dump() failed: {0}", ex.Message));
				last_chance = true;
			}

			// After a failed send, a disconnected client triggers a new listen; otherwise the
			// client writer is flushed.
			if (last_chance)
			{
				if (!m_client.Connected)
					ListenForClients();
				else if (m_output != null)
					m_output.Flush();
			}
		}

		/// <summary>
		/// Creates any missing directory and overwrites the file with one packet.
		/// </summary>
		public static void DumpToFile(string filepath, bool reset)
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;
			var dir = Path.GetDirectoryName(filepath);
			if (dir != null) Directory.CreateDirectory(dir);
			using (var f = new FileStream(filepath, FileMode.Create, FileAccess.Write))
			using (var w = new BinaryWriter(f))
				s_this.Dump(w, reset);
		}

		/// <summary>
		/// m_output is set by the accept callback; until a client connects it is null, so Dump only
		/// resets.
		/// </summary>
		public static void DumpToClient(bool reset)
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;
			s_this.Dump(s_this.m_output, reset);
		}

		public void
		ListenForClients()
		{
			if (Thread.CurrentThread.ManagedThreadId != s_this.m_thread_id) return;

			// Runs when an accept completes, storing the client and the writer that DumpToClient
			// sends through.
			AsyncCallback cb = (IAsyncResult ar) =>
			{
				var s = (TcpListener)ar.AsyncState;
				try
				{
					m_client = s.EndAcceptTcpClient(ar);
					m_output = new BinaryWriter(m_client.GetStream());
					m_log.Info(this, string.Format("Client connection accepted from {0}", m_client.Client.RemoteEndPoint));
				}
				catch (Exception ex)
				{
					m_log.Exception(this, "Exception while connecting to profile client", ex);
					ListenForClients();
				}
			};

			// Ensure all current connections are closed before listening again
			if (m_output != null) { m_output.Close(); m_output = null; }
			// Old connections are closed before listening again; the listener is created once on
			// Port for all local addresses and reused.
			if (m_client != null) { m_client.Close(); m_client = null; }
			if (m_server == null) { m_server   = new TcpListener(new IPEndPoint(IPAddress.Any, Port)); }

			// Start listening
			m_server.Start();
			m_server.BeginAcceptTcpClient(cb, m_server);
		}
		#endregion Socket Window Comms
	}

	public class ResultData : Block
	{
		public int TotalCallCount                           { get { return CallCount; } }
		/// <summary>
		/// Tick totals are turned into milliseconds: 20000 ticks at 10000 ticks per ms give 2.0 ms.
		/// </summary>
		public double TotalSelfInclChildTimeMS              { get { return SelfInclChildTimeTicks / m_ticks_per_ms; } }
		public double TotalSelfExclChildTimeMS              { get { return SelfExclChildTimeTicks / m_ticks_per_ms; } }
		/// <summary>
		/// With 500 ticks and a root_time of 2000, this gives 25 percent.
		/// </summary>
		public double TotalSelfInclChildTimePC(long root_time) { return SelfInclChildTimeTicks * 100.0 / root_time; } // assumes root frame time
		public double TotalSelfExclChildTimePC(long root_time) { return SelfExclChildTimeTicks * 100.0 / root_time; } // assumes root frame time

		/// <summary>
		/// Averages divide by the frame count from the packet: 120 calls over 60 frames give 2.0.
		/// </summary>
		public double AvrCallsPerFrame                      { get { return CallCount / m_frames; } }
		public double AvrSelfInclChildTimeMS                { get { return SelfInclChildTimeTicks / (m_ticks_per_ms * m_frames); } }
		public double AvrSelfExclChildTimeMS                { get { return SelfExclChildTimeTicks / (m_ticks_per_ms * m_frames); } }

		public readonly ResultSet Child                     = new ResultSet();
		public readonly ResultSet Parent                    = new ResultSet();
		readonly double m_ticks_per_ms;
		readonly double m_frames;

		public override string ToString()
		{ return string.Format("[{0} {1}] calls: {2} incl: {3} excl: {4}", Name, ProfileId, AvrCallsPerFrame, AvrSelfInclChildTimeMS, AvrSelfExclChildTimeMS); }

		/// <summary>
		/// Both divisors are 1, so the averages equal the raw totals.
		/// </summary>
		public ResultData() : base(null, 0)
		{
			m_frames        = 1;
			m_ticks_per_ms  = 1;
		}

		public ResultData(Block block, int frames, double ticks_per_ms) : base(block)
		{
			m_frames        = frames;
			m_ticks_per_ms  = ticks_per_ms;
		}

		/// <summary>
		/// Sums counts and times through Block.Merge, then appends rhs Child entries whose
		/// ProfileId is not already in Child.
		/// </summary>
		public void Merge(ResultData rhs)
		{
			base.Merge(rhs);
			foreach (var p in rhs.Child)
				AddIfUnique(Child, p, (l,r) => l.ProfileId == r.ProfileId);
		}
	}

	public class ResultSet : List<ResultData>
	{
		#region Sorting Comparers
		public void SortProfileId()
		{ Sort((lhs, rhs) => Compare(lhs.ProfileId, rhs.ProfileId)); }

		public void SortByName()
		{ Sort((lhs, rhs) => string.CompareOrdinal(lhs.Name, rhs.Name)); }

		/// <summary>
		/// Negating Compare sorts the largest count or time first.
		/// </summary>
		public void SortByCallCount()
		{ Sort((lhs, rhs) => -Compare(lhs.CallCount, rhs.CallCount)); }

		/// <summary>
		/// Long tick values bind to the double overload of Compare.
		/// </summary>
		public void SortByInclTime()
		{ Sort((lhs, rhs) => -Compare(lhs.SelfInclChildTimeTicks, rhs.SelfInclChildTimeTicks)); }

		public void SortByExclTime()
		{ Sort((lhs, rhs) => -Compare(lhs.SelfExclChildTimeTicks, rhs.SelfExclChildTimeTicks)); }
		#endregion
	}

	public class ResultHistory : List<ResultSet> {}

	public class Results
	{
		public ResultSet Data = new ResultSet();
		public int       SampleCount;
		public double    TicksPerMS;
		public int       Frames;
		/// <summary>
		/// Earlier Data sets, newest first, capped at MaxHistoryLength.
		/// </summary>
		public readonly  ResultHistory m_history = new ResultHistory();
		/// <summary>
		/// Data is sorted by ProfileId, so Data[0] is the root (id 0) when it is present.
		/// </summary>
		public double    FrameTimeMS { get { return (Data.Count == 0) ? 0 : Data[0].AvrSelfInclChildTimeMS; } }
		public int       MaxHistoryLength { get; set; }

		public Results()
		{
			MaxHistoryLength = 10;
		}

		public static Results CollectFromFile(string filepath)
		{
			var r = new Results();
			using (var f = new FileStream(filepath, FileMode.Open, FileAccess.Read))
			using (var w = new BinaryReader(f))
				r.Collect(w);
			return r;
		}

		public void Collect(BinaryReader input)
		{
			// Find the packet start
			uint tag;
			// Skips words until the start tag, reading one 4-byte word at a time.
			for (tag = input.ReadUInt32(); tag != PacketStartTag; tag = input.ReadUInt32()){}

			// Read the packet size
			uint packet_size = input.ReadUInt32();
			if (packet_size > MaxPacketSize)
			{
				// Flush the input so we don't end up trying to process vast quantities of data during our interval
				input.BaseStream.Flush();
				return;
			}

			// Fetch the packet data
			var buffer = new byte[packet_size];
			int read;
			// Read may return fewer bytes than asked, so it loops until the buffer is full and
			// throws if the stream ends early.
			for (read = 0; read != buffer.Length; )
			{
				var n = input.Read(buffer, read, buffer.Length - read);
				if (n == 0) throw new EndOfStreamException();
				read += n;
			}

			// Unpack the result data into a local array
			var results = new ResultSet();
			using (var d = new BinaryReader(new MemoryStream(buffer, false)))
			{
				// Read the header
				SampleCount    = d.ReadInt32();
				TicksPerMS     = d.ReadDouble();
				Frames         = d.ReadInt32();

				// Read the per-instance data
				for (int i = 0, size = d.ReadInt32(); i != size; ++i)
				{
					// Create the profiling block and data
					var name = d.ReadString();
					var id   = d.ReadInt32();
					var cc   = d.ReadInt32();
					var incl = d.ReadInt64();
					var excl = d.ReadInt64();

					// Add an instance block to the output results
					var block = new Block(name, id) { CallCount = cc, SelfInclChildTimeTicks = incl, SelfExclChildTimeTicks = excl };

					// Read the callers
					int callers = d.ReadInt32();
					for (int j = 0; j != callers; ++j)
					{
						var caller_id   = d.ReadInt32();
						var caller_cc   = d.ReadInt32();
						var caller_tct  = d.ReadInt64();
						var caller      = new Caller(caller_id) { CallCount = caller_cc, TotalCallTime = caller_tct };
						block.Callers.Add(caller.ProfileId, caller);
					}

					results.Add(new ResultData(block, Frames, TicksPerMS));
				}
			}

			// The sort must come before the caller pass, because BinarySearch needs ids in order.
			results.SortProfileId();

			// Convert the caller references into child/parent instance references
			// Scan the data and sum the child/calls
			foreach (var profile in results)
			{
				foreach (var threads in profile.Callers)
				{
					var caller = threads.Value;
					// The comparator returns element id minus target id, the sign convention
					// BinarySearch expects.
					var i      = BinarySearch(results, p => p.ProfileId - caller.ProfileId);
					if (i < 0) continue; // Caller not found

					var parent = results[i];
					// The Parent entry holds the count and time this parent gave to this profile,
					// not the parent's own totals.
					profile.Parent.Add(new ResultData(new Block(parent.Name, parent.ProfileId), 1, TicksPerMS){ CallCount = caller.CallCount, SelfInclChildTimeTicks = caller.TotalCallTime });

					var my_profile_id = profile.ProfileId;
					var j = BinarySearch(parent.Child, cc => cc.ProfileId - my_profile_id);
					ResultData entry;
					// Child stays sorted by id because new entries go in at ~j; repeat hits add to
					// the existing entry.
					if (j >= 0) entry = parent.Child[j];
					else parent.Child.Insert(~j, entry = new ResultData(new Block(profile.Name, profile.ProfileId), 1, TicksPerMS));
					entry.CallCount              += caller.CallCount;
					entry.SelfInclChildTimeTicks += caller.TotalCallTime;
				}
			}

			// Insert the result at the start of the history list
			m_history.Insert(0, Data);

			// Remove any entries beyond the end of the history buffer
			if (m_history.Count > MaxHistoryLength)
				m_history.RemoveAt(MaxHistoryLength);

			// Store the results as the current frame data
			Data = results;
		}

		public void Merge(Results result)
		{
			// SampleCount keeps the larger counter while Frames adds up, so the merged averages
			// span both runs.
			SampleCount = Math.Max(SampleCount, result.SampleCount);
			Frames += result.Frames;

			// Append the new results
			Data.AddRange(result.Data);

			// Sort by profile id
			Data.SortProfileId();

			// Merge any entries with the same profile id
			for (int i = 0; i < Data.Count - 1; ++i)
			{
				// After merging, the same index is checked again: ids 1,1,1,2 fold down to 1,2.
				if (Data[i].ProfileId == Data[i+1].ProfileId)
				{
					Data[i].Merge(Data[i+1]);
					Data.RemoveAt(i+1);
					--i;
				}
			}
		}

		public string Summary
		{
			get
			{
				var break_str = new string('=', 96);
				var sb = new StringBuilder();
				// Frame rate is 1000 divided by the frame time: 16.67 ms gives 59.99 Hz.
				sb.AppendFormat("Profile Results:" + Environment.NewLine + " Frame time: {1} ms   Frame rate: {0} Hz" + Environment.NewLine, (1000/FrameTimeMS).ToString("0.00"), FrameTimeMS);
				sb.AppendLine(break_str);
				sb.AppendFormat(" {0,-50} | {1,10} | {2,20}  | {3,20} |" + Environment.NewLine, "name", "count", "incl (ms)", "excl (ms)");
				sb.AppendLine(break_str);
				foreach (var profile in this.Data)
					sb.AppendFormat(" {0,-50} | {1,10} | {2,20}  | {3,20} |" + Environment.NewLine, profile.Name, profile.AvrCallsPerFrame, profile.AvrSelfInclChildTimeMS, profile.AvrSelfExclChildTimeMS);
				sb.AppendLine(break_str);
				return sb.ToString();
			}
		}
	}

	#region Scoped Helper
	// Usage:  "using (Profile.Scope("name")) { code to profile }"
	public class ScopeType : IDisposable
	{
		public ScopeType(string sampleId) {}
		public void Dispose() {}
	}
	// Returns a scope object for profiling arbitrary blocks of code
	public static ScopeType Scope(string sampleId)
	{ return new ScopeType(sampleId); }

	// Returns a pre-allocated profile object.
	public static Instance Inst(string sampleId)
	{ return Server.GetProfileInstance(sampleId); }
	#endregion Scoped Helper

	#region Private Helpers
	static int Compare(int lhs, int rhs)       { return (lhs < rhs) ? -1 : ((lhs > rhs) ? 1 : 0); }
	static int Compare(double lhs, double rhs) { return (lhs < rhs) ? -1 : ((lhs > rhs) ? 1 : 0); }

	/// <summary>
	/// def runs only when the key is absent, and its result is stored and returned.
	/// </summary>
	static V GetOrAdd<K,V>(Dictionary<K,V> dic, K key, Func<V> def)
	{
		V val;
		if (dic.TryGetValue(key, out val))
			return val;
		dic.Add(key, val = def());
		return val;
	}

	/// <summary>
	/// For ids 1,3,5 and target 4: idx 1 gives below, so lo becomes 1; idx 2 gives above, so hi
	/// becomes 2; idx 1 again, with idx equal to lo, returns ~2, the insert position.
	/// </summary>
	static int BinarySearch<T>(List<T> list, Func<T,int> cmp)
	{
		// Returns a zero based index if the item was found.
		// Returns ~size of the list if the item was not in the list, but would
		// fit at the end. Returns a value < 0 with the bitwise inverse of the
		// index that the item would fit at.
		if (list.Count == 0) return -1;
		var lo = 0;
		var hi = list.Count;
		for (;;)
		{
			var idx     = lo + ((hi - lo) >> 1);
			int compare = cmp(list[idx]);
			if (compare == 0) return idx;
			if (compare < 0)
			{
				// When the span is down to one element that sorts below the target, the insert
				// point is hi.
				if (idx == lo) return ~hi;
				lo = idx;
			}
			else if (compare > 0)
			{
				// When the span is down to one element that sorts above the target, the insert
				// point is lo.
				if (idx == lo) return ~lo;
				hi = idx;
			}
		}
	}
	/// <summary>
	/// Linear scan: O(n) per item, using the given equality test rather than Equals.
	/// </summary>
	static void AddIfUnique<T>(List<T> list, T item, Func<T,T,bool> are_equal)
	{
		foreach(var i in list)
			if (are_equal(i, item)) return;
		list.Add(item);
	}
	#endregion
}
}
