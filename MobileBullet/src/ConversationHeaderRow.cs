/*
 * Supplies the row that ConversationViewModel puts first in its list: the other participant's
 * name, picture and profile link, built with MobileMessageRow's shared helpers so they match the
 * post rows.
 */
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// The other participant above a conversation; it links to their profile.
	/// </summary>
	public class ConversationHeaderRow : IConversationHeaderRow, IRowBase
	{
		readonly ConversationViewModel m_Model;
		readonly MobileParticipant m_Other;

		public ConversationHeaderRow(ConversationViewModel model, MobileParticipant other)
		{
			m_Model = model;
			m_Other = other;
		}

		public string AuthorDisplayName { get { return m_Other.DisplayName(GlobalState.DOS.CurrentBoard); } }
		public string ProfilePicHtmlImgSrc { get { return MobileMessageRow.ProfilePicHtmlImgSrcFor(m_Other.Id); } }
		public string DefaultActionLink { get { return MobileMessageRow.ViewProfileLinkFor(m_Other.Id); } }

		public void DefaultAction()
		{
			// Going through the model's FireAction logs a failed navigation and reports it as a
			// FireActionFailed model change rather than throwing.
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToViewProfileSummary(m_Model.View, m_Other.Id);
				});
		}
	}
}
