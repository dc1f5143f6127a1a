using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// The participant's own profile: a header with photo and completeness, then one row per
	/// profile field.
	/// </summary>
	public sealed class ProfileViewModel : ListModelBase
	{
		public ProfileViewModel(IView ownerView)
			: base(ownerView)
		{
			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.ProfileView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part, Localized.EditProfile, false);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		public string ProfileTitle { get { return GlobalState.DOS.CurrentParticipant.DisplayName(GlobalState.DOS.CurrentBoard); } }

		/// <summary>
		/// The photo can be changed only where the project shows profile pictures to everyone,
		/// the same rule by which the photo counts towards completeness.
		/// </summary>
		public bool EditPhotoButtonVisible
		{
			get { return GlobalState.DOS.CurrentProject.ProfileImagesVisibility == ProfileFieldVisibilitySettings.Everyone; }
		}

		/// <summary>
		/// Takes or picks a photo, shrinks it to the profile picture size and queues it as the
		/// participant's new picture.
		/// </summary>
		public void ActionAddPhoto()
		{
			try
			{
				// The callback may come on another thread; the picture is stored on the main thread.
				Device.AcquirePhoto(View, (filePath, ownFile, error) =>
				{
					HandlePhotoSelected(filePath, ownFile, error);
				});
				RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
			}
			catch(Exception ex)
			{
				Log.Exception(this, "Failed to pick profile photo using MediaPicker", ex);
			}
		}

		void HandlePhotoSelected(string filePath, bool ownFile, Exception error)
		{
			byte[] data = null;
			if(error != null)
				Log.Exception(this, "Acquiring the profile photo completed with error", error);
			else
			{
				try
				{
					data = ShrinkPhoto(filePath);
					if(ownFile)
						System.IO.File.Delete(filePath);
				}
				catch(Exception ex)
				{
					Log.Exception(this, "Failed to resize the profile photo", ex);
				}
			}

			GlobalState.AppBase.BeginInvokeOnMainThread(() =>
			{
				// Without a photo the view is still refreshed, so it leaves the acquiring state.
				if(data == null)
				{
					RaiseModelChangedEvent(EModelChangedEventSource.AcquiringMedia);
					return;
				}
				GlobalState.DOS.AddParticipantThumbnail(new PendingParticipantThumbnail(GlobalState.DOS.CurrentParticipant.Id, data));
				HtmlUtil.ProfilePicCache.Reset();
				RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated, new[] { typeof(MobileParticipant) });
			});
		}

		/// <summary>
		/// The photo's bytes at no more than the profile picture size, upright.
		/// </summary>
		static byte[] ShrinkPhoto(string filePath)
		{
			if(!System.IO.Directory.Exists(Device.MediaStoreFullPath))
				System.IO.Directory.CreateDirectory(Device.MediaStoreFullPath);
			// The resized copy is only needed for its bytes, so it goes once they are read.
			var resizedPath = System.IO.Path.Combine(Device.MediaStoreFullPath, Guid.NewGuid() + ".jpg");
			ImageTools.ResizeImageFile(filePath, resizedPath, AppConstants.ProfileImageMaxSize);
			try
			{
				ImageTools.OrientateFromExif(resizedPath);
			}
			catch(Exception exifEx)
			{
				Log.Warn(null, "Profile photo not orientated from exif data. {0}".Fmt(exifEx.Message));
			}
			var data = System.IO.File.ReadAllBytes(resizedPath);
			System.IO.File.Delete(resizedPath);
			return data;
		}

		public override int RowTypeCount { get { return 2; } }

		protected override List<IRowBase> CacheRows()
		{
			var rows = new List<IRowBase>();
			rows.Add(new ProfileHeaderRow(this));
			foreach(var field in GlobalState.DOS.GetProfileFields().OrderBy(x => x.DisplayOrder))
				rows.Add(new ProfileFieldRow(this, field, GlobalState.DOS.FindProfileFieldValue(field.Id)));
			return rows;
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileProject)
				|| type == typeof(MobileParticipant)
				|| type == typeof(PendingParticipantThumbnail)
				|| type == typeof(MobileProfileField)
				|| type == typeof(MobileProfileFieldValue)
				|| type == typeof(PendingProfileFieldValue);
		}
	}
}
