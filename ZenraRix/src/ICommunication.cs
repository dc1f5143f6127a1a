/*
 * Read-only message sent by an author on a board to a set of recipients; ICommunicationExtns reads
 * its per-recipient records to find read status.
 */
using System;
using System.Collections.Generic;

namespace ZenraRix
{
	public interface ICommunication : ILastUpdate
	{
		string Body { get; }
		IParticipant Author { get; }
		int AuthorId { get; }

		IBoard Board { get; }
		int BoardId { get; }

		DateTimeOffset CreatedOn { get; }

		// Payload:
		IEnumerable<IParticipant> Recipients { get; }
		IEnumerable<ICommunicationRecipient> CommunicationRecipients { get; }
	}
}
