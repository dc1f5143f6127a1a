using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One conversation in the private message list, shown by its newest message; choosing it
	/// opens the conversation.
	/// </summary>
	public class PrivateMessagesRow : IPrivateMessagesRow, IRowBase
	{
		/// <summary>
		/// How many characters of the newest message the row shows.
		/// </summary>
		const int BodySummaryLength = 100;

		readonly PrivateMessagesViewModel m_Model;
		readonly MobileParticipant m_Other;
		readonly MobilePrivateMessage m_Newest;

		public PrivateMessagesRow(PrivateMessagesViewModel model, int otherParticipantId, MobilePrivateMessage newest, bool containsUnreadMessage)
		{
			m_Model = model;
			m_Other = GlobalState.DOS.Get<MobileParticipant>(otherParticipantId);
			m_Newest = newest;
			ContainsUnreadMessage = containsUnreadMessage;
		}

		public string OtherParticipantName { get { return m_Other.DisplayName(GlobalState.DOS.CurrentBoard); } }
		public int OtherParticipantId { get { return m_Other.Id; } }
		public string OtherParticipantPhotoUrl { get { return m_Other.ProfilePicUrl; } }
		public byte[] OtherParticipantPhotoData { get { return m_Other.ProfilePic ?? new byte[0]; } }
		public string DateString { get { return m_Newest.CreatedOn.ToTimeRelativeString(true); } }
		public string BodySummary { get { return HtmlUtil.SimpleHtmlToPlainText(m_Newest.Body).Summary(BodySummaryLength); } }
		public bool ContainsUnreadMessage { get; private set; }

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToConversation(m_Model.View, m_Other.Id);
				});
		}
	}
}
