using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Helpers for strings, types, tasks and sequences; callable as extensions or as
	/// Extensions.X(...).
	/// </summary>
	public static class Extensions
	{
		public static string Fmt(this string fmt, params object[] args)
		{
			return string.Format(fmt, args);
		}

		public static string Args(this string fmt, params object[] args)
		{
			return string.Format(fmt, args);
		}

		public static bool IsNullOrEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static bool IsNullOrWhitespace(this string s)
		{
			return string.IsNullOrWhiteSpace(s);
		}

		/// <summary>
		/// Shortens s to at most maxLen characters for logging, ending a cut string with "...";
		/// null gives an empty string.
		/// </summary>
		public static string Summary(this string s, int maxLen)
		{
			if (s == null)
				return string.Empty;
			if (s.Length <= maxLen)
				return s;
			return maxLen <= 3 ? s.Substring(0, maxLen) : s.Substring(0, maxLen - 3) + "...";
		}

		/// <summary>
		/// True when t is baseOrInterface, derives from it or implements it.
		/// </summary>
		public static bool Inherits(this Type t, Type baseOrInterface)
		{
			return baseOrInterface.IsAssignableFrom(t);
		}

		public static List<T> ToListFast<T>(this IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		/// <summary>
		/// The messages of a faulted task's exceptions, inner ones included, one per line.
		/// </summary>
		public static string ExceptionMessage(this Task task)
		{
			if (task.Exception == null)
				return string.Empty;
			return string.Join("\n", task.Exception.Flatten().InnerExceptions.Select(e => e.GetType().Name + ": " + e.Message));
		}

		public static float Clamp(this float v, float min, float max)
		{
			return v < min ? min : v > max ? max : v;
		}
	}
}
