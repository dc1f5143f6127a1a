using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Names the primary key column of a mapped class. Derived classes inherit it and may declare
	/// their own (a pending type makes its Id auto-increment).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class TableAttribute : Attribute
	{
		public string PrimaryKey { get; set; }

		/// <summary>
		/// The key is left out of inserts; SQLite assigns it and Insert writes it back into the item.
		/// </summary>
		public bool PKAutoInc { get; set; }
	}
}
