/*
 * Read-status lookup for a communication.
 */
using System.Linq;

namespace ZenraRix
{
	public static class ICommunicationExtns
	{
		public static bool HasRead(this ICommunication c, IParticipant participant)
		{
			int participantId = participant.Id;

			var recipient = c.CommunicationRecipients.FirstOrDefault(r => r.ParticipantId == participantId);
				
			// Returns true when the participant has no recipient record as well as when that
			// record is marked read; only the first matching record is used.
			return recipient == null || recipient.HasRead;
		}
	}
}
