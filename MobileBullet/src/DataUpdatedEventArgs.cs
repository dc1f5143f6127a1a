using System;
using System.Collections.Generic;

namespace MobileBullet
{
	/// <summary>
	/// The data types an update changed, and the error that ended it, if any.
	/// </summary>
	public class DataUpdatedEventArgs : EventArgs
	{
		public HashSet<Type> Updated { get; private set; }
		public Exception Error { get; private set; }

		public DataUpdatedEventArgs(HashSet<Type> updated, Exception error)
		{
			Updated = updated;
			Error = error;
		}
	}
}
