using System;
using Android.OS;

namespace Peltadex.Mobile
{
	/// <summary>
	/// An ITimer whose Elapsed runs on the main thread's queue, like everything else posted there.
	/// Made on the main thread.
	/// </summary>
	public class SystemTimer : ITimer
	{
		private readonly Handler m_Handler = new Handler();
		private double m_Interval;
		/// <summary>
		/// Bumped by every Start and Stop, so a tick posted before it does nothing.
		/// </summary>
		private int m_Generation;
		private bool m_Running;

		public SystemTimer(double interval, bool autoReset)
		{
			m_Interval = interval;
			AutoReset = autoReset;
		}

		public event EventHandler Elapsed;

		public bool AutoReset { get; set; }

		/// <summary>
		/// A running timer starts counting the new interval from now.
		/// </summary>
		public double Interval
		{
			set
			{
				m_Interval = value;
				if (m_Running)
					Start();
			}
		}

		public void Start()
		{
			m_Running = true;
			Schedule(++m_Generation);
		}

		public void Stop()
		{
			m_Running = false;
			++m_Generation;
		}

		private void Schedule(int generation)
		{
			m_Handler.PostDelayed(() =>
			{
				if (generation != m_Generation)
					return;
				if (AutoReset)
					Schedule(generation);
				else
					m_Running = false;
				if (Elapsed != null)
					Elapsed(this, EventArgs.Empty);
			}, (long)m_Interval);
		}
	}
}
