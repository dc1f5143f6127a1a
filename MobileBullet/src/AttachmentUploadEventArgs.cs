using System;

namespace MobileBullet
{
	/// <summary>
	/// State of the attachment upload under way; the data service keeps the latest as
	/// CurrentAttachmentUpload.
	/// </summary>
	public class AttachmentUploadEventArgs : EventArgs
	{
		public enum SendProgress
		{
			Invalid,
			Started,
			InProgress,
			Cancelling,
			Aborted,
			Finished,
		}

		public SendProgress State { get; private set; }
		public long Length { get; private set; }
		public long BytesSent { get; private set; }
		internal PendingAttachment Attachment { get; private set; }

		internal AttachmentUploadEventArgs(SendProgress state, long length, long bytesSent, PendingAttachment attachment)
		{
			State = state;
			Length = length;
			BytesSent = bytesSent;
			Attachment = attachment;
		}

		/// <summary>
		/// True when the size is not known, so no percentage can be given.
		/// </summary>
		public bool Indeterminate
		{
			get { return Length <= 0; }
		}

		/// <summary>
		/// Whole percent sent, 0 while the size is not known.
		/// </summary>
		public int Percentage
		{
			get { return Indeterminate ? 0 : (int)(BytesSent * 100 / Length); }
		}
	}
}
