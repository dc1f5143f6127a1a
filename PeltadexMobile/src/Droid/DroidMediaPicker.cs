/*
 * Gets photos, videos or audio by running system capture or pick activities and returns the
 * resulting file through a Task. A picker built with a Context checks which capture and pick
 * intents the device can handle. Each Get call wraps the real request in an intent that starts a
 * new instance of this same class as an activity. That activity launches the request, turns its
 * result into a file path and raises the static MediaPicked event, which completes the task held
 * by the instance that asked.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peltadex.Mobile.Droid
{
	[Activity]
	class DroidMediaPicker: FragmentActivity, IMediaPicker
	{
		#region Types

		/// <summary>
		/// Result carried by MediaPicked. A null file with a null Error means cancelled; a non-null
		/// Error means failure.
		/// </summary>
		class MediaPickedEventArgs : EventArgs
		{
			#region Properties

			public IMediaFile MediaFile { get; private set; }

			public bool Cancelled { get; private set; }

			public Exception Error { get; private set; }


			#endregion

			#region Construction

			public MediaPickedEventArgs(IMediaFile mf, Exception error)
			{
				MediaFile = mf;
				// Cancelled is true whenever no file is given, failures included.
				// HandleMediaPicked checks Error before the file, so a failure is not reported as
				// a cancellation.
				Cancelled = mf == null;
				Error = error;
			}

			#endregion

		}

		#endregion

		#region Constant Data

		/// <summary>
		/// Compared with the request code in OnActivityResult. Requests are started with their
		/// MediaAcquireMethod value as the code.
		/// </summary>
		const int PickImageRequestCode = 1;

		#endregion

		#region Instance Variables

		readonly Context m_context;
		/// <summary>
		/// Pending task of the instance that asked. It is non-null while a request is outstanding
		/// and is swapped atomically, which limits each picker to one request at a time.
		/// </summary>
		TaskCompletionSource<IMediaFile> m_completion;
		/// <summary>
		/// Where the media ends up: the capture output URI read from the request, or the URI the
		/// picked activity returns. It is kept across instance-state saves.
		/// </summary>
		Android.Net.Uri m_MediaUri;
		/// <summary>
		/// Real request taken from the "request" extra in OnCreate. When it is set, OnResume
		/// launches it.
		/// </summary>
		Intent m_request;
		/// <summary>
		/// Set by OnActivityResult, then delivered and cleared by the next OnResume.
		/// </summary>
		MediaPickedEventArgs m_result;

		#endregion

		#region Event Handlers

		/// <summary>
		/// Static so that the activity instance Android creates can reach the handler registered by
		/// the separate picker instance that made the request.
		/// </summary>
		static EventHandler<MediaPickedEventArgs> MediaPicked;

		#endregion

		#region Construction

		/// <summary>
		/// Used when Android creates the activity. It leaves m_context null and every availability
		/// flag false.
		/// </summary>
		public DroidMediaPicker()
		{
		}

		/// <summary>
		/// Each flag needs at least one activity that resolves the matching intent with the default
		/// category. The capture flags also need a camera (rear, or front from Gingerbread on) or a
		/// microphone.
		/// </summary>
		public DroidMediaPicker(Context context)
		{
			m_context = context;

			bool hasCamera = m_context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCamera);
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread) //Android 2.3: Build.VERSION_CODES.GINGERBREAD
				hasCamera = hasCamera || context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCameraFront);
			var hasMicrophone = m_context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureMicrophone);

			Intent intent = new Intent(MediaStore.ActionImageCapture);
			IsImageCaptureAvailable = hasCamera && m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();

			intent = new Intent(Intent.ActionPick);
			intent.SetType("image/*");
			StoredPhotosAvailable = m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();

			intent = new Intent(MediaStore.ActionVideoCapture);
			IsVideoCaptureAvailable = hasCamera && m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();

			intent = new Intent(Intent.ActionPick);
			intent.SetType("video/*");
			StoredVideosAvailable = m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();

			intent = new Intent(MediaStore.Audio.Media.ActionRecordSound);
			IsAudioCaptureAvailable = hasMicrophone && m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();

			intent = new Intent(Intent.ActionPick, MediaStore.Audio.Media.ExternalContentUri);
			// Stored audio is checked with a pick intent wrapped in a chooser, unlike the other
			// stored-media checks.
			intent = Intent.CreateChooser(intent, "");
			StoredAudioAvailable = m_context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Any();
		}

		#endregion

		#region Interface IMediaPicker

		public bool IsImageCaptureAvailable { get; private set; }

		public bool IsVideoCaptureAvailable { get; private set; }

		public bool IsAudioCaptureAvailable { get; private set; }

		public bool StoredPhotosAvailable { get; private set; }

		public bool StoredVideosAvailable { get; private set; }

		public bool StoredAudioAvailable { get; private set; }

		/// <summary>
		/// Choose opens a chooser over the gallery pick intent. Capture first inserts an empty
		/// MediaStore image entry and passes its URI as ExtraOutput; OnResume later reads that URI
		/// back as the media location.
		/// </summary>
		public Task<IMediaFile> GetPhotoAsync(MediaAcquireMethod how, string subDirectory)
		{
			Intent intent;
			if (how == MediaAcquireMethod.Choose)
			{
				intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
				intent = Intent.CreateChooser(intent, "");
			}
			else
			{
				var outFile = GetFileUri(MediaStore.Images.Media.ExternalContentUri);
				intent = new Intent(MediaStore.ActionImageCapture);
				intent.PutExtra(MediaStore.ExtraOutput, outFile);
			}

			return GetMediaAsync(intent);
		}

		public Task<IMediaFile> GetVideoAsync(MediaAcquireMethod how, string subDirectory, MediaVideoQuality quality = MediaVideoQuality.Low)
		{
			Intent intent;
			if (how == MediaAcquireMethod.Choose)
			{
				intent = new Intent(Intent.ActionPick, MediaStore.Video.Media.ExternalContentUri);
				intent = Intent.CreateChooser(intent, "");
			}
			else
			{
				intent = new Intent(MediaStore.ActionVideoCapture);
				// Qualities below Medium request 0 and all others request 1. Older versions get no
				// quality extra.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.GingerbreadMr1) //Android 2.3.3: Build.VERSION_CODES.GINGERBREAD_MR1
					intent.PutExtra(MediaStore.ExtraVideoQuality, quality < MediaVideoQuality.Medium ? 0 : 1);
			}

			return GetMediaAsync(intent);
		}

		public Task<IMediaFile> GetAudioAsync(MediaAcquireMethod how, string subDirectory)
		{
			Intent intent;
			if (how == MediaAcquireMethod.Choose)
			{
				intent = new Intent(Intent.ActionPick, MediaStore.Audio.Media.ExternalContentUri);
				intent = Intent.CreateChooser(intent, "");
			}
			else
				intent = new Intent(MediaStore.Audio.Media.ActionRecordSound);

			return GetMediaAsync(intent);
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Throws InvalidOperationException if this instance still has a pending task. It
		/// subscribes the handler before starting the activity, so the handler is in place when the
		/// activity reports. It then starts this class as an activity with the real request as a
		/// parcelable extra.
		/// </summary>
		private Task<IMediaFile> GetMediaAsync(Intent request)
		{
			var completion = new TaskCompletionSource<IMediaFile> ();

			if (Interlocked.CompareExchange (ref m_completion, completion, null) != null)
				throw new InvalidOperationException ("Only one request at a time");

			MediaPicked += HandleMediaPicked;

			var intent = new Intent(m_context, typeof(DroidMediaPicker));
			intent.PutExtra("request", request);
			m_context.StartActivity (intent);

			return m_completion.Task;
		}

		/// <summary>
		/// Unsubscribes and clears the pending task first, so later events skip this instance and a
		/// new request can start. An error gives an exception, a missing file gives cancellation,
		/// and anything else gives the result.
		/// </summary>
		void HandleMediaPicked (object sender, MediaPickedEventArgs e)
		{
			MediaPicked -= HandleMediaPicked;

			var completion = Interlocked.Exchange (ref m_completion, null);

			if (e.Error != null) {
				completion.SetException (e.Error);
				return;
			}

			if (e.MediaFile == null) {
				completion.SetCanceled ();
				return;
			}

			completion.SetResult (e.MediaFile);
		}

		/// <summary>
		/// Throws if external storage is not mounted. Otherwise it inserts a row whose only value
		/// is a new GUID title and returns that row's content URI for use as ExtraOutput.
		/// </summary>
		private Android.Net.Uri GetFileUri(Android.Net.Uri ExternalContentUri)
		{
			if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
				throw new Exception("External storage device is not mounted");

			// Save a unique title for the new media entry in a ContentValues map.
			string guid = Guid.NewGuid().ToString();
			ContentValues values = new ContentValues(1);
			values.Put(MediaStore.Images.ImageColumns.Title, guid);

			Android.Net.Uri uri = m_context.ContentResolver.Insert(ExternalContentUri, values);
			return uri;
		}

		#endregion

		#region "Overrides from android.support.v4.app.FragmentActivity"

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Saved state is used in preference to the launch intent's extras.
			var b = savedInstanceState ?? this.Intent.Extras;

			// This is the case if we're recreating an activity after being killed due to low memory
			if (b != null)
				m_request = (Intent)b.GetParcelable ("request");
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// If this is being created because we as killed as part of capturing media
			// and we have a result, then bypass the capture step and return the captured media
			if (m_result != null) {
				Log.Debug(this, "Resuming activity. Result available");

				if(MediaPicked != null)
					MediaPicked(this, m_result);

				m_result = null;
				Finish ();
			} 
			else
			// If this was created with a request then we should launch the required activity
			if(m_request != null) {
				// A Pick action maps to Choose and any other action to Capture. The enum value
				// becomes the request code that OnActivityResult receives.
				MediaAcquireMethod how = m_request.Action == Intent.ActionPick ? MediaAcquireMethod.Choose : MediaAcquireMethod.Capture;

				// Save this for when we restore (i.e. our process is killed by the OS while we're out of process)
				m_MediaUri = m_request.Extras != null ? (Android.Net.Uri)m_request.Extras.GetParcelable(MediaStore.ExtraOutput) : null;
				try {
					this.StartActivityForResult (m_request, (int)how);
					Log.Debug(this, Extensions.Fmt("StartActivityForResult for request {0} : {1}", m_request.ToString(), how));
				}
				catch(Exception ex) {
					Log.Exception(this, "Failed to launch media picker activity", ex);
					if(MediaPicked != null)
						MediaPicked(this, new MediaPickedEventArgs(null, ex));
					Finish ();
				}
			}
			else {
				Log.Info(this, "Resuming activity with no request or result. Ignoring...");
			}
		}

		protected sealed override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			// Saved so that, if the process is killed while the external app runs,
			// OnRestoreInstanceState can recover where the capture was written.
			outState.PutParcelable("media_uri", m_MediaUri);

			Log.Debug(this, Extensions.Fmt("OnSaveInstanceState. MediaUri = {0}", m_MediaUri != null ? m_MediaUri.ToString() : "null")); 
		}

		protected sealed override void OnRestoreInstanceState (Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);

			m_MediaUri = (Android.Net.Uri)savedInstanceState.GetParcelable("media_uri");

			Log.Debug(this, Extensions.Fmt("OnRestoreInstanceState. MediaUri = {0}", m_MediaUri != null ? m_MediaUri.ToString() : "null")); 
		}

		/// <summary>
		/// Android calls this before OnResume when the launched activity returns. It only stores
		/// m_result, and OnResume raises the event.
		/// </summary>
		protected override void OnActivityResult (int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
		{
			Log.Debug(this, "Activity result received");

			base.OnActivityResult (requestCode, resultCode, data);

			// No file and no error: the requester's task ends as cancelled.
			if(resultCode == Result.Canceled) {
				m_result = new MediaPickedEventArgs(null, null);
			}
			else if (resultCode != Result.Ok) {
				m_result = new MediaPickedEventArgs(null, new Exception("Media acquisition failed"));
			}
			else
			{
				// With request code 1, a returned URI replaces any saved one. For other codes it
				// is used only if no output URI was saved, so a capture keeps its ExtraOutput
				// location.
				if(requestCode == PickImageRequestCode && data != null && data.Data != null)
					m_MediaUri = data.Data;
				else if(m_MediaUri == null && data != null && data.Data != null)
					m_MediaUri = data.Data;

				// Failure by default, replaced only if the URI resolves to a path. A URI with
				// another scheme, or a query that returns no rows, stays a failure.
				m_result = new MediaPickedEventArgs(null, new Exception("Media acquisition failed"));

				if (m_MediaUri != null) {
					// A file: URI holds the path directly. ownFile is false, so disposing the
					// result never deletes the media.
					if (m_MediaUri.Scheme == "file") {
						m_result = new MediaPickedEventArgs(new DroidMediaFile(m_MediaUri.Path, false), null);
					} else if (m_MediaUri.Scheme == "content") {
						try {
							string[] proj = { MediaStore.Images.ImageColumns.Data };
							// A content: URI is resolved to a file path through the Data column. A
							// missing column throws and is caught below as an error result.
							using (global::Android.Database.ICursor cursor = this.ContentResolver.Query(m_MediaUri, proj, null, null, null)) { 
								if (cursor.MoveToFirst()) {
									int dataColumn = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
									if(dataColumn == -1)
										throw new Exception ("No result in content resolver for provided content uri");

									string path =  cursor.GetString(dataColumn);
									m_result = new MediaPickedEventArgs(new DroidMediaFile(path, false), null);
								}
							}
						}
						catch(Exception ex) {
							Log.Exception(this, "Failed to read media filepath from the content resolver", ex);
							m_result = new MediaPickedEventArgs(null, ex);
						}
					}
				}
			}
		}

		#endregion
	}
}
