/*
 * Communication with a subject, which attachments can target.
 */
namespace ZenraRix
{
	public interface IPrivateMessage : ICommunication, IAttachTarget
	{
		string Subject { get; }
	}
}
