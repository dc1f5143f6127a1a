using Android.Support.V4.App;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// A screen of the app: a fragment that DroidAppBase creates for a NavStack entry and places in
	/// the activity, as the bottom view or as a pop-over above it.
	/// </summary>
	public abstract class DroidView : Fragment, IDroidView
	{
		/// <summary>
		/// Set by DroidAppBase right after it constructs the view, so it is still null inside the
		/// constructor; AppBase.FindNavTarget answers there.
		/// </summary>
		public NavTarget NavTarget { get; set; }

		public abstract IDroidApp App { get; }

		protected virtual string ViewDescription { get { return GetType().Name; } }

		public virtual void OnPushedToViewStack()
		{
		}

		public virtual void OnPoppedFromViewStack()
		{
		}

		public virtual void SetCustomTransition(FragmentTransaction tx, AnimationStyle animation)
		{
			SetDefaultTransitionAnimation(tx, animation);
		}

		/// <summary>
		/// Going forward or opening a pop-over uses the standard open transition, going back or
		/// closing one the close transition; None and Jump use none.
		/// </summary>
		protected void SetDefaultTransitionAnimation(FragmentTransaction tx, AnimationStyle animation)
		{
			switch (animation)
			{
				case AnimationStyle.Forward:
				case AnimationStyle.OpenPopup:
				case AnimationStyle.PushPop:
					tx.SetTransition(FragmentTransaction.TransitFragmentOpen);
					break;
				case AnimationStyle.Back:
				case AnimationStyle.ClosePopup:
					tx.SetTransition(FragmentTransaction.TransitFragmentClose);
					break;
				default:
					tx.SetTransition(FragmentTransaction.TransitNone);
					break;
			}
		}

		public override string ToString()
		{
			return ViewDescription;
		}
	}
}
