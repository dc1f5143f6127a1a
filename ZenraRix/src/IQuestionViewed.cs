/*
 * Records a participant's last access time to a question, together with the role held.
 */
using System;

namespace ZenraRix
{
    public interface IQuestionViewed : ILastUpdate
	{
		IParticipant Participant { get; }
		int ParticipantId { get; }

		RoleTypes RoleId { get; }

		IQuestion Question { get; }
		int QuestionId { get; }

		DateTimeOffset LastAccessTime { get; }
	}
}
