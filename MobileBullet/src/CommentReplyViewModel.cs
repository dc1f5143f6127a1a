using System;
using System.Collections.Generic;
using System.Text;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// One post on its own page, with its attachments and poll answers. The bottom bar replies to
	/// another's post or edits your own; the page links to the author's profile and reports the
	/// post as offensive.
	/// </summary>
	public sealed class CommentReplyViewModel : ModelBaseWithWebView
	{
		readonly MobileMessage m_Message;
		readonly EditableMessage m_EditableMessage;

		public CommentReplyViewModel(IViewWithWebView ownerView)
			: base(ownerView)
		{
			m_Message = NavTarget.MessageIsPending
				? GlobalState.DOS.Find<PendingMessage>(NavTarget.MessageId)
				: GlobalState.DOS.Find<MobileMessage>(NavTarget.MessageId);

			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.CommentReplyView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part);

			// A post that is gone leaves the page without a draft; CheckPrerequisites then leaves it.
			if(m_Message == null)
				return;

			// The draft is kept on the nav target, so coming back from the attachments screen
			// finds it again. It edits the post when it is yours and replies to it otherwise.
			m_EditableMessage = NavTarget.HasParm<EditableMessage>(x => x.EditableMessage)
				? NavTarget.EditableMessage
				: new EditableMessage(m_Message.Question, m_Message);
			NavTarget.EditableMessage = m_EditableMessage;
			BottomBarModel = new CommentReplyBottomBarSubModel(this, m_Message, m_EditableMessage);

			// Only the model on screen listens, as a kept draft outlives the models that show it.
			ModelActivationChanged += (s, a) =>
			{
				if(a.Activated)
					m_EditableMessage.OnPost += HandleEditableMessagePosted;
				else
					m_EditableMessage.OnPost -= HandleEditableMessagePosted;
			};

			this.ModelChanged += (s, a) => { HtmlUtil.ProfilePicCache.Reset(); };
			AddLinkHandler(HtmlLinkHandlers.HandleAttachmentLink);
			AddLinkHandler(HtmlLinkHandlers.HandleReportOffensiveLink);
			AddLinkHandler(HtmlLinkHandlers.HandleViewProfileSummary);
		}

		public override string ViewDescription
		{
			get { return "CommentReplyView: mid={0}".Fmt(NavTarget.MessageId); }
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		protected override bool CheckPrerequisites()
		{
			return base.CheckPrerequisites()
				&& m_Message != null
				&& m_EditableMessage.CheckPrerequisites();
		}

		public BottomBarSubModel BottomBarModel { get; private set; }

		/// <summary>
		/// Once sent, the reply or edit shows in the question's thread, so the page goes back there.
		/// </summary>
		void HandleEditableMessagePosted(bool posted)
		{
			if(posted)
				Nav.NavBack(View);
		}

		protected override void RenderHtml(StringBuilder html, Vector2 scrollPosition)
		{
			HtmlUtil.RenderCommentReply(html, (ICommentReply)Rows[0], scrollPosition);
		}

		public override int RowTypeCount { get { return 1; } }

		protected override List<IRowBase> CacheRows()
		{
			return new List<IRowBase> { new MobileMessageRow(this, m_Message, false, false) };
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileMessage)
				|| type == typeof(PendingMessage)
				|| type == typeof(MobileAttachment)
				|| type == typeof(PendingAttachment)
				|| type == typeof(MobilePollOptionResponse);
		}
	}
}
