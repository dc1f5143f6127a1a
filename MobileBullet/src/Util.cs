/*
 * Collects static helpers, most of them extension methods. They cover reflection over a type's
 * whole inheritance chain, a field-by-field copy, and searches over sequences. They also parse a
 * query string and read dictionary values converted to a requested type. Others map media kinds to
 * and from MIME types, check URLs, take a lock with a timeout, and format relative times and byte
 * sizes. AllFields feeds ShallowCopy and AllProperties feeds NonNullReferenceProperties. Both
 * GetWriteableClone overloads go through CloneDBObject. The only global state read is
 * GlobalState.AppBase, in IsMainThread.
 */
namespace MobileBullet
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Xml.Serialization;
	using ZenraRix;
	using Peltadex.Mobile;
	using Peltadex.Mobile.Sqlite;
	using Android.Provider;
	using Android.Content.PM;
	using MobileBullet;
	using Android.Preferences;
	using Android.Content;
	using Android.Views;
	using Android.Content.Res;
	using Android.Graphics;
	#endregion

	//--------------------------------------------------------------------------
	public static class Util
	{
		/// <summary>
		/// The answer comes from GlobalState.AppBase, which must be set before this is read.
		/// </summary>
		public static bool IsMainThread { get { return GlobalState.AppBase.IsMainThread; } }
		
		//----------------------------------------------------------------------
		public static IEnumerable<FieldInfo> AllFields(this Type type,
													   BindingFlags flags)
		{
			// The recursion climbs BaseType until it reaches null, and DeclaredOnly makes each
			// level add only its own fields. Base-class fields come first in the result, and Union
			// drops any duplicates.
			return (type == null)
				? Enumerable.Empty<FieldInfo>()
				: AllFields(type.BaseType, flags)
					.Union(type.GetFields(flags | BindingFlags.DeclaredOnly));
		}
		
		//----------------------------------------------------------------------
		public static IEnumerable<PropertyInfo> AllProperties(this Type type,
															  BindingFlags flags)
		{
			// This works the same way as AllFields, but collects properties.
			return (type == null)
				? Enumerable.Empty<PropertyInfo>()
				: AllProperties(type.BaseType, flags)
					.Union(type.GetProperties(flags | BindingFlags.DeclaredOnly));
		}

		//----------------------------------------------------------------------
		public static T ShallowCopy<T>(this T from, T to)
		{
			// NonPublic is included so that private fields, such as auto-property backing fields,
			// are copied too. Static fields are left out.
			const BindingFlags flags =	BindingFlags.Public |
										BindingFlags.NonPublic |
										BindingFlags.Instance;

			// The static type T is used rather than from's runtime type. When T is a base class,
			// fields declared only in a derived class are therefore not copied.
			var type = typeof(T);
			
			foreach (var fi in type.AllFields(flags))
			{
				// Each value is assigned as-is, so reference-type fields end up pointing at the
				// same objects in both instances.
				fi.SetValue(to, fi.GetValue(from));
			}
			
			// Returning to makes chaining possible.
			return to;
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// The public properties of a reference type that hold a value on obj; a property whose
		/// getter throws counts as holding none.
		/// </summary>
		public static IEnumerable<PropertyInfo> NonNullReferenceProperties(this object obj)
		{
			// Indexers are skipped because they need arguments, and value types are skipped.
			// String properties still count, since string is a reference type.
			return obj.GetType().AllProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => !p.PropertyType.IsValueType && p.GetIndexParameters().Length == 0 && ValueOrNull(p, obj) != null);
		}

		static object ValueOrNull(PropertyInfo p, object obj)
		{
			// Only an exception thrown inside the getter, which arrives wrapped in
			// TargetInvocationException, is turned into null. Any other exception propagates.
			try { return p.GetValue(obj, null); }
			catch (TargetInvocationException) { return null; }
		}

		//----------------------------------------------------------------------
		public static int IndexOf<T>(this IEnumerable<T> collection, Predicate<T> pred)
		{
			// The result is the zero-based position of the first match. For example, {5, 7, 9}
			// with x > 6 gives 1, and an empty sequence or no match gives -1.
			var index = 0;

			foreach (var item in collection)
			{
				if (pred(item))
				{
		            return index;
				}
				
				++index;
			}

			return -1;
		}

		//----------------------------------------------------------------------
		internal static int ExtractId<T>(T arg) where T : MobileBaseData
		{
			return arg.Id;
		}

        //----------------------------------------------------------------------
        public static T WithMin<T, TValue>(this IEnumerable<T> source, Func<T, TValue> selector)
        {
            // The first element is always taken, whatever its comparison against default(TValue).
            // After that only a strictly smaller value replaces it, so ties keep the earlier item.
            // For example, values 3, 1, 1 return the second item, and an empty source returns
            // default(T).
            var min = default(TValue);
            var minSource = default(T);
            var first = true;

            foreach (var current in source)
            {
                var value = selector(current);
                var result = Comparer<TValue>.Default.Compare(value, min);

                if ((result < 0) || first)
                {
                    min = value;
                    minSource = current;
                }

                first = false;
            }

            return minSource;
        }

        //----------------------------------------------------------------------
        public static T WithMax<T, TValue>(this IEnumerable<T> source, Func<T, TValue> selector)
        {
            // This mirrors WithMin, so the variables named min actually hold the running maximum.
            // Only a strictly larger value replaces the current one. For example, values 2, 5, 5
            // return the second item.
            var min = default(TValue);
            var minSource = default(T);
            var first = true;

            foreach (var current in source)
            {
                var value = selector(current);
                var result = Comparer<TValue>.Default.Compare(value, min);

                if ((result > 0) || first)
                {
                    min = value;
                    minSource = current;
                }

                first = false;
            }

            return minSource;
        }
		
		//-------------------------------------------------------------------------------------------------
		// parses https://host/path/to/settings.php?key=value&key2=value2 into key={key}, val={value}
		public static Dictionary<string, string> ParseQueryString(this Uri url)
		{
			var queries = new Dictionary<string, string>();
			
			// OriginalString is used, so the text is split exactly as given and at the first '?'
			// only.
			var questPos = url.OriginalString.IndexOf('?');
			if (questPos == -1)
			{
				return queries;
			}
			
			// Everything after '?' is included, even a '#' fragment. For example, "?a=1#x" gives a
			// = "1#x".
			var query = url.OriginalString.Substring(questPos + 1);

			foreach (var pair in query.Split('&'))
			{
				// A pair is kept only when it has exactly one '='. So "flag" and "k=a=b" are
				// dropped, and values are not URL-decoded.
				var items = pair.Split('=');
				if (items.Length == 2)
				{
					// A repeated key keeps its last value, for example "?a=1&a=2" gives a=2.
					queries[items[0]] = items[1];
				}
			}
			
			return queries;
		}

        // -------------------------------------------------------------------
		public static T GetOrDefault<K, V, T>(this Dictionary<K, V> dic, K key)
		{
			try
			{
				// A missing key and a failed conversion both end in default(T). For example,
				// {"n":"42"} read as int gives 42, and a missing key gives 0.
				return (T) Convert.ChangeType(dic[key], typeof(T), null);
			}
			catch
			{
				return default(T);
			}
		}

        // -------------------------------------------------------------------
		public static T GetOrDefault<T>(this Dictionary<string, string> dic, string key)
		{
			try
			{
				return (T) Convert.ChangeType(dic[key], typeof(T), null);
			}
			catch
			{
				return default(T);
			}
		}

        // -------------------------------------------------------------------
        public static bool TryGetValue<K, V, T>(this Dictionary<K, V> dic, K key, out T value)
        {
            try
            {
                // This does the same conversion as GetOrDefault, but reports through the return
                // value whether the key existed and converted.
                value = (T) Convert.ChangeType(dic[key], typeof(T), null);
                return true;
            }
            catch
            {
                value = default(T);
                return false;
            }
        }

        // -------------------------------------------------------------------
        public static bool TryGetValue<T>(this Dictionary<string, string> dic, string key, out T value)
        {
            try
            {
                // This is the string-dictionary version; a missing key or failed conversion leaves
                // default(T) and returns false.
                value = (T) Convert.ChangeType(dic[key], typeof(T), null);
                return true;
            }
            catch
            {
                value = default(T);
                return false;
            }
        }

        // -------------------------------------------------------------------
        public static V GetOrAdd<K, V>(this Dictionary<K, V> dic, K key)
            where V: new()
        {
            V value;

            // A new V is created and stored only when the key is absent, and that stored instance
            // is what gets returned.
            if (!dic.TryGetValue(key, out value))
            {
                dic.Add(key, value = new V());
            }

            return value;
        }
        
        //-------------------------------------------------------------------------------------------------
        public static Mime MediaFileTypeToMime(MediaFileTypes mediaType)
        {
        	switch (mediaType)
        	{
        		default:									return new Mime("*", "*");
        		case MediaFileTypes.Image:					return new Mime("image", "*");
        		case MediaFileTypes.Video:					return new Mime("video", "*");
        		case MediaFileTypes.Audio:					return new Mime("audio", "*");
        	}
        }
        
        //-------------------------------------------------------------------------------------------------
        public static bool IsInternalUrl(string url, string boardHost)
        {
        	// Both strings must be absolute URIs, or the Uri constructor throws.
        	var uri = new Uri(url);
        	var currBoardUri = new Uri(boardHost);
        	
        	// Hosts are compared as exact strings. The fixed command host counts as internal
        	// whatever the board is.
        	return 	(uri.Host == currBoardUri.Host) ||
        			(uri.Host == "com.syvedor.appcommand");
        }
        
        //-------------------------------------------------------------------------------------------------
        public static bool IsLocalFile(string url)
        {
        	// The match is case-sensitive and anchored at the end, so "...?islocal=True" matches
        	// but "...islocal=true" or "...islocal=True&x=1" does not.
        	return Regex.IsMatch(url, "islocal=True$");
        }
        
        //-------------------------------------------------------------------------------------------------
        public static MediaFileTypes MediaFileTypeFromMime(string mime)
        {
        	switch (Mime.Parse(mime).Type)
        	{
        		// Any major type other than image, video or audio is treated as a document.
        		default:		return MediaFileTypes.Document;
        		case "image":	return MediaFileTypes.Image;
        		case "video":	return MediaFileTypes.Video;
        		case "audio":	return MediaFileTypes.Audio;
        	}
        }
        
        //-------------------------------------------------------------------------------------------------
		public static bool TryLock(object obj, int millisecondsTimeout, Action action)
		{
			// If the lock is not taken within the timeout, false is returned and action never
			// runs. An exception from action still releases the lock, then propagates.
			if (!Monitor.TryEnter(obj, millisecondsTimeout))
			{
				return false;
			}

			try
			{
				action();
			}
			finally
			{
				Monitor.Exit(obj);
			}

			return true;
		}
		
		//-------------------------------------------------------------------------
		public static string ToTimeRelativeString(this DateTimeOffset dto_utc, bool inLocalTime)
		{
			var dto_now = DateTimeOffset.UtcNow;

			// create a time span of difference, don't allow negative time
			var tsDiff = (dto_now > dto_utc) ? (dto_now - dto_utc) : TimeSpan.Zero;

			// less than a day is reasonable to show as relative time as posts would appear new to the user in that range
			if (tsDiff.Days == 0)
			{
				// seconds within a minute
				var seconds = (int)tsDiff.TotalSeconds;
				// For example, 90 seconds is not under 60 and falls through to minutes = 1, which
				// gives the singular minute text. Zero seconds uses the plural form.
				if (seconds < 60)
				{
					return (1 == seconds) ? Localized.SecondAgo.Fmt(seconds) : Localized.SecondsAgo.Fmt(seconds);
				}

				// minutes within an hour
				var minutes = (int)tsDiff.TotalMinutes;
				if (minutes < 60)
				{
					return (1 == minutes) ? Localized.MinuteAgo.Fmt(minutes) : Localized.MinutesAgo.Fmt(minutes);
				}

				// hours within a day
				var hours = (int)tsDiff.TotalHours;
				// Within Days == 0 this test always passes. A difference of 25 hours has Days = 1
				// and falls through to the date text.
				if (hours < 24)
				{
					return (1 == hours) ? Localized.HourAgo.Fmt(hours) : Localized.HoursAgo.Fmt(hours);
				}
			}
			
			// inLocalTime selects the device's local clock; otherwise the date is shown in UTC.
			var dt_utc = inLocalTime ? dto_utc.LocalDateTime : dto_utc.UtcDateTime;
			
			// good old-fashioned date time string
			return "{0} {1}".Fmt(dt_utc.ToShortDateString(), 
								 dt_utc.ToShortTimeString());
		}
		
		//-------------------------------------------------------------------------------------------------
		public static DateTimeOffset ToLocalTime(DateTimeOffset dateTime, MobileParticipant participant)
		{
			// The conversion uses the system's local time zone.
			return dateTime.ToLocalTime();
		}

		//-------------------------------------------------------------------------------------------------
		// Return size of filename (in byte) with bytes suffix
		public static string GetByteSizeReadableWithUnit(long i, string format = "0.## ")
		{
			var sign = (i < 0 ? "-" : "");
			// Each threshold is 1024 of that unit. The value is shifted down to the unit below,
			// then divided by 1024.0 to keep the fraction. For example, 3,145,728 becomes 3072 /
			// 1024.0 = 3, giving "3 MB".
			if (i >= 0x1000000000000000) // Exabyte
			{
				return sign + ((i >> 50) / 1024.0).ToString(format) + "EB";
			}
			else if (i >= 0x4000000000000) // Petabyte
			{
				return sign + ((i >> 40) / 1024.0).ToString(format) + "PB";
			}
			else if (i >= 0x10000000000) // Terrabyte
			{
				return sign + ((i >> 30) / 1024.0).ToString(format) + "TB";
			}
			else if (i >= 0x40000000) // Gigabyte
			{
				return sign + ((i >> 20) / 1024.0).ToString(format) + "GB";
			}
			else if (i >= 0x100000) // Megabyte
			{
				return sign + ((i >> 10) / 1024.0).ToString(format) + "MB";
			}
			else if (i >= 0x400) // Kylobyte
			{
				// For example, 1536 / 1024.0 = 1.5 gives "1.5 KB" with the default format.
				return sign + (i / 1024.0).ToString(format) + "KB";
			}
			else // byte
			{
				// Applying the default format to an integer leaves the trailing space, so 512
				// gives "512 B".
				return sign + i.ToString(format) + "B";
			}
		}

		// -------------------------------------------------------------------
		#region Integration hacks

		[Obsolete("Use explicit sql update statements instead")]
		internal static TDOMType GetWriteableClone<TDOMType>(this TDOMType domtype)
			where TDOMType : MobileBaseData
		{
			// The cast back to TDOMType relies on the clone having the same runtime type as
			// domtype.
			return (TDOMType) CloneDBObject(domtype);
		}

		[Obsolete("Use explicit sql update statements instead")]
		internal static IPendingDataCore GetWriteableClone(this IPendingDataCore pending)
		{
			return (IPendingDataCore) CloneDBObject(pending);
		}

		private static object CloneDBObject(object obj)
		{
			// The copy comes from TableMetaData for the object's runtime type. Only MobileBaseData
			// clones have their Readonly flag cleared; other IPendingDataCore objects are returned
			// as cloned.
			var clone = TableMetaData.GetMetaData(obj.GetType()).Clone(obj);
			var clone_as_basedata = clone as MobileBaseData;
			if (null != clone_as_basedata)
			{
				clone_as_basedata.SetReadonlyFlag(false);
			}
			return clone;
		}
		
		#endregion
	}








}
