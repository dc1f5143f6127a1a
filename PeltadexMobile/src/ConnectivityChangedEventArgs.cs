using System;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Says whether the service can be reached after a connectivity change.
	/// </summary>
	public class ConnectivityChangedEventArgs : EventArgs
	{
		public bool IsConnected { get; private set; }

		public ConnectivityChangedEventArgs(bool isConnected)
		{
			IsConnected = isConnected;
		}
	}
}
