using Android.Support.V4.App;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Adds a lookup for a view's hosting activity, plus activity resume and pause notices.
	/// </summary>
	public interface IDroidApp : IMobileApp
	{
        // given a view, find the FragmentActivity attached to this app that's hosting the view
        NavTarget FindNavTarget(DroidView dview);
        void ActivityResumed();
        void ActivityPaused();
	}
}
