using System;
using System.Collections.Generic;

namespace MobileBullet
{
	/// <summary>
	/// Turns an equality lambda into an IEqualityComparer, for example for Distinct.
	/// </summary>
	public class Eql<T> : IEqualityComparer<T>
	{
		readonly Func<T,T,bool> m_eql;

		public Eql (Func<T,T,bool> eql)
		{
			m_eql = eql;
		}

		public static Eql<T> From(Func<T,T,bool> eql)
		{
			return new Eql<T>(eql);
		}

		#region IEqualityComparer[T] implementation
		public bool Equals (T lhs, T rhs)
		{
			return m_eql.Invoke(lhs, rhs);
		}

		/// <summary>
		/// A constant hash puts every item in one bucket, so hashed lookups fall to linear Equals
		/// scans and cost O(n) each.
		/// </summary>
		public int GetHashCode (T obj)
		{
			// Because we are providing a custom Equals implementation then we cannot rely on the
			// object's GetHashCode to be correct, so a constant hash is used and every comparison
			// falls through to Equals.
			return 0;
		}
		#endregion
	}
}
