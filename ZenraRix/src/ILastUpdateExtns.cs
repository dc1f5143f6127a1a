/*
 * Soft-delete check and latest change time for any ILastUpdate.
 */
namespace ZenraRix
{
	public static class ILastUpdateExtns
	{
		public static bool Deleted(this ILastUpdate dom)
		{
			return (dom.DeletedOn != null);
		}

		public static System.DateTimeOffset LastUpdated(this ILastUpdate dom)
		{
			// A deletion later than the update wins; a null DeletedOn yields UpdatedOn.
			return Util.Max(dom.UpdatedOn, dom.DeletedOn);
		}
	}
}
