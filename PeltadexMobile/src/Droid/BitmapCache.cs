using System;
using System.Collections.Generic;
using Android.Graphics;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Decoded bitmaps by key, so list rows do not decode the same image bytes again each time
	/// they are drawn. Disposing the cache disposes its bitmaps.
	/// </summary>
	public class BitmapCache : IDisposable
	{
		private class Entry
		{
			public byte[] Data;
			public Bitmap Bitmap;
		}

		private readonly Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

		/// <summary>
		/// Decodes data when the key is new or was last given other bytes; the result is null when
		/// the bytes cannot be decoded.
		/// </summary>
		public Bitmap Get(string key, byte[] data)
		{
			Entry entry;
			if (m_Entries.TryGetValue(key, out entry) && ReferenceEquals(entry.Data, data))
				return entry.Bitmap;
			if (entry != null && entry.Bitmap != null)
				entry.Bitmap.Dispose();
			entry = new Entry { Data = data, Bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length) };
			m_Entries[key] = entry;
			return entry.Bitmap;
		}

		public void Dispose()
		{
			foreach (Entry entry in m_Entries.Values)
			{
				if (entry.Bitmap != null)
					entry.Bitmap.Dispose();
			}
			m_Entries.Clear();
		}
	}
}
