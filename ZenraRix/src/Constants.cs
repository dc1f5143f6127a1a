using System;

namespace ZenraRix
{
	/// <summary>
	/// Bounds of the Sql Server DateTime range, kept so stored dates stay inside what the column
	/// accepts.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Lowest possible date value that can be represented in Sql Server DateTime column.
		/// </summary>
		public static readonly DateTimeOffset SqlMinTime =
			new DateTimeOffset(1753, 1, 1, 0, 0, 0, TimeSpan.Zero);

		/// <summary>
		/// Greatest possible date value that can be represented in Sql Server DateTime column.
		/// </summary>
		public static readonly DateTimeOffset SqlMaxTime =
			new DateTimeOffset(9999, 12, 31, 23, 59, 59, TimeSpan.Zero);


		/// <summary>
		/// The maximum number of characters allowed in an Xml response string. 
		/// </summary>
		public static readonly int MaximumCharactersAllowedInResponse = 50000;
	}
}
