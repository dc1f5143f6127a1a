namespace Peltadex.Mobile
{
	/// <summary>
	/// Keyed cache whose values come from the caller's on_miss callback, not from direct stores.
	/// </summary>
	public interface ICache<TKey, TItem>
	{
		int Count { get; }
		int Capacity { get; set; }
		CacheStats Stats { get; }

		// Determine if key is in cache
		bool IsCached(TKey key);

		// Get (possibly creating) object for key
		// on_miss is called if key is not in cache; the result is cached under key
		// on_hit if present is called before returning a cached value
		// (on_miss, if also provided is always called)
		TItem Get(TKey key, System.Func<TKey, TItem> on_miss, System.Action<TKey, TItem> on_hit = null);

		// invalidate an item
		void Invalidate(TKey key);

		// flush the cache
		void Flush();
	}
}
