using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// The private messages between the participant and one other participant, oldest first,
	/// with a bottom bar to send another.
	/// </summary>
	public sealed class ConversationViewModel : ModelBaseWithWebView
	{
		readonly int m_OtherParticipantId;
		readonly EditablePrivateMessage m_EditableMessage;

		public ConversationViewModel(IView ownerView)
			: base(ownerView)
		{
			m_OtherParticipantId = NavTarget.OtherParticipantId;
			m_EditableMessage = new EditablePrivateMessage(new[] { m_OtherParticipantId });

			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.ConversationView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part);
			BottomBarModel = new ConversationBottomBarSubModel(this, m_EditableMessage);

			this.ModelChanged += (s, a) => { HtmlUtil.ProfilePicCache.Reset(); };
			AddLinkHandler(HtmlLinkHandlers.HandleViewProfileSummary);
		}

		public override string ViewDescription
		{
			get { return "ConversationView: pid={0}".Fmt(m_OtherParticipantId); }
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		protected override bool CheckPrerequisites()
		{
			return base.CheckPrerequisites()
				&& GlobalState.DOS.Find<MobileParticipant>(m_OtherParticipantId) != null;
		}

		public BottomBarSubModel BottomBarModel { get; private set; }

		/// <summary>
		/// The messages the other participant sent to the participant, and those the participant
		/// sent to them, oldest first.
		/// </summary>
		IEnumerable<MobilePrivateMessage> Messages
		{
			get
			{
				var me = GlobalState.DOS.CurrentParticipant.Id;
				return GlobalState.DOS.GetPrivateMessages()
					.Where(pm => pm.AuthoredByUser
						? pm.RecipientIds.Contains(m_OtherParticipantId)
						: pm.AuthorId == m_OtherParticipantId && pm.RecipientIds.Contains(me))
					.OrderBy(pm => pm.CreatedOn);
			}
		}

		/// <summary>
		/// Queues a read status for each message from the other participant not yet read.
		/// </summary>
		public void MarkConversationAsRead()
		{
			FireAction(() =>
			{
				foreach(var pm in Messages.Where(pm => !pm.AuthoredByUser).ToList())
					GlobalState.DOS.SetPrivateMessageAsRead(pm);
			});
		}

		protected override void RenderHtml(StringBuilder html, Vector2 scrollPosition)
		{
			// Rows[0] is the header and every later row a message, as CacheRows builds them.
			HtmlUtil.RenderConversation(html, (IConversationHeaderRow)Rows[0], Rows.Skip(1).Cast<IConversationRow>(), scrollPosition);
		}

		public override int RowTypeCount { get { return 2; } }

		protected override List<IRowBase> CacheRows()
		{
			var rows = new List<IRowBase>();
			rows.Add(new ConversationHeaderRow(this, GlobalState.DOS.Get<MobileParticipant>(m_OtherParticipantId)));
			rows.AddRange(Messages.Select(pm => new ConversationRow(pm)));
			return rows;
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobilePrivateMessage)
				|| type == typeof(PendingPrivateMessage)
				|| type == typeof(MobileCommunicationRecipient)
				|| type == typeof(PendingReadStatusUpdate)
				|| type == typeof(MobileParticipant);
		}
	}
}
