/*
 * Wraps the support FragmentManager of one FragmentActivity to read and pop its fragment back
 * stack by position. No state is copied: every member asks the manager directly, so counts and
 * entries always match its current stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V4.App;

namespace Peltadex.Mobile.Droid
{
	public class BackStack
	{
		private readonly FragmentManager m_fm;

		public static BackStack FromContext(FragmentActivity ctx)
		{
			return new BackStack(ctx);
		}

		private BackStack(FragmentActivity ctx)
		{
			m_fm = ctx.SupportFragmentManager;
		}
			
		public int Count
		{
			get { return m_fm.BackStackEntryCount; }
		}

		public FragmentManager.IBackStackEntry Top
		{
			get
			{
				// Top is the entry at index Count-1; an empty stack gives null rather than
				// throwing.
				var ct = Count;
				if (ct == 0)
					return null;
				return m_fm.GetBackStackEntryAt(ct - 1);
			}
		}

		public void Pop()
		{
			m_fm.PopBackStack();
		}

		// iterates the stack from bottom to top
		public IEnumerable<FragmentManager.IBackStackEntry> Entries
		{
			get
			{
				for (int i = 0; i != Count; i++)
					yield return m_fm.GetBackStackEntryAt(i);
			}
		}

		// returns item at index, 0 is the bottom-most, Count-1 is the top-most
		public FragmentManager.IBackStackEntry this[int i]
		{
			get
			{
				// Checks bounds first so that a bad index fails with a message naming the current
				// size and the index asked for.
				if (i < 0 || i >= Count)
					throw new ArgumentOutOfRangeException("i", "Back stack contains {0} elements, {1} is out of range".Fmt(Count, i));
				return m_fm.GetBackStackEntryAt(i);
			}
		}
	}
}
