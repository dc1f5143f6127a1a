/*
 * A timer that can be started and stopped, raises Elapsed, and can optionally repeat.
 */
using System;

namespace Peltadex.Mobile
{
	public interface ITimer
	{
		void Start();
		void Stop();
		double Interval { set; }
		bool AutoReset { get; set; }
		event EventHandler Elapsed;
	}
}
