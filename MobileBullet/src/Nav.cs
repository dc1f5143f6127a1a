using System;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet {
/// <summary>
/// Class for navigating around the application that wraps the AppBase methods with game-speific logic
/// </summary>
class Nav {
	public static int StackDepth { get { return GlobalState.AppBase.NavStack.Count; } }

	/// <summary>
	/// Set by the guarded navigation methods and never cleared in this class, so one instance
	/// performs at most one guarded navigation until reset from outside.
	/// </summary>
	public bool HasNavigated { get; set; }

	#region AutoNavigation

	/// <summary>
	/// Picks the root screen from the current board state; every branch clears the history.
	/// </summary>
	public void DoAutoNavigation( IView fromView ) {
		if ( HasNavigated == true )
			return;
		HasNavigated = true;

		var boardState = GlobalState.DOS.BoardState;
		Log.Info( this, "Auto navigating for Board State : {0}".Fmt( boardState ) );

		switch ( boardState ) {
			case MBBoardState.BoardIsVisible:
				// normal behaviour
				GoToHome( fromView );
				break;
			case MBBoardState.EulaNotAccepted:
				GoToEula( fromView );
				break;
			case MBBoardState.Offline:
				GoToOffline( fromView );
				break;
			case MBBoardState.AppVersionTooOld:
				GoToUpdateApp( fromView );
				break;
			case MBBoardState.BoardNotChosen:
				GoToNoUser( fromView );
				break;
			case MBBoardState.BoardNotLoaded:
				GoToBoardLoading(fromView);
				break;
			case MBBoardState.BoardNotStarted:
				GoToBoardNotStarted(fromView);
				break;
			case MBBoardState.BoardHasEnded:
				GoToBoardClosed(fromView);
				break;
			default:
				// A board state with no case here throws, so a new state needs its own branch.
				throw new ArgumentOutOfRangeException();
		}
	}

	#endregion

	public void NavBack( IView fromView, AnimationStyle animation = AnimationStyle.Back ) {
		// flag to stop multiple screen navigations in response to a single action
		if ( HasNavigated == true )
			return;
		HasNavigated = true;
		GlobalState.AppBase.NavigateBack( fromView, animation );
	}

	public void ClosePopUp( IView fromView ) {
		if ( HasNavigated == true )
			return;
		HasNavigated = true;
		// ClosePopup reverses the OpenPopup used when NavForward opens a non-normal view.
		GlobalState.AppBase.NavigateBack( fromView, AnimationStyle.ClosePopup );
	}

	// preserves existing navigation history unless history does not exist
	// retains last entry of last added view only if it has navigation bar
	// any intermediate entries are removed 
	protected void PopStackToNavbar() {
		NavigationStack ns = GlobalState.AppBase.NavStack;
		// The cast assumes every stack entry is an MBNavTarget. Example: [Home, BoardNavigation,
		// Question, EditAttachments] pops only EditAttachments and stops at Question.
		while ( ns.Count != 0 && ((MBNavTarget) ns.Top).HasNavBar == false ) {
			ns.Pop();
		}

		if ( ns.Count == 0 )
			ns.Push( MBNavTarget.HomeView() );
	}

	void NavForward( MBNavTarget target, IView fromView ) {
		// flag to stop multiple screen navigations in response to a single action
		if ( HasNavigated == true )
			return;
		HasNavigated = true;
		// Checked before the stack is touched, so an unmapped target leaves history unchanged.
		if ( GlobalState.AppBase.HasViewTypeMap( target ) == false )
			throw new NotSupportedException( "No view type mapping registered for {0}".Fmt( target ) );
		try {
			NavigationStack ns = GlobalState.AppBase.NavStack;
			// Kept so the scroll position is written to the entry that was on top when the call
			// started, even after it is popped below.
			NavTarget nt = ns.Top;
			// if the top of the stack is a modal view, pop it
			AnimationStyle animationStyle = AnimationStyle.None;
			if ( GlobalState.AppBase.GetViewInfo( nt ).Kind == ViewKind.PopOver ) {
				ns.Pop();
				animationStyle = AnimationStyle.ClosePopup;
			}
			// Comparison is by view id only: a target whose id matches the old or new top is not
			// pushed, even with other parameters, so several callers remove matching entries
			// first.
			if ( nt.ViewId != target.ViewId && ns.Top.ViewId != target.ViewId ) {
				ns.Push( target );
				// If nothing is pushed, the animation stays None, or ClosePopup after a pop-up
				// was closed.
				animationStyle = GlobalState.AppBase.GetViewInfo( target ).Kind == ViewKind.Default ? AnimationStyle.Forward : AnimationStyle.OpenPopup;
			}
			// save scroll position in view state
			var scrollable = fromView as IViewWithWebView;

			if ( scrollable != null )
				((MBNavTarget) nt).ScrollPosition = scrollable.ScrollPosition;
			GlobalState.AppBase.DisplayViewStack( fromView, animationStyle );
		}
		catch ( Exception ex ) {
			Log.Exception( this, "Failed to show {0} view".Fmt( target.ViewId ), ex );
			// Rethrown after logging; HasNavigated stays true, so this instance will not navigate
			// again.
			throw;
		}
	}


	/// <summary>
	/// Root screens replace the whole history with one entry and show it without animation. They
	/// neither check nor set HasNavigated.
	/// </summary>
	public void GoToHome( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.HomeView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToBoardNotStarted(IView fromView)
	{
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push(MBNavTarget.BoardNotStartedView());
		GlobalState.AppBase.DisplayViewStack(fromView, AnimationStyle.None);
	}

	public void GoToEula( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.EulaView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToOffline( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.OfflineView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToBoardLoading( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.BoardLoadingView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToLoggingIn( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.LoggingInView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToNoUser( IView fromView, string username = "", bool errorInLogIn = false ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.NoUserView( username, errorInLogIn ) );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToBoardClosed( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.BoardClosedView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToUpdateApp( IView fromView ) {
		GlobalState.AppBase.NavStack.Clear();
		GlobalState.AppBase.NavStack.Push( MBNavTarget.UpdateAppView() );
		GlobalState.AppBase.DisplayViewStack( fromView, AnimationStyle.None );
	}

	public void GoToToDo( IView fromView ) {
		// Trims history back to the last nav-bar entry first, so switching between these tabs does
		// not pile up screens.
		PopStackToNavbar();
		NavForward( MBNavTarget.ToDoView(), fromView );
	}

	public void GoToActivityView( IView fromView ) {
		PopStackToNavbar();
		NavForward( MBNavTarget.ActivityView(), fromView );
	}

	public void GoToMessages( IView fromView ) {
		PopStackToNavbar();
		NavForward( MBNavTarget.PrivateMessagesView(), fromView );
	}

	public void GoToNotifications( IView fromView ) {
		PopStackToNavbar();
		NavForward( MBNavTarget.NotificationsView(), fromView );
	}

	public void GoToBoardNav( IView fromView ) {
		// Pushed on top of the current history without trimming.
		NavForward( MBNavTarget.BoardNavView(), fromView );
	}

	public void GoToTutorial( IView fromView ) {
		NavForward( MBNavTarget.TutorialView(), fromView );
	}

	public void GoToQuestion( IView fromView, int questionId, int targetMessageId = -1) {
		// flag to stop multiple screen navigations in response to a single action
		if ( HasNavigated == true )
			return;
		// pop stack until BoardNavigation view is the top on stack
		NavigationStack ns = GlobalState.AppBase.NavStack;
		while ( ns.Count != 0 && ns.Top.ViewId != "BoardNavigation" ) {
			ns.Pop();
		}
		// if the stack gets emptied then push HomeViews followed by BoardNavigationView
		if ( ns.Count == 0 ) {
			GlobalState.AppBase.NavStack.Push( MBNavTarget.HomeView() );
			GlobalState.AppBase.NavStack.Push( MBNavTarget.BoardNavView() );
		}

		// -1 means no target message; any other value, 0 included, is passed on to the view.
		NavForward(targetMessageId == -1 ? MBNavTarget.QuestionView(questionId) : MBNavTarget.QuestionView(questionId, targetMessageId), fromView);
	}

	public void GoToCommentReply( IView fromView, int messageId, bool isPending ) {
		NavForward( MBNavTarget.CommentReplyView( messageId, isPending ), fromView );
	}

	public void GoToConversation( IView fromView, int otherParticipantId ) {
		// flag to stop multiple screen navigations in response to a single action
		if ( HasNavigated == true )
			return;
		// remove existing conversation entries
		GlobalState.AppBase.NavStack.Remove( x => x.ViewId == "Conversation" );
		// Runs after the old conversation entries are removed, so the trim starts from a stack
		// without them.
		PopStackToNavbar();
		NavForward( MBNavTarget.ConversationView( otherParticipantId ), fromView );
	}

	public void GoToProfile( IView fromView )
	{
		NavForward( MBNavTarget.ProfileView(), fromView );
	}

	public void GoToEditProfileField( IView fromView, MobileProfileField profileField) {
		// profileField is dereferenced here and must not be null.
		NavForward( MBNavTarget.EditProfileFieldView(profileField.Id), fromView );
	}

	public void GoToEditAttachments( IView fromView, EditableMessage editableMessage) {
		NavForward( MBNavTarget.EditAttachmentsView(editableMessage), fromView );
	}

	public void GoToViewAttachment(IView fromView, String attachmentUrl, MediaFileTypes attachmentType) {
		NavForward( MBNavTarget.ViewAttachmentView(attachmentUrl, attachmentType), fromView );
	}

	public void GoToViewProfileSummary( IView fromView, int participantId ) {
		// remove existing entries for profile summary
		GlobalState.AppBase.NavStack.Remove( nt => nt.ViewId == "ProfileSummary" );
		PopStackToNavbar();
		NavForward( MBNavTarget.ViewProfileSummary( participantId ), fromView );
	}
}
}
