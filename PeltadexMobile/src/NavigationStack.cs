using System;
using System.Collections;
using System.Collections.Generic;

namespace Peltadex.Mobile
{
	/// <summary>
	/// The app's navigation history; the top entry is the view on screen. Enumerates from the
	/// bottom up.
	/// </summary>
	public class NavigationStack : IEnumerable<NavTarget>
	{
		private readonly List<NavTarget> m_Stack = new List<NavTarget>();

		public int Count { get { return m_Stack.Count; } }

		/// <summary>
		/// null when the stack is empty.
		/// </summary>
		public NavTarget Top { get { return m_Stack.Count == 0 ? null : m_Stack[m_Stack.Count - 1]; } }

		public void Push(NavTarget target)
		{
			m_Stack.Add(target);
		}

		/// <summary>
		/// Throws InvalidOperationException when the stack is empty.
		/// </summary>
		public NavTarget Pop()
		{
			if (m_Stack.Count == 0)
				throw new InvalidOperationException("Navigation stack is empty");
			NavTarget top = m_Stack[m_Stack.Count - 1];
			m_Stack.RemoveAt(m_Stack.Count - 1);
			return top;
		}

		public void Clear()
		{
			m_Stack.Clear();
		}

		/// <summary>
		/// Removes every entry that matches, wherever it is in the stack.
		/// </summary>
		public int Remove(Predicate<NavTarget> match)
		{
			return m_Stack.RemoveAll(match);
		}

		public IEnumerator<NavTarget> GetEnumerator()
		{
			return m_Stack.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// One entry per line, bottom first.
		/// </summary>
		public override string ToString()
		{
			return "\n  " + string.Join("\n  ", m_Stack);
		}
	}
}
