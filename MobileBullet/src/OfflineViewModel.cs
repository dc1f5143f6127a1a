using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Shown when the board cannot be reached; the button tries again.
	/// </summary>
	public sealed class OfflineViewModel : ModelBase
	{
		public OfflineViewModel(IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.OfflineView, Localized.OfflineTitle, true);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.Offline; } }

		/// <summary>
		/// Needs no loaded data, so it can always be shown.
		/// </summary>
		protected override bool CheckPrerequisites()
		{
			return true;
		}

		public string MainText { get { return Localized.OfflineMessage; } }
		public string SubText { get { return Localized.OfflineInstructions; } }
		public string LabelActionButton { get { return Localized.TryAgainButtonLabel; } }

		/// <summary>
		/// Asks the server again, which clears the failed-call flag when it can be reached, and
		/// moves to the screen of the board state that follows.
		/// </summary>
		public void ActionHandler()
		{
			FireAction(() =>
			{
				GlobalState.DOS.UpdateMobileAppVersionNumbers();
				GlobalState.DOS.UpdateEverything();
				Nav.DoAutoNavigation(View);
			});
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(InterfaceVersion)
				|| type == typeof(MobileBoard);
		}
	}
}
