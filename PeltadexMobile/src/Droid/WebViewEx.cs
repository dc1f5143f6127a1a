using System;
using Android.Content;
using Android.Webkit;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// A WebView that raises ScrollChanged whenever its content scrolls, so the owner can keep the
	/// scroll position.
	/// </summary>
	public class WebViewEx : WebView
	{
		public WebViewEx(Context context) : base(context)
		{
		}

		public event EventHandler ScrollChanged;

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			base.OnScrollChanged(l, t, oldl, oldt);
			if (ScrollChanged != null)
				ScrollChanged(this, EventArgs.Empty);
		}
	}
}
