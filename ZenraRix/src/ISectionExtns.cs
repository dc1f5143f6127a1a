/*
 * Effective section dates: the section's own override when set, otherwise the board's start or end
 * date; IQuestionExtns builds on these.
 */
namespace ZenraRix
{
	public static class ISectionExtns
	{
		public static System.DateTimeOffset PublishDate(this ISection s)
		{
			var otherDate = s.PublishDateSetOnSection;
			return otherDate ?? s.Board.StartDate;
		}

		public static System.DateTimeOffset EndDate(this ISection s)
		{
			var otherDate = s.EndDateSetOnSection;
			return otherDate ?? s.Board.EndDate;
		}

	}
}
