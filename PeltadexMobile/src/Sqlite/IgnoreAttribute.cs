using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// The property is not a column.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class IgnoreAttribute : Attribute
	{
	}
}
