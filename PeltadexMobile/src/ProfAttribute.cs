using System;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Marks a class or method as one the Profile profiler times.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class ProfAttribute : Attribute
	{
	}
}
