/*
 * Builds the notifications pop-up list. CacheRows wraps each notification from the data store in
 * one row, keeping the store's order, and RowTypeCount declares that single row type.
 * IsTypeOfInterest lists the stored types this list responds to; every other type gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// Lists the board's notices that someone replied to the participant's posts, newest first.
	/// </summary>
	public sealed class NotificationsViewModel : ListModelBase
	{
		public NotificationsViewModel(IView ownerView)
			: base(ownerView)
		{
		}

		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.BoardIsVisible; }
		}

		/// <summary>
		/// Closes through the pop-up route, so the list is expected to be open as a pop-up.
		/// </summary>
		public void ActionClose()
		{
			Nav.ClosePopUp(View);
		}

		public string Title
		{
			get { return Localized.Notifications; }
		}

		public string NoNotificationsText
		{
			get { return Localized.NoNotificationsText; }
		}

		public override int RowTypeCount
		{
			get { return 1; }
		}

		protected override List<IRowBase> CacheRows()
		{
			return GlobalState.DOS.GetNotifications().Select(n => (IRowBase)new MobileNotificationRow(this, n)).ToList();
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobilePrivateMessage)
				|| type == typeof(MobileCommunicationRecipient)
				|| type == typeof(PendingReadStatusUpdate)
				|| type == typeof(MobileMessage)
				|| type == typeof(MobileQuestion);
		}
	}
}
