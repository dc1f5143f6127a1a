/*
 * Reply posted to a question on a board, threaded by ParentId, with attachments, poll selections,
 * an optional geolocation and moderation flags.
 */
using System;
using System.Collections.Generic;

namespace ZenraRix
{
	public interface IMessage : ILastUpdate, IAttachTarget
	{
		IParticipant Author { get; }
		int AuthorId { get; }
		string Body { get; }
		IMessage Parent { get; }
		/// <summary>
		/// Null for a top-level answer; HasAnswerFrom and IsReplyToMessage both rely on this.
		/// </summary>
		int? ParentId { get; }
		IQuestion Question { get; }
		int QuestionId { get; }
		IBoard Board { get; }
		int BoardId { get; }
		IEnumerable<IAttachment> Attachments { get; }
		IEnumerable<IPollOptionResponse> PollOptionResponses { get; }
		
		bool IsObserverComment { get; }
		bool Censored { get; }

		DateTimeOffset CreatedOn { get; }

		DateTimeOffset LastEditedOn { get; }

		IGeoLocation GeoLocation { get; }
		int? GeoLocationId { get; }
	}
}
