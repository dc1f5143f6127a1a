/*
 * Reports which capture and stored-media sources exist. It also obtains a photo, video or audio
 * file asynchronously, either by capturing or by choosing, given a subdirectory name. Videos
 * default to medium quality.
 */
using System.Threading.Tasks;

namespace Peltadex.Mobile
{
	public interface IMediaPicker
	{
		bool IsImageCaptureAvailable { get; }
		bool IsVideoCaptureAvailable { get; }
		bool IsAudioCaptureAvailable { get; }

		bool StoredPhotosAvailable { get; }
		bool StoredVideosAvailable { get; }
		bool StoredAudioAvailable  { get; }

		Task<IMediaFile> GetPhotoAsync(MediaAcquireMethod how, string subDirectory);
		Task<IMediaFile> GetVideoAsync(MediaAcquireMethod how, string subDirectory, MediaVideoQuality quality = MediaVideoQuality.Medium);
		Task<IMediaFile> GetAudioAsync(MediaAcquireMethod how, string subDirectory);
	}
}
