/*
 * Steps a user through a sequence of tutorial pages, each naming a control to highlight and the
 * text to show. The constructor builds the full list, then removes pages that do not apply to the
 * current participant's role or profile; after that, the list is not changed. A page index, moved
 * by the next and back actions, selects the current Target and Text. Each action raises a
 * model-changed event so the view redraws.
 */
using System;
using System.Collections.Generic;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	public sealed class TutorialViewModel : ModelBase
	{
		public TutorialViewModel(IView ownerView)
			: base(ownerView)
		{
			m_TutorialItems = new List<TutorialItem>
			{
				new TutorialItem(TargetControl.Welcome, Localized.TutorialWelcome),
				new TutorialItem(TargetControl.ToDo, Localized.TutorialToDoControl),
				new TutorialItem(TargetControl.Activity, "#L This is the activity view, where you can view which questions have new posts since last viewed."),
				new TutorialItem(TargetControl.Conversations, Localized.TutorialConversationsControl),
				new TutorialItem(TargetControl.Notifications, Localized.TutorialNotificationsControl),
				new TutorialItem(TargetControl.Profile, Localized.TutorialProfileControl),
				new TutorialItem(TargetControl.BoardNav, Localized.TutorialBoardNavControl),
				new TutorialItem(TargetControl.Tutorial, Localized.TutorialTutorialControl)
			};

			// Hide certain tutorial items based on the role attribute
			m_TutorialPageIndex = 0;
			// Moderators and observers lose the to-do page and respondents lose the activity page,
			// the same split as NavBarSubModel.AdjustPartsForRole. Any other role throws, so the
			// model cannot be built for it.
			switch (GlobalState.DOS.CurrentParticipant.ProjectRoleId)
			{
				case RoleTypes.Moderator:
				case RoleTypes.Observer:
					m_TutorialItems.RemoveAll(t => t.m_target == TargetControl.ToDo);
					break;
				case RoleTypes.Respondent:
					m_TutorialItems.RemoveAll(t => t.m_target == TargetControl.Activity);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			// For example, a respondent without editable profile data keeps 6 of the 8 pages,
			// indices 0 to 5, and page 5 is the last.
			if (!GlobalState.DOS.HasEditableProfileData)
				m_TutorialItems.RemoveAll(t => t.m_target == TargetControl.Profile);
		}


		protected override MBBoardState ImplicitBoardState
		{
			get { return MBBoardState.BoardIsVisible; }
		}


		public enum TargetControl
		{
			/// <summary>
			/// Numbering starts at 1, so the default value 0 matches no member.
			/// </summary>
			Welcome = 1,
			ToDo,
			Activity,
			Conversations,
			Notifications,
			Profile,
			BoardNav,
			Tutorial,
		}


		#region TutorialViewModel Next/Back buttons
		public TargetControl Target
		{
			get { return m_TutorialItems[m_TutorialPageIndex].m_target; }
		}

		public string Text
		{
			get
			{
				return m_TutorialItems[m_TutorialPageIndex].m_text;
			}
		}


		public string LabelNextButton
		{
			get { return Localized.Next; }
		}


		public string LabelBackButton
		{
			get { return Localized.Back; }
		}


		public string LabelFinishButton
		{
			get { return Localized.GetStartedBang; }
		}


		public bool NextButtonVisible
		{
			get { return !LastPage; }
		}


		public bool BackButtonVisible
		{
			get { return m_TutorialPageIndex > 0; }
		}


		public bool FinishButtonVisible
		{
			get { return LastPage; }
		}


		public void ActionNext()
		{
			// The visibility checks keep the index between 0 and Count - 1. The event is raised
			// even when the index did not move.
			if (NextButtonVisible)
				m_TutorialPageIndex++;
			RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
		}


		public void ActionBack()
		{
			if (BackButtonVisible)
				m_TutorialPageIndex--;
			RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
		}


		public void ActionFinish()
		{
			// Closes the tutorial by navigating back from its view with the popup-closing
			// animation.
			Nav.NavBack(View, AnimationStyle.ClosePopup);
			RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
		}
		#endregion TutorialViewModel Next/Back buttons


		/// <summary>
		/// Drives both buttons on the final page: Next is hidden and Finish is shown.
		/// </summary>
		private bool LastPage
		{
			get { return m_TutorialPageIndex == m_TutorialItems.Count - 1; }
		}


		#region TutorialViewModel Required Data Handling
		// In this case we don't need to refresh, so return false, no automatic refresh
		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
		#endregion TutorialViewModel Required Data Handling


		private class TutorialItem
		{
			public readonly TargetControl m_target;

			public readonly string m_text;

			public TutorialItem(TargetControl target, string text)
			{
				m_target = target;
				m_text = text;
			}
		}

		/// <summary>
		/// Fixed once the constructor's removals are done; m_TutorialPageIndex indexes into it.
		/// </summary>
		private readonly List<TutorialItem> m_TutorialItems;
		private int m_TutorialPageIndex;
	} // class TutorialViewModel
} // MobileBullet namespace
