/*
 * One answer choice of a poll question, with its text, order position and the responses that chose
 * it.
 */
using System.Collections.Generic;

namespace ZenraRix
{
	public interface IPollOption : ILastUpdate
	{
		IEnumerable<IPollOptionResponse> PollOptionResponses { get; }
		IQuestion Question { get; }
		int QuestionId { get; }
		string Text { get; }
		short Position { get; }
	}
}
