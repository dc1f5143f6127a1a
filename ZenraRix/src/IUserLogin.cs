/*
 * One login event of a board participant, with its time, client address and browser details.
 */
using System;

namespace ZenraRix
{
	public interface IUserLogin : ILastUpdate
	{
		int BoardParticipantId { get; }
		IBoardParticipant BoardParticipant { get; }
		
		DateTimeOffset LoginDate { get; }
		string IPAddress { get; }
		string Browser { get; }
		string BrowserVersion { get; }
		string UserAgent { get; }
	}
}
