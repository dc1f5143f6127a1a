namespace Peltadex.Mobile
{
	/// <summary>
	/// Statistics an ICache reports through its Stats property.
	/// </summary>
	public class CacheStats
	{
	}
}
