using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One post, as a reply row of the question page and as the comment page itself; the row's
	/// link opens the comment page.
	/// </summary>
	public class MobileMessageRow : ICommentReplyRow, ICommentReply, IRowBase
	{
		readonly MobileMessage m_Message;
		readonly ListModelBase m_Model;
		List<MobileAttachment> m_Attachments;

		public MobileMessageRow(ListModelBase model, MobileMessage message, bool highlighted, bool newSinceLastViewed)
		{
			m_Model = model;
			m_Message = message;
			Highlighted = highlighted;
			NewSinceLastViewed = newSinceLastViewed;
		}

		public int Id { get { return m_Message.Id; } }
		public string AuthorDisplayName { get { return m_Message.Author.DisplayName(GlobalState.DOS.CurrentBoard); } }
		public string Body { get { return m_Message.Body; } }
		public string LastEditedOnDateString { get { return m_Message.LastEditedOn.ToTimeRelativeString(true); } }

		/// <summary>
		/// Read once per row; a pending post's attachments are the pending ones.
		/// </summary>
		public IEnumerable<MobileAttachment> Attachments
		{
			get { return m_Attachments ?? (m_Attachments = m_Message.Attachments.ToList()); }
		}

		public int AttachmentCount { get { return Attachments.Count(); } }

		public string FirstAttachmentFileUrl
		{
			get
			{
				var first = Attachments.FirstOrDefault();
				return first != null ? first.FileUrl : string.Empty;
			}
		}

		public bool IsReply { get { return m_Message.IsReplyToMessage(); } }
		public bool Highlighted { get; private set; }
		public bool NewSinceLastViewed { get; private set; }

		/// <summary>
		/// Posts by anyone but a respondent are marked as official.
		/// </summary>
		public bool NonRespondentPost { get { return m_Message.Author.ProjectRoleId != RoleTypes.Respondent; } }

		public string ProfilePicHtmlImgSrc { get { return ProfilePicHtmlImgSrcFor(m_Message.AuthorId); } }

		/// <summary>
		/// What the comment page offers for this post: editing your own, or replying to another's.
		/// </summary>
		public string DefaultActionLabel
		{
			get
			{
				if(m_Message.IsEditable)
					return Localized.EditActionLabel;
				return m_Message.IsReplyable ? Localized.ReplyActionLabel : string.Empty;
			}
		}

		public string DefaultActionLink
		{
			get
			{
				return "http://{0}/{1}?{2}={3}&{4}={5}".Fmt(AppConstants.CommandHost, HttpPathSegments.CommentReply,
					HttpQueryString.MessageId, Id.ToString(CultureInfo.InvariantCulture), HttpQueryString.MessageIsPending, m_Message.IsPending);
			}
		}

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToCommentReply(m_Model.View, Id, m_Message.IsPending);
				});
		}

		/// <summary>
		/// Your own posts, which include every pending one, offer no report link.
		/// </summary>
		public string ReportOffensiveLabel { get { return m_Message.AuthoredByUser ? string.Empty : Localized.ReportActionLabel; } }

		public string ReportOffensiveLink
		{
			get { return "http://{0}/{1}?{2}={3}".Fmt(AppConstants.CommandHost, HttpPathSegments.ReportOffensive, HttpQueryString.MessageId, Id.ToString(CultureInfo.InvariantCulture)); }
		}

		public string ViewProfileLink { get { return ViewProfileLinkFor(m_Message.AuthorId); } }

		/// <summary>
		/// The img src of a participant's picture: the picture itself when the device holds it,
		/// else its address on the board host. Kept in HtmlUtil.ProfilePicCache until a model
		/// change resets it.
		/// </summary>
		internal static string ProfilePicHtmlImgSrcFor(int participantId)
		{
			return HtmlUtil.ProfilePicCache.Get(participantId, id =>
				{
					var participant = GlobalState.DOS.Find<MobileParticipant>(id);
					if(participant == null)
						return string.Empty;
					if(!participant.ProfilePic.IsNullOrEmpty())
						return "data:image/jpg;base64," + Convert.ToBase64String(participant.ProfilePic);
					return participant.ProfilePicUrl ?? string.Empty;
				});
		}

		/// <summary>
		/// The in-app link that opens a participant's profile (HtmlLinkHandlers.HandleViewProfileSummary).
		/// </summary>
		internal static string ViewProfileLinkFor(int participantId)
		{
			return "http://{0}/{1}?{2}={3}".Fmt(AppConstants.CommandHost, HttpPathSegments.ViewProfile, HttpQueryString.ParticipantId, participantId.ToString(CultureInfo.InvariantCulture));
		}
	}
}
