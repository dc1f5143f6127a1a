using System;

namespace MobileBullet
{
	/// <summary>
	/// Raised as the board database is opened, about to close, or closed.
	/// </summary>
	public class BoardOpenedOrClosedEventArgs : EventArgs
	{
		public EOpenState OpenState { get; private set; }
		public string BoardDbFilepath { get; private set; }

		public BoardOpenedOrClosedEventArgs(EOpenState openState, string boardDbFilepath)
		{
			OpenState = openState;
			BoardDbFilepath = boardDbFilepath;
		}
	}
}
