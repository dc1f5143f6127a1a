using System;
using System.Collections.Generic;

namespace ZenraRix
{
	public interface IQuestion : ILastUpdate, IAttachTarget
	{
		ISection Section { get; }
		int SectionId { get; }
		// Payload fields:
		IEnumerable<IMessage> Messages { get; }

		QuestionTypes QuestionTypeId { get; }
		/// <summary>
		/// Together with QuestionTypeId this decides mobile use.
		/// </summary>
		AnswerTypes AnswerTypeId { get; }

		// Optional Overrides
		// set to non-null of your different from your parent section
		AccessTypes? AccessTypeSetOnQuestion { get; }

		//if true, will allow respondent/participant to post multiple top level questions
		bool AllowMultiSubmission { get; }
		
		string Title { get; }
		string Body { get; }
		int Position { get; }
		int AuthorId { get; }
		/// <summary>
		/// Used with closed access.
		/// </summary>
		bool AutoAdvanceIfClosed { get; }

		// Optional Overrides:
		// set to non-null of your different from your parent section
		DateTimeOffset? PublishDateSetOnQuestion { get; }
		/// <summary>
		/// Null inherits the section's date, which may itself inherit the board's.
		/// </summary>
		DateTimeOffset? EndDateSetOnQuestion { get; }

		/// <summary>
		/// Flags of media kinds accepted on replies.
		/// </summary>
		AttachmentTypesAllowed ReplyAttachmentTypesAllowed { get; }
		bool HiddenWhenEnded { get; }
		bool RequiresAdditionalTextAnswer { get; }

		// Payload fields:
		IEnumerable<IAttachment> Attachments { get; }
			
		IEnumerable<IPollOption> PollOptions { get; }

	}
}
