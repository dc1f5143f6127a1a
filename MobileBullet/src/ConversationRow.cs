/*
 * Exposes one private message to the conversation page's renderer, reading each value from the
 * stored message on every access.
 */
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One private message of a conversation.
	/// </summary>
	public class ConversationRow : IConversationRow, IRowBase
	{
		readonly MobilePrivateMessage m_Message;

		public ConversationRow(MobilePrivateMessage message)
		{
			m_Message = message;
		}

		public int Id { get { return m_Message.Id; } }
		public string AuthorDisplayName { get { return m_Message.Author.DisplayName(GlobalState.DOS.CurrentBoard); } }
		public int AuthorId { get { return m_Message.AuthorId; } }
		public string DateString { get { return m_Message.CreatedOn.ToTimeRelativeString(true); } }
		public string Body { get { return m_Message.Body; } }
		/// <summary>
		/// The picture source comes from HtmlUtil.ProfilePicCache, which ConversationViewModel
		/// resets on each model change.
		/// </summary>
		public string ProfilePicHtmlImgSrc { get { return MobileMessageRow.ProfilePicHtmlImgSrcFor(m_Message.AuthorId); } }
	}
}
