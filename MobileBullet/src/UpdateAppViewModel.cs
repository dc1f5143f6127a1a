/*
 * Backs the screen shown when the app version is too old. It supplies fixed texts and an update
 * button that passes the upgrade link from global state to the platform. Its nav bar shows only
 * the title text and icon, with the status bar hidden, and it ignores data changes.
 */
using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	public sealed class UpdateAppViewModel : ModelBase
	{
		public UpdateAppViewModel(IView ownerView)
			: base(ownerView)
		{
			// Passing true skips the status-bar event hooks, leaving only the title text and icon.
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.EulaView, Localized.PleaseUpdate, true);
		}

		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.AppVersionTooOld; }
		}


		protected override bool CheckPrerequisites()
		{
			// Overridden to make sure MBS is communicated with
			return true;
		}

		public string MainText
		{
			get { return Localized.ZENVOTROUpgradeRequired; }
		}

		public string SubText
		{
			get { return Localized.ZENVOTROUpgradeInstructions; }
		}

		public string LabelActionButton
		{
			get { return Localized.UpdateApplicationButtonLabel; }
		}

		public void ActionHandler()
		{
			GlobalState.AppBase.UpgradeApp(GlobalState.DOS.UpgradeAppLink);
		}


		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	} // class UpdateAppViewModel
} // MobileBullet namespace
