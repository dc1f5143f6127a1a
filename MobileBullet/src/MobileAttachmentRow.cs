/*
 * One row in the attachment editor. It wraps a single attachment and passes labels, layout
 * direction, viewing and removal through to the owning EditAttachmentsViewModel.
 */
namespace MobileBullet
{
	public class MobileAttachmentRow : IMobileAttachmentRow, IRowBase
	{
		readonly MobileAttachment m_Attachment;
		readonly EditAttachmentsViewModel m_Model;

		public MobileAttachmentRow(MobileAttachment att, EditAttachmentsViewModel model)
		{
			m_Attachment = att;
			m_Model = model;
		}

		public string LabelRemove { get { return m_Model.LabelRemove; } }
		public string FileUrl { get { return m_Attachment.FileUrl; } }
		public byte[] ThumbnailData { get { return m_Attachment.ThumbnailOrDefault; } }

		public bool RTL { get { return m_Model.RTL; } }

		public void ActionView()
		{
			// Opens the attachment viewer with the file URL and media type, wrapped in the owner's
			// FireAction.
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToViewAttachment(m_Model.View, m_Attachment.FileUrl, m_Attachment.MediaType);
				});
		}

		public void ActionRemove()
		{
			// The owner finds this row by its position in Rows, so the row must still be in the
			// list it was built in.
			m_Model.RemoveAttachment(this);
		}
	}
}
