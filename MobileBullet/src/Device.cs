namespace MobileBullet
{
	// .Net
	using System;
	using System.IO;
	using System.Threading.Tasks;
	using System.Text.RegularExpressions;
	
	// framework
	using Peltadex.Mobile;
	using _System = System;

	
	public static class Device
	{
		public enum MediaType
		{
			Photo,
			Video,
			Audio
		}
		
		public class MediaPickedEventArgs : EventArgs
		{
			public MediaType What { get; private set; }
			public string FilePath { get; set; }
			public bool Owned { get; private set; }
			


			public MediaPickedEventArgs(MediaType what, string filePath, bool owned)
			{
				What = what;
				FilePath = filePath;
				Owned = owned;
			}
		}
		
		public const string MediaStoreSubDirectory = "SyveDorMediaStore";
		
		public static string MediaStoreFullPath
		{
			get { return System.IO.Path.Combine(GlobalState.AppBase.WorkingDir, MediaStoreSubDirectory); }
		}
		
		// the video/image captured is copied to the app's data dir, so our event here
		// will report the file that the user should use (which is presumed to be the
		// move file -- use FilePath from the event args).
		public static event EventHandler<MediaPickedEventArgs> MediaPicked;
		
		static void RaiseMediaPickedEvent(MediaPickedEventArgs args)
		{
			if (MediaPicked == null)
				return;
			
			// Raised with a null sender because the class is static.
			MediaPicked(null, args);
		}
		
		/// <summary>
		/// Runs on the continuation of the picker task, not necessarily the thread that started the
		/// pick. The client handler always gets either a path or an exception: (null, false, error)
		/// on failure or cancel, (path, owned, null) on success.
		/// </summary>
		static void MediaPickerResultHandler(Task<IMediaFile> task, MediaType mediaType, Action<string, bool, _System.Exception> clientHandler)
		{
			if (task.IsFaulted || task.IsCanceled)
			{
				// passing null for file path and owned == false indicates to caller we cancelled
				// for whatever reason
				_System.Exception e = null;
				
				if (task.IsFaulted && task.Exception != null)
					e = task.Exception;
				else if (task.IsFaulted)
					e = new _System.Exception("Media picker returned faulted with no exception");
				else if (task.IsCanceled)
					e = new _System.OperationCanceledException("Media picker user cancelled");
				
				clientHandler(null, false, e);
				return;
			}
			
			// transfer image to our app media dir (since the photo app is using one
			// of its own to store images); the MD model will remove files from our directory
			// when it is done w/ them (e.g. after submitted, updateed, etc.)
			IMediaFile mediaFile = task.Result;
			
			string filePath = mediaFile.Path;
			bool owned = mediaFile.OwnFile;
			
			// we'll end up returning this to caller
			if (owned)
			{
				string newFilePath = string.Empty;
				
				try
				{
					// having the full path is convenient; when we pass the path back to the model, it
					// checks whether the path is under the app's files folder (where the media store directory
					// is, and would thus qualify the file for cleanup), and if not will copy the file.
					newFilePath = Path.Combine(MediaStoreFullPath, Guid.NewGuid() + Path.GetExtension(filePath));
					
					// The store folder may not exist yet on first use; the move fails without it.
					if (!Directory.Exists(MediaStoreFullPath))
						Directory.CreateDirectory(MediaStoreFullPath);
					
					// A move rather than a copy, so the picker's file is gone afterwards and only
					// the copy in the media store remains. The new name is a GUID plus the
					// original extension, so "clip.mp4" becomes something like "<guid>.mp4" and
					// names never collide.
					File.Move(filePath, newFilePath);
					
					filePath = newFilePath;
				}
				catch (Exception ex)
				{
					Log.Exception(null, "Failed to move file {0} to {1}".Fmt(filePath, newFilePath), ex);
					clientHandler(null, false, ex);
					return;
				}
			}
			
			// Disposed only after the move, since disposal of an owned file may remove it; on a
			// failed move the file is left undisposed.
			mediaFile.Dispose();
		
			var mediaPicked = new MediaPickedEventArgs(mediaType, filePath, owned);
			
			// just in case someone listening wants to give back a different file path...
			RaiseMediaPickedEvent(mediaPicked);
			// A MediaPicked listener may replace FilePath, and the client handler receives
			// whatever the listener left there.
			filePath = mediaPicked.FilePath;
			
			// return to caller the path to the file
			clientHandler(filePath, owned, null);
		}
		
		public static void AcquirePhoto(IView view, Action<string, bool, _System.Exception> handler)
		{
			try
			{
				var picker = GlobalState.AppBase.CreateMediaPicker(view);
				
				Action<MediaAcquireMethod> acquire = (how) =>
				{
					try
					{
						picker.GetPhotoAsync(how, MediaStoreSubDirectory)
							.ContinueWith(t => MediaPickerResultHandler(t, MediaType.Photo, handler));
					}
					catch (Exception ex)
					{
						// Failures while starting the pick report an empty path rather than null,
						// unlike failures in the result handler.
						handler(string.Empty, false, ex);
					}
				};
				
				// With both sources a Capture/Choose/Cancel list is shown; otherwise the single
				// available source is used without asking.
				bool bothSources = picker.StoredPhotosAvailable && picker.IsImageCaptureAvailable;
				
				if (bothSources)
				{
					GlobalState.AppBase.ChooseFromList(view, new[] { Localized.CaptureButtonLabel, Localized.ChooseButtonLabel, Localized.Cancel }, (idx) =>
						{
							// hardcoded to order in list above...
							if (idx == 0)
								acquire(MediaAcquireMethod.Capture);
							else if (idx == 1)
								acquire(MediaAcquireMethod.Choose);
							else if (idx == 2) // cancel
								return;
							else throw new ArgumentOutOfRangeException();
						});
				}
				else if (picker.IsImageCaptureAvailable)
				{
					acquire(MediaAcquireMethod.Capture);
				}
				else if (picker.StoredPhotosAvailable)
				{
					acquire(MediaAcquireMethod.Choose);
				}
				else
				{
					// Thrown into the outer catch so the handler receives it rather than the
					// caller.
					throw new NotSupportedException("Device does not support choosing or capturing photos");
				}
			}
			catch (Exception ex)
			{
				handler(string.Empty, false, ex);
			}
		}

		public static void AcquireVideo(IView view, Action<string, bool, _System.Exception> handler)
		{
			try
			{
				var picker = GlobalState.AppBase.CreateMediaPicker(view);

				Action<MediaAcquireMethod> acquire = (how) =>
				{
					try
					{
						// Video is always requested at low quality.
						picker.GetVideoAsync(how, MediaStoreSubDirectory, MediaVideoQuality.Low)
							.ContinueWith(t => MediaPickerResultHandler(t, MediaType.Video, handler));
					}
					catch (Exception ex)
					{
						handler(string.Empty, false, ex);
					}
				};
				
				bool bothSources = picker.StoredVideosAvailable && picker.IsVideoCaptureAvailable;
				
				if (bothSources)
				{
					GlobalState.AppBase.ChooseFromList(view, new[] { Localized.CaptureButtonLabel, Localized.ChooseButtonLabel, Localized.Cancel }, (idx) =>
						{
							// hardcoded to order in list above...
							if (idx == 0)
								acquire(MediaAcquireMethod.Capture);
							else if (idx == 1)
								acquire(MediaAcquireMethod.Choose);
							else if (idx == 2) // cancel
								return;
							else throw new ArgumentOutOfRangeException();
						});
				}
				else if (picker.IsVideoCaptureAvailable)
				{
					acquire(MediaAcquireMethod.Capture);
				}
				else if (picker.StoredVideosAvailable)
				{
					acquire(MediaAcquireMethod.Choose);
				}
				else
				{
					throw new NotSupportedException("Device does not support choosing or capturing videos");
				}
			}
			catch (Exception ex)
			{
				handler(string.Empty, false, ex);
			}
		}

		public static void AcquireAudio(IView view, Action<string, bool, _System.Exception> handler)
		{
			try
			{
				var picker = GlobalState.AppBase.CreateMediaPicker(view);

				Action<MediaAcquireMethod> acquire = (how) =>
				{
					try
					{
						picker.GetAudioAsync(how, MediaStoreSubDirectory)
							.ContinueWith(t => MediaPickerResultHandler(t, MediaType.Audio, handler));
					}
					catch (Exception ex)
					{
						handler(string.Empty, false, ex);
					}
				};
				
				bool bothSources = picker.StoredAudioAvailable && picker.IsAudioCaptureAvailable;
				
				if (bothSources)
				{
					GlobalState.AppBase.ChooseFromList(view, new[] { Localized.CaptureButtonLabel, Localized.ChooseButtonLabel, Localized.Cancel }, (idx) =>
						{
							// hardcoded to order in list above...
							if (idx == 0)
								acquire(MediaAcquireMethod.Capture);
							else if (idx == 1)
								acquire(MediaAcquireMethod.Choose);
							else if (idx == 2) // cancel
								return;
							else throw new ArgumentOutOfRangeException();
						});
				}
				else if (picker.IsAudioCaptureAvailable)
				{
					acquire(MediaAcquireMethod.Capture);
				}
				else if (picker.StoredAudioAvailable)
				{
					acquire(MediaAcquireMethod.Choose);
				}
				else
				{
					throw new NotSupportedException("Device does not support choosing or capturing audio");
				}
			}
			catch (Exception ex)
			{
				handler(string.Empty, false, ex);
			}
		}
	}
}
