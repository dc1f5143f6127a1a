namespace MobileBullet
{
	using System;
	using System.Collections.Generic;
	
	/// <summary>
	/// A cache that lazily stores and retrieves items using a factory.
	/// </summary>
	/// <typeparam name="Key">The type with which to key the cache.</typeparam>
	/// <typeparam name="Item">The type of item to store in the cache.</typeparam>
	public class Cache<Key, Item>
	{
		/// <summary>
		/// Reset the cache.
		/// </summary>
		public void Reset()
		{
			// Every later Get rebuilds its item through the factory.
			m_Cache.Clear();
		}
		
		/// <summary>
		/// Get an item from the cache or create an item if it is not present in the cache.
		/// </summary>
		/// <returns>The item stored using the key or a newly-created item if the key is not present.</returns>
		/// <param name="key">The key for the item.</param>
		/// <param name="factory">A function that will create a new item.</param>
		/// <remark>The newly-created item is stored in the cache and
		/// subsequent lookups with the specified key will return the cached item rather than re-create it.
		/// </remark>
		public Item Get(Key key, Func<Key, Item> factory)
		{
			Item item;
			
			// A stored default or null item counts as present, so the factory is not called again
			// for that key.
			if (m_Cache.TryGetValue(key, out item))
				return item;
			
			// The factory result is stored even when it is null, and a throwing factory leaves
			// nothing stored. There is no locking, so concurrent callers may both run the factory.
			m_Cache[key] = item = factory.Invoke(key);
			return item;
		}
		
		readonly Dictionary<Key, Item> m_Cache = new Dictionary<Key, Item>();
	}
}
