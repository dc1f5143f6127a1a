using System;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Sign-in with e-mail address and password, shown while no board is chosen. A failed sign-in
	/// comes back here with the address kept and the failure shown.
	/// </summary>
	public sealed class NoUserViewModel : ModelBase
	{
		readonly bool m_ErrorInLogIn;
		string m_UserEmailAddress;
		string m_UserPassword = string.Empty;
		bool m_SigningIn;

		public NoUserViewModel(IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.NoUserView, Localized.SignInTitle, true);
			m_UserEmailAddress = NavTarget.Username;
			m_ErrorInLogIn = NavTarget.ErrorInLogIn;
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardNotChosen; } }

		/// <summary>
		/// Needs no loaded data, so it can always be shown.
		/// </summary>
		protected override bool CheckPrerequisites()
		{
			return true;
		}

		/// <summary>
		/// There is no board to update before sign-in.
		/// </summary>
		public override void BeginUpdate() { }

		public string MainText { get { return m_ErrorInLogIn ? Localized.SignInFailed : Localized.SignInInstructions; } }

		/// <summary>
		/// No board theme is known before sign-in, so the default theme's colours are used.
		/// </summary>
		public RGB MainTextColour
		{
			get
			{
				var theme = new ZENVOTROTheme();
				return m_ErrorInLogIn ? theme.Red : theme.Black;
			}
		}

		public string UserEmailAddressLabel { get { return Localized.EmailAddressLabel; } }

		public string UserEmailAddress
		{
			get { return m_UserEmailAddress; }
			set
			{
				if(m_UserEmailAddress == value)
					return;
				m_UserEmailAddress = value;
				RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
			}
		}

		public string UserPasswordLabel { get { return Localized.PasswordLabel; } }

		public string UserPassword
		{
			set
			{
				if(m_UserPassword == value)
					return;
				m_UserPassword = value;
				RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
			}
		}

		/// <summary>
		/// Both fields filled in, and no sign-in already running.
		/// </summary>
		public bool IsActionEnabled
		{
			get { return !m_UserEmailAddress.IsNullOrWhitespace() && !m_UserPassword.IsNullOrEmpty() && !m_SigningIn; }
		}

		public string LabelActionButton { get { return Localized.SignInButtonLabel; } }

		/// <summary>
		/// Shows the signing-in screen and asks the login service for the user's board link. The
		/// link chooses the board; a rejected sign-in or link returns to this screen.
		/// </summary>
		public void ActionHandler()
		{
			FireAction(() =>
			{
				if(!IsActionEnabled)
					return;
				m_SigningIn = true;
				var view = View;
				var email = m_UserEmailAddress.Trim();
				Nav.GoToLoggingIn(view);
				LoginClient.DoLogin(email, m_UserPassword, (link, result) =>
				{
					GlobalState.AppBase.BeginInvokeOnMainThread(() => HandleLoginResult(view, email, link, result));
				});
			});
		}

		void HandleLoginResult(IView view, string email, string link, LoginClient.LoginResult result)
		{
			m_SigningIn = false;
			if(result == LoginClient.LoginResult.Succeeded)
			{
				try
				{
					GlobalState.SetUser(link);
				}
				catch(Exception e)
				{
					Log.Exception(this, "The board link returned for {0} was rejected".Fmt(email), e);
					Nav.GoToNoUser(view, email, true);
					return;
				}
				// The signing-in screen moves on by itself when choosing the board raised a board
				// state check; otherwise it is moved on from here.
				if(GlobalState.AppBase.NavStack.Top.ViewId == "LoggingIn")
					GlobalState.NavToHome(view);
				return;
			}
			Log.Warn(this, "Sign-in failed for {0}: {1}".Fmt(email, result));
			Nav.GoToNoUser(view, email, true);
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	}
}
