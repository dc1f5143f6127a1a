/*
 * Builds an instance of interface T whose calls answer from a dictionary, keyed by property name
 * for getters and by method name otherwise.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Zenvotro.Tests
{
	/// <summary>An interface instance whose getters answer from a dictionary (test helper).</summary>
	public class Fake<T> : DispatchProxy where T : class
	{
		Dictionary<string, object> m_Values;

		public static T With(Dictionary<string, object> values)
		{
			var proxy = Create<T, Fake<T>>();
			((Fake<T>)(object)proxy).m_Values = values;
			return proxy;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
			if (m_Values.TryGetValue(name, out var v))
				return v;
			// A missing key yields the type's default: 0 or false for value types, null otherwise.
			return method.ReturnType.IsValueType ? System.Activator.CreateInstance(method.ReturnType) : null;
		}
	}
}
