using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Lists the visible questions that have posts by others since the participant last viewed
	/// them.
	/// </summary>
	public sealed class ActivityViewModel : ListModelBase
	{
		public ActivityViewModel(IView ownerView)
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
			get { return Localized.Activity; }
		}

		public string NoActivityText
		{
			get { return Localized.NoActivityText; }
		}

		public override int RowTypeCount
		{
			get { return 1; }
		}

		protected override List<IRowBase> CacheRows()
		{
			// The same count as the nav bar's badge (DOS.TotalNewMessagesCount), per question.
			return GlobalState.DOS.GetVisibleQuestions()
				.Select(q => new MobileQuestionRow(this, q))
				.Where(row => row.NewMessagesCount > 0)
				.Cast<IRowBase>()
				.ToList();
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileQuestion)
				|| type == typeof(MobileMessage)
				|| type == typeof(PendingMessage)
				|| type == typeof(MobileQuestionViewed)
				|| type == typeof(PendingQuestionViewed)
				|| type == typeof(QuestionVisibility);
		}
	}
}
