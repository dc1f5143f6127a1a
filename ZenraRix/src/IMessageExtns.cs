/*
 * Thread helpers that walk the Parent chain, plus a helper that lists a message's chosen poll
 * options.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenraRix
{
	public static class IMessageExtns
    {
        public static bool IsReplyToMessage(this IMessage m)
        {
            return m.ParentId != null;
        }

		public static int DescendantLevel(this IMessage m)
		{
			int descendantLevel = 0;
			// Counts the ancestors, so a top-level message gives 0 and a reply to a reply gives 2.
			for (IMessage p = m.Parent; p != null; p = p.Parent)
				++descendantLevel;

			return descendantLevel;
		}

		public static int? RootAncestorId(this IMessage m)
		{
			IMessage root = null;

			// Keeps the last non-null ancestor reached; a top-level message has none and returns
			// null rather than its own Id.
			for (IMessage p = m.Parent; p != null; p = p.Parent)
				root = p;

			return root == null ? (int?)null : root.Id;
		}

		public static IEnumerable<int> PollOptionIds(this IMessage m)
		{
			return m.PollOptionResponses.Select(x=>x.PollOptionId);
		}
    }
}
