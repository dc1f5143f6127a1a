using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// Lists the participant's conversations, one per other participant, newest first.
	/// </summary>
	public sealed class PrivateMessagesViewModel : ListModelBase
	{
		public PrivateMessagesViewModel(IView ownerView)
			: base(ownerView)
		{
		}

		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.BoardIsVisible; }
		}

		public void ActionClose()
		{
			Nav.ClosePopUp(View);
		}

		public string Title
		{
			get { return Localized.Conversations; }
		}

		public string NoConversationsText
		{
			get { return Localized.NoConversationsText; }
		}

		public override int RowTypeCount
		{
			get { return 1; }
		}

		/// <summary>
		/// A message belongs to the conversation with its author, or, when the participant wrote
		/// it, with each of its recipients. The messages come newest first, so each conversation's
		/// first message is its newest; it is unread while a message from the other side is.
		/// </summary>
		protected override List<IRowBase> CacheRows()
		{
			var me = GlobalState.DOS.CurrentParticipant;
			return GlobalState.DOS.GetPrivateMessages()
				.SelectMany(pm => (pm.AuthoredByUser ? pm.RecipientIds.Where(id => id != me.Id) : new[] { pm.AuthorId })
					.Select(otherId => new { OtherId = otherId, Message = pm }))
				.GroupBy(x => x.OtherId, x => x.Message)
				.Select(conversation => (IRowBase)new PrivateMessagesRow(this, conversation.Key, conversation.First(),
					conversation.Any(pm => !pm.AuthoredByUser && !pm.HasRead(me))))
				.ToList();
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
