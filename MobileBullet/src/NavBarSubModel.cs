/*
 * Works out which nav-bar parts a screen shows, and gives the drawing backend the bar's status
 * text, badge counts and button actions. A containing model creates it with a set of Part flags,
 * which AdjustPartsForRole can first trim for the user's role. Unless the status bar is hidden,
 * the constructor hooks four events of the containing model. Each of them makes UpdateStatus
 * recompute the status text, and StatusBarChanged fires when that text actually differs. Button
 * actions navigate from the containing model's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	public class NavBarSubModel : ISubModel
	{

		// Flags enum, so integral values must be: 1,2,4,8...
		[Flags] public enum Part
		{
			None = 0,
			BackBtn = 1,
			ToDosBtn = 2,
			ActivityBtn = 4,
			MessagesBtn = 8,
			NotificationsBtn = 16,
			MenuBtn = 32,
			StatusBar = 0x40,
			TitleIcon = 0x80,
			TitleText = 0x100,
			// Groups of button
			QuickNavBtns = ToDosBtn | ActivityBtn | MessagesBtn | NotificationsBtn
			// Sets of parts
			, EulaView = TitleText | TitleIcon
			, LoggingInView = TitleText | TitleIcon | MenuBtn
			, BoardClosedView = BackBtn | TitleText | TitleIcon | MenuBtn
			, OfflineView = BackBtn | TitleText | TitleIcon | MenuBtn
			, BoardNotStartedView = BackBtn | TitleText | TitleIcon | MenuBtn
			, BoardLoadingView = TitleText | TitleIcon | MenuBtn
			, NoUserView = TitleText | TitleIcon | MenuBtn
			, UpdateAppView = TitleText | TitleIcon
			, HomeView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, BoardNavView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, QuestionView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, CommentReplyView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, ConversationView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, ProfileView = BackBtn | QuickNavBtns | MenuBtn | StatusBar
			, ProfileSummaryView = BackBtn | MenuBtn
			, EditAttachmentsView = BackBtn | MenuBtn
			, ViewAttachmentView = BackBtn | MenuBtn
		} // enum Part


		public static Part AdjustPartsForRole(Part parts, RoleTypes role)
		{
			// Respondents, who answer the questions, get the to-do button; the other roles follow the
			// board's activity instead. Refer to ToDoViewModel.IsTypeOfInterest
			return parts & ((role != RoleTypes.Respondent) ? ~Part.ToDosBtn : ~Part.ActivityBtn);
		}


		#region NavBarSubModel constructor

		public NavBarSubModel(ModelBase containingModel, Part parts, string title = "", bool hideStatusBar = false)
		{
			TitleText = title;
			ContainingModel = containingModel;
			Parts = parts;
			StatusBarText = string.Empty;
			// With hideStatusBar set, no handlers are attached and StatusBarText stays empty.
			// HasStatusBar can still be true while offline or during an upload, because it reads
			// global state directly.
			if (!hideStatusBar)
			{
				ContainingModel.DataUpdatingProgress += (s, a) => { UpdateStatus(); };
				ContainingModel.AttachmentUploadProgress += (s, a) => { UpdateStatus(); };
				ContainingModel.ConnectivityStateChanged += (s, a) => { UpdateStatus(); };
				// A post added while offline changes the waiting count.
				ContainingModel.ModelChanged += (s, a) => { UpdateStatus(); };
				// Seeds the status text at once, so the first draw does not wait for one of the
				// events above.
				UpdateStatus();
			}
		} // constructor


		public ModelBase ContainingModel
		{
			get;
			private set;
		}


		public bool RTL
		{
			get { return ContainingModel.RTL; }
		}


		internal Nav Nav
		{
			get { return ContainingModel.Nav; }
		}


		public Part Parts
		{
			get;
			private set;
		}


		/// <summary>
		/// Parts with StatusBar cleared whenever HasStatusBar is false; other flags pass through,
		/// so a screen never gains a status bar it did not ask for.
		/// </summary>
		public Part Visibility
		{
			get
			{
				Part visibility = Parts;
				if (!HasStatusBar)
					visibility &= ~Part.StatusBar;
				return visibility;
			}
		}


		public bool HasBackButton
		{
			get { return (Parts & Part.BackBtn) != 0; }
		}


		/// <summary>
		/// True when any one of the four quick-nav flags is set, not only when all are.
		/// </summary>
		public bool HasQuickNavButtons
		{
			get { return (Parts & Part.QuickNavBtns) != 0; }
		}


		public bool HasTitleText
		{
			get { return (Parts & Part.TitleText) != 0; }
		}


		public bool HasTitleIcon
		{
			get { return (Parts & Part.TitleIcon) != 0; }
		}


		/// <summary>
		/// Ignores Parts and only reports whether there is something to show; Visibility combines
		/// the two.
		/// </summary>
		public bool HasStatusBar
		{
			get { return !string.IsNullOrEmpty(StatusBarText)
						|| !GlobalState.DOS.MBSAvailable
						|| GlobalState.DOS.AttachmentUploadInProgress; }
		}


		public string TitleText
		{
			get;
			private set;
		}


		public string StatusBarText
		{
			get;
			private set;
		}
		#endregion


		#region NavBarSubModel Event handling
		// Called from drawing backend
		public void ActionBackButton()
		{
			ContainingModel.ActionBackButton();
		}


		/// <summary>
		/// While an upload runs, this offers to stop it or carry on. Otherwise the tap dismisses
		/// the finished or aborted notice by resetting the upload state. StatusBarChanged is raised
		/// at the end even if the text is unchanged, so listeners can get it twice when
		/// UpdateStatus also saw a change.
		/// </summary>
		public void ActionStatusBar()
		{
			if (GlobalState.DOS.AttachmentUploadInProgress)
			{
				GlobalState.AppBase.ShowMessageBox(ContainingModel.View, Localized.CancelUploadTitle, Localized.CancelUploadMessage,
					Localized.StopUploadButtonLabel, () => { GlobalState.DOS.CancelAttachmentUpload(); },
					"", null,
					Localized.ContinueUploadingButtonLabel, () => { }
					);
			}
			else
			{
				// Clear what ever message indicates which state we're in - below
				GlobalState.DOS.ResetAttachmentUpload();
			}
			UpdateStatus();
			RaiseStatusBarChanged();
		}


		// Called from drawing backend
		public void ActionToDoButton()
		{
			Nav.GoToToDo(ContainingModel.View);
		}


		// Called from drawing backend
		public void ActionActivityButton()
		{
			Nav.GoToActivityView(ContainingModel.View);
		}


		// Called from drawing backend
		public void ActionMessagesButton()
		{
			Nav.GoToMessages(ContainingModel.View);
		}


		// Called from drawing backend
		public void ActionNotificationButton()
		{
			Nav.GoToNotifications(ContainingModel.View);
		}


		// Called from drawing backend
		public void ActionMenuButton()
		{
			// Developer entries come first, then whatever AddMenuOptions subscribers append, in
			// subscription order.
			var options = new List<KeyValuePair<string, Action>>();
			if (DevOnly.EnableDevMenu)
			{
				options.Add(new KeyValuePair<string, Action>("Refresh", () => { DevOnly.Refresh(ContainingModel); }));
				options.Add(new KeyValuePair<string, Action>("Status", () => { DevOnly.ShowStatus(ContainingModel.View); }));
				options.Add(new KeyValuePair<string, Action>("Server Address", () => { DevOnly.SetServerAddress(ContainingModel.View, ContainingModel); }));
				options.Add(new KeyValuePair<string, Action>("Reset Local DB", () => { DevOnly.ResetLocalDB(ContainingModel.View, null); }));
				options.Add(new KeyValuePair<string, Action>("Set User", () => { DevOnly.ChangeUser(ContainingModel.View); }));
				options.Add(new KeyValuePair<string, Action>("Set HKey", () => { DevOnly.SetHKey(ContainingModel.View); }));
				options.Add(new KeyValuePair<string, Action>("Connectivity", () => { DevOnly.ToggleOffline(ContainingModel.View); }));
				options.Add(new KeyValuePair<string, Action>("Dump Event Handlers", () => { DevOnly.DumpEventHandlers(ContainingModel.View, ContainingModel); }));
				if (ContainingModel is ModelBaseWithWebView)
					options.Add(new KeyValuePair<string, Action>("Dump html", () => { DevOnly.DumpViewHtml(ContainingModel); }));
			}
			if (AddMenuOptions != null)
				AddMenuOptions(options);
			// With no entries, no list is shown; otherwise Cancel is added last as a no-op. The
			// chooser's index refers to the key array, which is in the same order as options, so
			// idx picks the matching action.
			if (options.Count > 0)
			{
				options.Add(new KeyValuePair<string, Action>(Localized.Cancel, () => { }));
				GlobalState.AppBase.ChooseFromList(ContainingModel.View, options.Select(x => x.Key).ToArray(), (idx) => options[idx].Value.Invoke());
			}
		} // ActionMenuButton


		/// <summary>
		/// Subscribers receive the shared option list and add their own entries, which appear
		/// before Cancel.
		/// </summary>
		public event Action<List<KeyValuePair<string, Action>>> AddMenuOptions;
		#endregion


		#region NavBarSubModel Data Handling
		// Called from drawing backend
		public int ToDoCount
		{
			// Read from global state on every get, with nothing cached here, so each read reflects
			// current data.
			get { return GlobalState.DOS.CountAnswerableVisibleQuestions(); }
		}


		// Called from drawing backend
		public int ActivityCount
		{
			get { return GlobalState.DOS.TotalNewMessagesCount; }
		}


		// Called from drawing backend
		public int UnreadConversationCount
		{
			get { return GlobalState.DOS.UnreadConversationsCount; }
		}


		// Called from drawing backend
		public int UnreadNotificationsCount
		{
			get { return GlobalState.DOS.UnreadNotificationsCount; }
		}


		public event EventHandler StatusBarChanged;


		private void RaiseStatusBarChanged()
		{
			// Skips the call when no handler is attached, which would otherwise throw a
			// NullReferenceException.
			if (StatusBarChanged == null)
				return;
			StatusBarChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Picks one text by priority: offline first, then an active upload, then cancelling, and
		/// last the aborted or finished notices. Any other state clears the text.
		/// </summary>
		private void UpdateStatus()
		{
			var u = GlobalState.DOS.CurrentAttachmentUpload;
			string newText;
			if (!GlobalState.DOS.MBSAvailable)
			{
				// Counts both kinds of queued message; for example, 2 pending posts plus 1 pending
				// private message show 3.
				newText = Localized.StatBarOfflineFormat.Fmt(GlobalState.DOS.PendingCount<PendingMessage>() + GlobalState.DOS.PendingCount<PendingPrivateMessage>());
			}
			else if (u.State == AttachmentUploadEventArgs.SendProgress.Started || u.State == AttachmentUploadEventArgs.SendProgress.InProgress)
			{
				// Shows the percentage and the readable total size, or the Unknown text when the
				// upload length is indeterminate.
				newText = Localized.StatBarUploadInProgressFormat.Fmt(u.Percentage, u.Indeterminate ? Localized.Unknown : Util.GetByteSizeReadableWithUnit(u.Length));
			}
			else if (u.State == AttachmentUploadEventArgs.SendProgress.Cancelling)
			{
				newText = Localized.StatUploadCancelling;
			}
			else if (u.State == AttachmentUploadEventArgs.SendProgress.Aborted && !string.IsNullOrEmpty(StatusBarText))
			{
				// The aborted and finished notices appear only if some status was already showing,
				// such as the progress text. A model built after the upload ended starts with
				// empty text and so shows nothing.
				newText = Localized.StatBarUploadAborted;
			}
			else if (u.State == AttachmentUploadEventArgs.SendProgress.Finished && !string.IsNullOrEmpty(StatusBarText))
			{
				newText = Localized.StatBarUploadFinished;
			}
			else
			{
				newText = string.Empty;
			}
			// Ordinal comparison avoids raising StatusBarChanged when repeated events produce the
			// same text.
			if (!string.Equals(newText, StatusBarText, StringComparison.Ordinal))
			{
				StatusBarText = newText;
				RaiseStatusBarChanged();
			}
		}


		/// <summary>
		/// Decides from Visibility, so flags removed by role or a hidden status bar count.
		/// Question, message and pending-message types matter only with the to-do button, and
		/// viewed-question records only with the activity button. Private messages and recipients
		/// matter with either the messages or the notifications button.
		/// </summary>
		public bool IsTypeOfInterest(Type type)
		{
			Part vis = Visibility;
			if (type == typeof( MobileQuestion ) || type == typeof( MobileMessage ) || type == typeof( PendingMessage ))
				if ((vis & Part.ToDosBtn) != 0)
					return true;
			if (type == typeof( MobileQuestionViewed ))
				if ((vis & Part.ActivityBtn) != 0)
					return true;
			if (type == typeof( MobilePrivateMessage ) || type == typeof( MobileCommunicationRecipient ))
				if ((vis & (Part.MessagesBtn | Part.NotificationsBtn)) != 0)
					return true;
			return false;
		}
		#endregion NavBarSubModel Data Handling

	} // class NavBarSubModel
} // MobileBullet namespace
