using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Lists the answerable questions, plus one profile-completeness row when the profile is
	/// editable and incomplete.
	/// </summary>
	public sealed class ToDoViewModel : ListModelBase
	{
		public ToDoViewModel(IView ownerView)
			: base(ownerView)
		{
		}

		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.BoardIsVisible; }
		}


		#region ToDoViewModel Event Handling
		public void ActionClose()
		{
			Nav.ClosePopUp(View);
		}
		#endregion ToDoViewModel Event Handling


		#region ToDoViewModel Data Retrieval
		// These must all have the exact name as ListView templates expect
		// as they are used instead of a RowViewModel
		public string Title
		{
			get { return Localized.ToDo; }
		}


		public string NoToDosText
		{
			get { return Localized.NoToDosText; }
		}


		public override int RowTypeCount
		{
			get { return 1; }
		}


		protected override List<IRowBase> CacheRows()
		{
			var rows = new List<IRowBase>();
			// Question rows come first; the profile row, when present, is always last.
			rows.AddRange(GlobalState.DOS.GetAnswerableVisibleQuestions().Select(q => new MobileQuestionRow(this, q)));
			// A profile at 100 percent or more adds no row.
			if (GlobalState.DOS.HasEditableProfileData && GlobalState.DOS.GetProfileCompletenessPC() < 100)
				rows.Add(new TodoProfileCompletenessRow(this));
			return rows;
		}
		#endregion ToDoViewModel Data Retrieval


		#region ToDoViewModel Data Handling
		// Called on the main thread whenever the model was changed, so the model can decide if it needs
		// to pull in new data.
		public override bool IsTypeOfInterest(Type type)
		{
			// QuestionVisibility and MobileSection changes can alter which questions are
			// answerable, so they also trigger a refresh.
			return type == typeof( MobileSection )
				|| type == typeof( MobileQuestion )
				|| type == typeof( MobileMessage ) || type == typeof( PendingMessage ) || type == typeof( QuestionVisibility )
				;
		}
		#endregion ToDoViewModel Data Handling
	} // class ToDoViewModel
} // MobileBullet namespace
