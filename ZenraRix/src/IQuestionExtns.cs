/*
 * Resolves a question's effective settings by falling back through its section to the board:
 * access type, publish date and end date each use the question's own override when it is set. Also
 * reports whether a participant posted a top-level answer and whether the question suits mobile
 * devices or is a poll.
 */
using System;
using System.Linq;

namespace ZenraRix
{
	public static class IQuestionExtns
	{
		public static int BoardId(this IQuestion q)
		{
			// The board is reached through the section, so Section must be loaded.
			return q.Section.BoardId;
		}

		public static AccessTypes AccessType(this IQuestion q)
		{
			var atset = q.AccessTypeSetOnQuestion;
			// A null override inherits the section's access type.
			return atset ?? q.Section.AccessType;
		}

		public static bool HasAnswerFrom(this IQuestion q, IParticipant participant)
		{
			return q.HasAnswerFrom(participant.Id);
		}

		public static bool HasAnswerFrom(this IQuestion q, int participantId)
		{
			// Only top-level messages count, so a participant's replies do not; deleted messages
			// are not filtered out here.
			return q.Messages.Any(m => m.AuthorId == participantId && m.ParentId == null);
		}

		public static System.DateTimeOffset PublishDate(this IQuestion q)
		{
			var otherDate = q.PublishDateSetOnQuestion;
			// Falls back from the question override to the section override and then to the board
			// start date.
			return otherDate ?? q.Section.PublishDate();
		}

		public static System.DateTimeOffset EndDate(this IQuestion q)
		{
			var otherDate = q.EndDateSetOnQuestion;
			return otherDate ?? q.Section.EndDate();
		}

		public static bool CurrentlyWithinStartEndDate(this IQuestion q)
        {
            var now = DateTimeOffset.UtcNow;

            // Inclusive at both ends and uses the resolved dates.
            return q.PublishDate() <= now && now <= q.EndDate();
        }


        /// <summary>
        /// Returns true if the question type can be viewed on a mobile device
        /// </summary>
        public static bool IsViewableOnMobile(this IQuestion q)
        {
            return (q.QuestionTypeId == QuestionTypes.Text || 
						q.QuestionTypeId == QuestionTypes.Whiteboard || 
						q.QuestionTypeId == QuestionTypes.FlexWhiteboard);
        }

        /// <summary>
        /// Returns true if the question type can be answered with a mobile device
        /// </summary>
        public static bool IsAnswerableOnMobile(this IQuestion q)
        {
            // Requires the question type to pass IsViewableOnMobile and the answer type to be
            // text, information, or a single or multi answer poll; webcam, video, whiteboard and
            // heatmap answers are excluded.
            return q.IsViewableOnMobile() && 
					(q.AnswerTypeId == AnswerTypes.Text || 
					q.AnswerTypeId == AnswerTypes.SingleAnswerPoll || 
					q.AnswerTypeId == AnswerTypes.MultiAnswerPoll || 
					q.AnswerTypeId == AnswerTypes.Information);
        }

		public static bool IsPollQuestion(this IQuestion q)
		{
			// The plain Poll value (6) is not included.
			return (q.AnswerTypeId == AnswerTypes.SingleAnswerPoll || 
					q.AnswerTypeId == AnswerTypes.MultiAnswerPoll);
		}

	}
}
