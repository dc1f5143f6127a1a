using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Leaves the named properties of a class (its own or inherited) out of its table.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public class IgnoreColumnsAttribute : Attribute
	{
		public IgnoreColumnsAttribute(params string[] names)
		{
			Names = names;
		}

		public string[] Names { get; private set; }
	}
}
