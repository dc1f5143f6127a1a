using System;
using System.Collections.Generic;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// The board's visible questions under their section headings, each with its answered mark
	/// and count of new posts.
	/// </summary>
	public sealed class BoardNavViewModel : ListModelBase
	{
		public BoardNavViewModel(IView ownerView)
			: base(ownerView)
		{
			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.BoardNavView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part, Localized.MenuNavigation, false);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		/// <summary>
		/// Covers the list while it is empty and the board is still being fetched.
		/// </summary>
		public bool DisplayLoadingSpinner
		{
			get { return Count == 0 && GlobalState.DOS.UpdateInProgress(); }
		}

		public override int RowTypeCount { get { return 2; } }

		/// <summary>
		/// The questions come ordered by section and position, so a heading starts each run of
		/// questions from one section.
		/// </summary>
		protected override List<IRowBase> CacheRows()
		{
			var rows = new List<IRowBase>();
			int? sectionId = null;
			foreach(var question in GlobalState.DOS.GetVisibleQuestions())
			{
				if(question.SectionId != sectionId)
				{
					sectionId = question.SectionId;
					rows.Add(new MobileSectionRow(question.Section));
				}
				rows.Add(new MobileQuestionRow(this, question));
			}
			return rows;
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileSection)
				|| type == typeof(MobileQuestion)
				|| type == typeof(QuestionVisibility)
				|| type == typeof(MobileMessage)
				|| type == typeof(PendingMessage)
				|| type == typeof(MobileQuestionViewed)
				|| type == typeof(PendingQuestionViewed);
		}
	}
}
