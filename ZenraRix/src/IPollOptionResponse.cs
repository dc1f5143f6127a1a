/*
 * Records that a message selected a poll option.
 */
namespace ZenraRix
{
	public interface IPollOptionResponse : ILastUpdate, IAttachable
	{
		IPollOption PollOption { get; }
		int PollOptionId { get; }
		IMessage Message { get; }
		int MessageId { get; }
	}
}
