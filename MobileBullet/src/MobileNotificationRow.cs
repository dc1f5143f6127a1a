using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One reply notice, shown with the photo of whoever replied; choosing it marks it read and
	/// opens the question at the reply.
	/// </summary>
	public class MobileNotificationRow : IMobileNotificationRow, IRowBase
	{
		readonly NotificationsViewModel m_Model;
		readonly MobileNotification m_Notification;
		readonly MobileParticipant m_Replier;

		public MobileNotificationRow(NotificationsViewModel model, MobileNotification notification)
		{
			m_Model = model;
			m_Notification = notification;
			// The notification exists only while its reply does (MobileNotification's constructor).
			m_Replier = GlobalState.DOS.Get<MobileMessage>(notification.MessageId).Author;
		}

		public string DateString { get { return m_Notification.CreatedOn.ToTimeRelativeString(true); } }
		public int AuthorId { get { return m_Replier.Id; } }
		public byte[] ProfilePhotoData { get { return m_Replier.ProfilePic ?? new byte[0]; } }
		public bool IsRead { get { return m_Notification.HasRead(GlobalState.DOS.CurrentParticipant); } }
		public string Body { get { return m_Notification.Body; } }

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					GlobalState.DOS.SetPrivateMessageAsRead(m_Notification);
					m_Model.Nav.GoToQuestion(m_Model.View, m_Notification.QuestionId, m_Notification.MessageId);
				});
		}
	}
}
