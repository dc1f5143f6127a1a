using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Shown while the board is downloaded. It starts the download itself, as the heartbeat
	/// updates only a board that is already loaded, and leaves when the board state changes.
	/// </summary>
	public sealed class BoardLoadingViewModel : ModelBase
	{
		public BoardLoadingViewModel(IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.BoardLoadingView, Localized.LoadingBoardTitle, true);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardNotLoaded; } }

		/// <summary>
		/// Needs no loaded data, so it can always be shown.
		/// </summary>
		protected override bool CheckPrerequisites()
		{
			return true;
		}

		/// <summary>
		/// Without the server's version numbers the board state cannot move on, so they are asked
		/// for first when unknown.
		/// </summary>
		public override void BeginUpdate()
		{
			if(GlobalState.DOS.MobileAppRequiredVersion == 0)
				GlobalState.DOS.UpdateMobileAppVersionNumbers();
			GlobalState.DOS.UpdateEverything();
		}

		public string MainText { get { return Localized.LoadingBoard; } }
		public string SubText { get { return Localized.LoadingBoardPleaseWait; } }

		/// <summary>
		/// The board, its participant and the version numbers decide the board state, which is
		/// checked again whenever one of them changes.
		/// </summary>
		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileBoard)
				|| type == typeof(MobileBoardParticipant)
				|| type == typeof(MobileProject)
				|| type == typeof(InterfaceVersion);
		}
	}
}
