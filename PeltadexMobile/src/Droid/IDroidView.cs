using Android.Support.V4.App;

namespace Peltadex.Mobile.Droid
{
	// A DroidView runs inside a FragmentActivity
	public interface IDroidView : IView
	{
		NavTarget NavTarget { get; }
		void OnPushedToViewStack();
		void OnPoppedFromViewStack();
		/// <summary>
		/// Lets the view set its own animations on the fragment transaction.
		/// </summary>
		void SetCustomTransition(FragmentTransaction tx, AnimationStyle animation);
	}
}
