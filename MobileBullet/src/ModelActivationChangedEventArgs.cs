using System;

namespace MobileBullet
{
	/// <summary>
	/// Raised when a model starts (Activated) or stops listening to the data service.
	/// </summary>
	public class ModelActivationChangedEventArgs : EventArgs
	{
		public bool Activated { get; private set; }

		public ModelActivationChangedEventArgs(bool activated)
		{
			Activated = activated;
		}
	}
}
