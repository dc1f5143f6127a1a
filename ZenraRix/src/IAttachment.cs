/*
 * Read-only view of an uploaded media file attached to a target, with its URLs, dimensions,
 * duration and size.
 */
namespace ZenraRix
{
	public interface IAttachment : ILastUpdate, IAttachable
	{
		MediaFileTypes MediaType { get; }
		string FileUrl { get; }
		string ThumbnailUrl { get; }
		int Width { get; }
		int Height { get; }
		decimal Duration { get; }
		long FileSize { get; }
		bool IsAvailable { get; }
	}
}
