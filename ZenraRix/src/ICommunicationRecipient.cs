/*
 * Per-recipient record of a communication, holding whether that participant has read it.
 */
namespace ZenraRix
{
	public interface ICommunicationRecipient : ILastUpdate
	{
		IParticipant Participant { get; }
		int ParticipantId { get; }
		ICommunication Communication { get; }
		int CommunicationId { get; }
		bool HasRead { get; }
	}
}
