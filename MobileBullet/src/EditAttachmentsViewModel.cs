/*
 * Backs a screen that lists the attachments waiting on the navigation target's editable message
 * and lets the user add photos, video or audio through the device, or remove them. Each acquire
 * action starts an asynchronous device call whose callback, HandleAttachmentSelected, shrinks and
 * re-orients images, builds a thumbnail, and then on the main thread adds the file to the message
 * and raises a model change so CacheRows rebuilds the rows. While the model is activated, it
 * forwards the message's own change events as its own. Removal maps a row's position in Rows back
 * to the same index in the message's NewAttachments, so the two must stay in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;

namespace MobileBullet
{
	public sealed class EditAttachmentsViewModel : ListModelBase
	{
		/// <summary>
		/// Taken once from NavTarget in the constructor; every property and action reads and
		/// changes attachments through this one message.
		/// </summary>
		readonly EditableMessage m_Message;

		public EditAttachmentsViewModel(Peltadex.Mobile.IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.ProfileSummaryView, string.Empty, false);
			m_Message = NavTarget.EditableMessage;
			// The handler is added on activation and removed on deactivation, so the model only
			// forwards message changes while it is active.
			ModelActivationChanged += (s, a) =>
			{
				if(a.Activated)
					m_Message.ModelChanged += HandleMessageModelChanged;
				else
					m_Message.ModelChanged -= HandleMessageModelChanged;
			};
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		/// <summary>
		/// Both the base checks and the message's own checks must pass.
		/// </summary>
		protected override bool CheckPrerequisites()
		{
			return base.CheckPrerequisites() && m_Message.CheckPrerequisites();
		}

		public string Title { get { return Localized.Attachments; } }

		public string AddAttachmentsInstructions
		{
			get
			{
				// Example: with 0 attachments the first-attachment instructions are shown, with 1
				// the add-more text, and with 2 or more an empty string.
				switch(m_Message.AttachmentCount)
				{
					case 0: return Localized.AddAttachmentsInstructions;
					case 1: return Localized.AddMoreAttachmentsInstructions;
					default: return string.Empty;
				}
			}
		}

		public string LabelPhoto { get { return Localized.Photo; } }
		public string LabelVideo { get { return Localized.Video; } }
		public string LabelAudio { get { return Localized.Audio; } }
		public string LabelRemove { get { return Localized.Remove; } }
		public string LabelDone { get { return Localized.Done; } }

		public bool CanAcquirePhoto
		{
			get
			{
				// The message's permission is checked first, so no picker is created when images
				// are not allowed; a new picker is created on every read.
				if(!m_Message.AllowsImageAttachment)
					return false;
				var picker = GlobalState.AppBase.CreateMediaPicker(View);
				return picker.StoredPhotosAvailable || picker.IsImageCaptureAvailable;
			}
		}

		public bool CanAcquireVideo
		{
			get
			{
				if(!m_Message.AllowsVideoAttachment)
					return false;
				var picker = GlobalState.AppBase.CreateMediaPicker(View);
				// Video counts as available from stored videos or from the same image-capture flag
				// that photos use.
				return picker.StoredVideosAvailable || picker.IsImageCaptureAvailable;
			}
		}

		public bool CanAcquireAudio
		{
			get
			{
				if(!m_Message.AllowsAudioAttachment)
					return false;
				var picker = GlobalState.AppBase.CreateMediaPicker(View);
				return picker.StoredAudioAvailable || picker.IsAudioCaptureAvailable;
			}
		}

		public void ActionAcquirePhoto()
		{
			try
			{
				// The callback may run after this method returns; AcquiringMedia is raised
				// straight after the call starts.
				Device.AcquirePhoto(View, (filePath, ownFile, error) =>
				{
					HandleAttachmentSelected(filePath, ownFile, ZenraRix.MediaFileTypes.Image, error);
				});
				RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
			}
			catch(Exception ex)
			{
				Peltadex.Mobile.Log.Exception(this, "Failed to pick photo using MediaPicker", ex);
			}
		}

		public void ActionAcquireVideo()
		{
			try
			{
				Device.AcquireVideo(View, (filePath, ownFile, error) =>
				{
					HandleAttachmentSelected(filePath, ownFile, ZenraRix.MediaFileTypes.Video, error);
				});
				RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
			}
			catch(Exception ex)
			{
				Peltadex.Mobile.Log.Exception(this, "Failed to pick video using MediaPicker", ex);
			}
		}

		public void ActionAcquireAudio()
		{
			try
			{
				Device.AcquireAudio(View, (filePath, ownFile, error) =>
				{
					HandleAttachmentSelected(filePath, ownFile, ZenraRix.MediaFileTypes.Audio, error);
				});
				RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
			}
			catch(Exception ex)
			{
				Peltadex.Mobile.Log.Exception(this, "Failed to pick audio using MediaPicker", ex);
			}
		}

		public void ActionDone()
		{
			NavBarModel.ActionBackButton();
		}

		void HandleMessageModelChanged(object sender, EventArgs e)
		{
			RaiseModelChangedEvent(EModelChangedEventSource.EditableMessage);
		}

		/// <summary>
		/// Runs in the device callback; everything that touches the message or raises the final
		/// events is posted to the main thread.
		/// </summary>
		void HandleAttachmentSelected(string filePath, bool ownFile, ZenraRix.MediaFileTypes mediaType, Exception error)
		{
			Peltadex.Mobile.Log.Debug(this, "Media picker handler returned {0} media file: {1}".Fmt(mediaType, filePath));

			// On error nothing is added; AcquiringMedia is raised again on the main thread, the
			// same source raised when acquisition began.
			if(error != null)
			{
				Peltadex.Mobile.Log.Exception(null, "Acquiring media type {0} completed with error".Fmt(mediaType), error);
				GlobalState.AppBase.BeginInvokeOnMainThread(() =>
				{
					RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
				});
				return;
			}

			// Only images are copied. The copy goes into the media store under a new random GUID
			// name with a .jpg extension and is resized to AppConstants.UploadImageMaxSize. If any
			// step fails, filePath keeps the picked file.
			if(mediaType == ZenraRix.MediaFileTypes.Image)
			{
				var originalPath = filePath;
				try
				{
					if(!System.IO.Directory.Exists(Device.MediaStoreFullPath))
						System.IO.Directory.CreateDirectory(Device.MediaStoreFullPath);

					var newPath = System.IO.Path.Combine(Device.MediaStoreFullPath, Guid.NewGuid() + ".jpg");
					Peltadex.Mobile.ImageTools.ResizeImageFile(originalPath, newPath, AppConstants.UploadImageMaxSize);
					filePath = newPath;
				}
				catch(Exception orientEx)
				{
					Peltadex.Mobile.Log.Exception(this, "Failed to normalise image, sending full sized image instead", orientEx);
				}

				try
				{
					// Orientation is applied to whatever filePath now names: the resized copy, or
					// the original when resizing failed. A failure here only logs a warning.
					Peltadex.Mobile.ImageTools.OrientateFromExif(filePath);
				}
				catch(Exception exifEx)
				{
					Peltadex.Mobile.Log.Warn(this, "Selected image not orientated from exif data. {0}".Fmt(exifEx.Message));
				}

				// The picked file is deleted only when the app owns it and a resized copy has
				// replaced it; if resizing failed, the original is the attachment and is kept.
				if(ownFile && originalPath != filePath)
					System.IO.File.Delete(originalPath);
			}

			var mimeType = Util.MediaFileTypeToMime(mediaType);
			// The thumbnail is 80 by 80 and is made before the existence check. That check throws
			// ArgumentException, which nothing in this method catches.
			var thumbnail = Peltadex.Mobile.ImageTools.GenerateThumbnail(filePath, mimeType, 80f, 80f);
			if(!System.IO.File.Exists(filePath))
				throw new ArgumentException("Attachment filepath doesn't exist", "filePath");

			// Updated carries PendingAttachment as the changed type.
			GlobalState.AppBase.BeginInvokeOnMainThread(() =>
			{
				m_Message.AddNewAttachment(filePath, mediaType, thumbnail, ownFile);
				RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated, new[] { typeof(PendingAttachment) });
			});
		}

		public void RemoveAttachment(IMobileAttachmentRow row)
		{
			// Works because CacheRows builds rows in NewAttachments order. A row not in Rows gives
			// -1 and is ignored, as is an index beyond NewAttachments.
			var index = Rows.IndexOf(row);
			if(index >= 0 && index < m_Message.NewAttachments.Count)
			{
				// The entry is removed from the list directly, and this model then raises its own
				// data-updated event.
				m_Message.NewAttachments.RemoveAt(index);
				RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated, new[] { typeof(PendingAttachment) });
			}
		}

		public override int RowTypeCount { get { return 1; } }

		/// <summary>
		/// Rows are rebuilt from the message on each call, one MobileAttachmentRow per new
		/// attachment, in list order.
		/// </summary>
		protected override List<IRowBase> CacheRows()
		{
			var rows = new List<IRowBase>();
			rows.AddRange(m_Message.NewAttachments.Select(x => (IRowBase)new MobileAttachmentRow(x, this)));
			return rows;
		}

		/// <summary>
		/// Reports no type as of interest. Updates reach this screen only through the message's
		/// change event and the events this model raises itself.
		/// </summary>
		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}

	}
}
