using System;

namespace MobileBullet
{
	/// <summary>
	/// Raised when an update from the server starts (InProgress) or ends.
	/// </summary>
	public class DataUpdatingProgressEventArgs : EventArgs
	{
		public UpdateKey Key { get; private set; }
		public bool InProgress { get; private set; }

		public DataUpdatingProgressEventArgs(UpdateKey key, bool inProgress)
		{
			Key = key;
			InProgress = inProgress;
		}
	}
}
