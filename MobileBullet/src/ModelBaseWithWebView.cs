using System;
using System.Collections.Generic;
using System.Text;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// A list model shown as an HTML page. The page is rendered from the rows by RenderHtml and
	/// rendered again after each model change; taps on its links go to the link handlers.
	/// </summary>
	public abstract class ModelBaseWithWebView : ListModelBase
	{
		readonly List<HtmlLinkHandlers.LinkHandler> m_LinkHandlers = new List<HtmlLinkHandlers.LinkHandler>();
		string m_HtmlPage;

		protected ModelBaseWithWebView(IView ownerView)
			: base(ownerView)
		{
			// Coming back to the view puts the page where the reader left it.
			if(NavTarget != null && NavTarget.HasParm(x => x.ScrollPosition))
				ScrollPosition = NavTarget.ScrollPosition;
			ModelChanged += (s, a) => { m_HtmlPage = null; };
		}

		public string HtmlPage
		{
			get
			{
				if(m_HtmlPage == null)
				{
					var html = new StringBuilder();
					RenderHtml(html, ScrollPosition);
					m_HtmlPage = html.ToString();
				}
				return m_HtmlPage;
			}
		}

		/// <summary>
		/// Base address that the page's relative links and images resolve against.
		/// </summary>
		public string BoardHostURL
		{
			get { return GlobalState.DOS.BoardHost; }
		}

		/// <summary>
		/// The page's scroll offset, kept so a page rendered again opens at the same place.
		/// </summary>
		public Vector2 ScrollPosition { get; set; }

		protected abstract void RenderHtml(StringBuilder html, Vector2 scrollPosition);

		/// <summary>
		/// Renders the page again and tells the view to load it.
		/// </summary>
		public void InvalidateHtml()
		{
			RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
		}

		internal void AddLinkHandler(HtmlLinkHandlers.LinkHandler handler)
		{
			m_LinkHandlers.Add(handler);
		}

		/// <summary>
		/// Offers a tapped link to each handler in the order added; a link none of them takes is
		/// opened in the browser.
		/// </summary>
		public void HandleLinkNavigation(string url)
		{
			FireAction(() =>
			{
				var uri = new Uri(url);
				foreach(var handler in m_LinkHandlers)
				{
					if(handler(View, Nav, uri))
						return;
				}
				GlobalState.AppBase.LaunchUrlInExternalBrowser(url);
			});
		}

		public virtual void WebViewHasFinishedLoading()
		{
		}
	}
}
