/*
 * Placeholder screen shown while logging in, with fixed welcome and wait texts. It has no
 * prerequisites, no data interest and nothing to update.
 */
using System;

namespace MobileBullet
{
	public sealed class LoggingInViewModel : ModelBase
	{
		public LoggingInViewModel(Peltadex.Mobile.IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.LoggingInView, Localized.LoggingInTitle, true);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardNotChosen; } }

		protected override bool CheckPrerequisites()
		{
			return true;
		}

		/// <summary>
		/// Nothing to refresh, since both texts come straight from Localized.
		/// </summary>
		public override void BeginUpdate() { }

		public string MainText { get { return Localized.WelcomeToBrinoNex; } }
		public string SubText { get { return Localized.PleaseWaitLoggingIn; } }

		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	}
}
