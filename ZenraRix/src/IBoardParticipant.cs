/*
 * Links one participant to one board with a role, a hashkey and an optional last-seen time.
 */
using System;

namespace ZenraRix
{
	public interface IBoardParticipant : ILastUpdate
	{
		string Hashkey { get; }
		IParticipant Participant { get; }
		int ParticipantId { get; }
		IBoard Board { get; }
		int BoardId { get; }
		RoleTypes RoleId { get; }
		DateTimeOffset? LastSeen { get; }
	}
}
