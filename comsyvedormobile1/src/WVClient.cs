/*
 * Lets callers hook WebView navigation and page-load events through optional delegates instead of
 * subclassing WebViewClient.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Runtime;

namespace com.syvedor.mobile1
{
	public class WVClient : WebViewClient
	{
		public Func<string, bool> OverrideUrlLoad { get; set; }
		public Action PageStarted { get; set; }
		public Action PageFinished { get; set; }

		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			// A URL counts as handled when the callback returns true; otherwise, or with no
			// callback set, the base decision applies.
			return (OverrideUrlLoad != null && OverrideUrlLoad(url)) || base.ShouldOverrideUrlLoading(view, url);
		}

		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			// Base handling runs first, then the optional callback; an unset callback is skipped.
			base.OnPageStarted(view, url, favicon);
			if (PageStarted != null)
				PageStarted();
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			if (PageFinished != null)
				PageFinished();
		}
	}
}
