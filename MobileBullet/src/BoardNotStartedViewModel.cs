using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Shown until the board's start date: its banner and when it opens.
	/// </summary>
	public sealed class BoardNotStartedViewModel : ModelBase
	{
		public BoardNotStartedViewModel(IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.BoardNotStartedView, Localized.BoardNotStartedTitle, true);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardNotStarted; } }

		public byte[] BannerImageData { get { return GlobalState.DOS.CurrentBoard.BannerImageData; } }

		public string MainText
		{
			get
			{
				var board = GlobalState.DOS.CurrentBoard;
				return Localized.BoardNotStartedFormat.Fmt(board.PublicName, board.StartDate.LocalDateTime);
			}
		}

		public string SubText { get { return Localized.BoardNotStartedComeBack; } }
		public string LabelActionButton { get { return Localized.RefreshButtonLabel; } }

		/// <summary>
		/// Fetches the board again; once the start date has passed it moves on at once.
		/// </summary>
		public void ActionHandler()
		{
			FireAction(() =>
			{
				GlobalState.DOS.UpdateEverything();
				if(GlobalState.DOS.BoardState != ImplicitBoardState)
					Nav.DoAutoNavigation(View);
			});
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileBoard)
				|| type == typeof(MobileProject);
		}
	}
}
