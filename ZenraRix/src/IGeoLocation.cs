/*
 * Position fix attachable to a target, with coordinates, accuracies, heading, speed and capture
 * time.
 */
using System;

namespace ZenraRix
{
	public interface IGeoLocation : IAttachable
	{
		double Accuracy { get; }
		double Altitude { get; }
		double AltitudeAccuracy { get; }
		double Heading { get; }
		double Latitude { get; }
		double Longitude { get; }
		double Speed { get; }
		DateTimeOffset Timestamp { get; }
	}
}
