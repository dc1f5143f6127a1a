using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Shown once the board's end date has passed: its banner, when it closed and a thank-you.
	/// </summary>
	public sealed class BoardClosedViewModel : ModelBase
	{
		public BoardClosedViewModel(IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.BoardClosedView, Localized.BoardClosedTitle, true);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardHasEnded; } }

		public byte[] BannerImageData { get { return GlobalState.DOS.CurrentBoard.BannerImageData; } }

		public string MainText
		{
			get
			{
				var board = GlobalState.DOS.CurrentBoard;
				return Localized.BoardClosedFormat.Fmt(board.PublicName, board.EndDate.LocalDateTime);
			}
		}

		public string SubText { get { return Localized.BoardClosedThanks; } }

		/// <summary>
		/// A new end date moves the board back to another state.
		/// </summary>
		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileBoard)
				|| type == typeof(MobileProject);
		}
	}
}
