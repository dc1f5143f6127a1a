/*
 * Equality operators with display text; unlike most enums here, this one is not a data contract.
 */
using System.ComponentModel;

namespace ZenraRix
{
	public enum ComparisonOperators
	{
		[Description("is")]EqualTo = 1,
		[Description("is not")]NotEqualTo = 2,
	}
}
