using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Maps a property that would not be mapped by default (a non-public one). Columns are sorted by
	/// Order (default 0), then base class first in declaration order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ColumnAttribute : Attribute
	{
		public int Order { get; set; }
	}
}
