/*
 * Chooses how an attachment from the navigation target is shown, and which URL to load. Images and
 * documents go to a web view, audio to an audio control, and everything else to a video control.
 * For the web view, document and archive extensions are rerouted through an embedded online
 * viewer, while other files such as images keep their own URL.
 */
using System;
using Peltadex.Mobile;
using ZenraRix;
using System.IO;

namespace MobileBullet
{
	public sealed class ViewAttachmentViewModel : ModelBase
	{
		public enum DisplayMethod
		{
			VideoControl,
			AudioControl,
			WebViewControl,
		}


		public ViewAttachmentViewModel(IView ownerView)
			: base(ownerView)
		{
			// These parts give only the back and menu buttons, with no title or status bar.
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.ProfileSummaryView);
			AttachmentUrl = NavTarget.AttachmentUrl;
			if (MediaDisplayMethod == DisplayMethod.WebViewControl)
			{
				// GetExtension includes the dot and returns an empty string for a name without
				// one; the ?? covers a null URL. Matching ignores case, so "Report.PDF" yields
				// ".pdf".
				var extension = Path.GetExtension( AttachmentUrl ) ?? string.Empty;
				switch (extension.ToLowerInvariant())
				{
					case ".doc":
					case ".docx":
					case ".xls":
					case ".xlsx":
					case ".ppt":
					case ".pptx":
					case ".pdf":
					case ".tiff":
					case ".pages":
					case ".ai":
					case ".psd":
					case ".dxf":
					case ".svg":
					case ".eps":
					case ".ps":
					case ".xps":
					case ".zip":
					case ".rar":
						// The original URL is appended unchanged as the viewer's url parameter.
						AttachmentUrl = @"http://docs.google.com/gview?embedded=true&url=" + AttachmentUrl;
						break;
				}
			}
		}


		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.BoardIsVisible; }
		}

		public string Title
		{
			get { return Localized.ViewAttachmentsTitle; }
		}


		public string AttachmentUrl { get; private set; }


		/// <summary>
		/// Computed on each read from NavTarget. Any unlisted type falls through to the video
		/// control.
		/// </summary>
		public DisplayMethod MediaDisplayMethod
		{
			get
			{
				switch (NavTarget.AttachmentType)
				{
					case MediaFileTypes.Image:
					case MediaFileTypes.Document:
						return DisplayMethod.WebViewControl;
					case MediaFileTypes.Audio:
						return DisplayMethod.AudioControl;
					case MediaFileTypes.Video:
					default:
						return DisplayMethod.VideoControl;
				}
			}
		}


		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	} // class ViewAttachmentViewModel
} // MobileBullet namespace
