/*
 * Home screen for a loaded board. It shows the board banner and profile completeness, and has
 * buttons that open the profile, board navigation and the tutorial. The constructor throws unless
 * the board state is BoardIsVisible, and the model reports interest in seven data types.
 */
using System;
using ZenraRix;

namespace MobileBullet
{
	public sealed class HomeViewModel : ModelBase
	{
		public HomeViewModel(Peltadex.Mobile.IView ownerView)
			: base(ownerView)
		{
			if(GlobalState.DOS.BoardState != MBBoardState.BoardIsVisible)
				throw new Exception("Shouldn't be in the HomeView when no board is loaded");

			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.HomeView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part, string.Empty, false);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		public byte[] BannerImageData { get { return GlobalState.DOS.CurrentBoard.BannerImageData; } }

		public bool EditProfileButtonVisible { get { return GlobalState.DOS.HasEditableProfileData; } }
		/// <summary>
		/// Hidden when there is no editable profile data or when completeness is exactly 100.
		/// </summary>
		public bool ProfileCompletenessVisible { get { return GlobalState.DOS.HasEditableProfileData && !(ProfileCompleteness == 100); } }

		public string ProfileCompletenessText { get { return string.Format(Localized.ProfileCompletenessFormat, ProfileCompleteness); } }
		/// <summary>
		/// Read fresh from global state on each access, so the visibility check and the text may
		/// each recompute it.
		/// </summary>
		public int ProfileCompleteness { get { return GlobalState.DOS.GetProfileCompletenessPC(); } }

		public string LabelProfile { get { return Localized.EditProfile; } }

		public string LabelBoardNav { get { return Localized.MenuNavigation; } }

		public string LabelTutorial { get { return Localized.MenuTutorial; } }

		public void ActionProfile()
		{
			FireAction(() =>
				{
					Nav.GoToProfile(View);
				});
		}

		public void ActionBoardNav()
		{
			FireAction(() =>
				{
					Nav.GoToBoardNav(View);
				});
		}

		public void ActionTutorial()
		{
			FireAction(() =>
			{
				Nav.GoToTutorial(View);
			});
		}

		public void ShowFirstTimeTutorial()
		{
			// The tutorial opens only once. The flag is set before navigating, so a second call
			// returns at once.
			if(GlobalState.DOS.FirstRunTutorialDone) return;
			GlobalState.DOS.FirstRunTutorialDone = true;
			Nav.GoToTutorial(View);
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return (type == typeof(MobileProject))
				|| (type == typeof(MobileBoard))
				|| (type == typeof(MobileProfileField))
				|| (type == typeof(MobileProfileFieldValue))
				|| (type == typeof(MobileParticipant))
				|| (type == typeof(MobileSection))
				|| (type == typeof(MobileQuestion));
		}
	}
}
