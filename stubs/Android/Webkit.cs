// Stand-in for Mono.Android's Android.Webkit: a WebView that keeps the page it was given or fetched, tells
// its WebViewClient when loading starts and finishes, and lets a person follow the page's links (anchors,
// and inputs whose onclick calls a page function that navigates). There is no rendering and no general
// script engine; only the page's text and its links are known (without elements of a class its style hides).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
   public class WebSettings : Java.Lang.Object
   {
      internal WebSettings() {}

      public bool BuiltInZoomControls { get; set; }
      public bool JavaScriptEnabled { get; set; }
      public bool LightTouchEnabled { get; set; }
      public bool LoadsImagesAutomatically { get; set; } = true;
      public bool LoadWithOverviewMode { get; set; }
      public bool UseWideViewPort { get; set; }
      public bool SupportZoom { get; private set; } = true;
      public void SetSupportZoom(bool support) { SupportZoom = support; }
   }

   public class WebViewClient : Java.Lang.Object
   {
      /// <summary>False: the WebView loads the URL itself.</summary>
      public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
      public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) {}
      public virtual void OnPageFinished(WebView view, string url) {}
   }

   public class WebView : AbsoluteLayout
   {
      private WebViewClient m_client;
      private int m_loadId;

      public WebView(Context context) : base(context)
      {
         Settings = new WebSettings();
         Focusable = true;
      }

      public WebSettings Settings { get; private set; }
      public string Url { get; private set; }
      /// <summary>The zoom scale: page pixels to screen pixels (the display's density at 100%).</summary>
      public float Scale { get { return Device.Metrics.Density; } }
      /// <summary>No layout pass, so the page has no measured height.</summary>
      public int ContentHeight { get { return 0; } }

      /// <summary>The page's text with [n] after each link, and the links by number (from 1).</summary>
      internal string PageText { get; private set; } = "";
      internal List<KeyValuePair<string, Func<string>>> Links { get; private set; } = new List<KeyValuePair<string, Func<string>>>();

      public void SetWebViewClient(WebViewClient client) { m_client = client; }

      public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
      {
         string url = baseUrl ?? "about:blank";
         int id = Begin(url);
         Show(id, url, data ?? "", mimeType ?? "text/html", baseUrl);
      }

      /// <summary>Fetches the URL on a worker thread (http, https, file) and shows what came back.</summary>
      public void LoadUrl(string url)
      {
         int id = Begin(url);
         System.Threading.Tasks.Task.Run(() =>
         {
            string body, type;
            try
            {
               Uri u = new Uri(url);
               byte[] bytes;
               if(u.IsFile)
               {
                  bytes = System.IO.File.ReadAllBytes(u.LocalPath);
                  type = u.LocalPath.EndsWith(".htm") || u.LocalPath.EndsWith(".html") ? "text/html" : "application/octet-stream";
               }
               else
               {
                  using(var http = new HttpClient())
                  using(var resp = http.GetAsync(u).Result)
                  {
                     resp.EnsureSuccessStatusCode();
                     bytes = resp.Content.ReadAsByteArrayAsync().Result;
                     type = resp.Content.Headers.ContentType == null ? "application/octet-stream" : resp.Content.Headers.ContentType.MediaType;
                  }
               }
               body = type.StartsWith("text/") ? System.Text.Encoding.UTF8.GetString(bytes) : null;
               if(body == null)
                  body = "[" + type + ", " + bytes.Length + " bytes]";
            }
            catch(Exception e)
            {
               type = "text/plain";
               body = "Web page not available: " + url + " (" + (e.InnerException ?? e).Message + ")";
            }
            MainLoop.Post(() => Show(id, url, body, type, url), 0);
         });
      }

      private int Begin(string url)
      {
         int id = ++m_loadId;
         Url = url;
         MainLoop.Post(() => { if(id == m_loadId && m_client != null) m_client.OnPageStarted(this, url, null); }, 0);
         return id;
      }

      private void Show(int id, string url, string data, string mimeType, string baseUrl)
      {
         MainLoop.Post(() =>
         {
            if(id != m_loadId)
               return;
            var links = new List<KeyValuePair<string, Func<string>>>();
            PageText = mimeType.Contains("html") ? HtmlText.ToText(data, baseUrl, links) : data;
            Links = links;
            if(m_client != null)
               m_client.OnPageFinished(this, url);
         }, 0);
      }

      /// <summary>A link followed on the page: the client may take it; otherwise the WebView loads it (or,
      /// with no client, hands it to the browser as Android does).</summary>
      internal void Navigate(string url)
      {
         if(m_client == null)
         {
            Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)).AddFlags(ActivityFlags.NewTask));
            return;
         }
         if(!m_client.ShouldOverrideUrlLoading(this, url))
            LoadUrl(url);
      }
   }

   /// <summary>The text a page shows, and its links: anchors (resolved against the base URL) and inputs whose
   /// onclick calls a page function of the form function F(a, b) { window.location.replace('..'+a+'..'); }.</summary>
   internal static class HtmlText
   {
      private static readonly Regex s_hidden = new Regex(@"<(head|script|style)\b.*?</\1\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
      private static readonly Regex s_breaks = new Regex(@"<(br|/p|p|/div|div|/tr|/li|hr|/h\d|/table|/label)\b[^>]*>", RegexOptions.IgnoreCase);
      private static readonly Regex s_tags = new Regex(@"<[^>]*>", RegexOptions.Singleline);
      private static readonly Regex s_links = new Regex(@"<a\b([^>]*)>(.*?)</a\s*>|<input\b([^>]*)>([^<]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
      private static readonly Regex s_undisplayed = new Regex(@"(?<![\w-])\.([\w-]+)\s*\{\s*display\s*:\s*none\s*;?\s*\}", RegexOptions.IgnoreCase);
      private static readonly Regex s_functions = new Regex(@"function\s+(\w+)\s*\(([^)]*)\)\s*\{[^{}]*?location\.(?:replace\(|href\s*=)\s*([^;)]*)", RegexOptions.Singleline);

      public static string ToText(string html) { return ToText(html, null, null); }

      public static string ToText(string html, string baseUrl, List<KeyValuePair<string, Func<string>>> links)
      {
         var functions = s_functions.Matches(html).Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m, StringComparer.Ordinal);
         string body = s_hidden.Replace(html, "");
         // An element of a class that the page's style does not display is not on the page.
         foreach(Match rule in s_undisplayed.Matches(html))
            body = Regex.Replace(body, @"<(\w+)\b[^>]*\bclass\s*=\s*[""'][^""']*\b" + rule.Groups[1].Value + @"\b[^""']*[""'][^>]*>.*?</\1\s*>", "", RegexOptions.Singleline);
         if(links != null)
            body = s_links.Replace(body, m =>
            {
               Func<string> target = m.Groups[1].Success ? Anchor(Attr(m.Groups[1].Value, "href"), baseUrl) : Input(m.Groups[3].Value, functions);
               // A link with nothing shown in it cannot be tapped.
               if(m.Groups[1].Success && Flat(m.Groups[2].Value).Length == 0 && m.Groups[2].Value.IndexOf("<img", StringComparison.OrdinalIgnoreCase) < 0)
                  target = null;
               if(target == null)
                  return m.Value;
               string text = Flat(m.Groups[1].Success ? m.Groups[2].Value : m.Groups[4].Value);
               links.Add(new KeyValuePair<string, Func<string>>(text, target));
               return (m.Groups[1].Success ? m.Groups[2].Value : Mark(m.Groups[3].Value) + " " + m.Groups[4].Value) + " [" + links.Count + "]";
            });
         string text = s_tags.Replace(s_breaks.Replace(body, "\n"), "");
         text = WebUtility.HtmlDecode(text).Replace('\u00a0', ' ');
         return string.Join("\n", text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length != 0));
      }

      private static string Flat(string html) { return Regex.Replace(WebUtility.HtmlDecode(s_tags.Replace(html, " ")), @"\s+", " ").Trim(); }

      private static string Attr(string attrs, string name)
      {
         Match m = Regex.Match(attrs, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
         return !m.Success ? null : WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
      }

      private static Func<string> Anchor(string href, string baseUrl)
      {
         if(string.IsNullOrEmpty(href) || href.StartsWith("#") || href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            return null;
         Uri b, u;
         if(baseUrl != null && Uri.TryCreate(baseUrl, UriKind.Absolute, out b) && !Regex.IsMatch(href, @"^[a-zA-Z][\w+.-]*:") && Uri.TryCreate(b, href, out u))
            href = u.ToString();
         return () => href;
      }

      private static bool IsChecked(string attrs) { return Regex.IsMatch(Regex.Replace(attrs, @"""[^""]*""|'[^']*'", ""), @"\bchecked\b", RegexOptions.IgnoreCase); }

      private static string Mark(string attrs) { return "(" + (IsChecked(attrs) ? "x" : " ") + ")"; }

      /// <summary>An input's click: a checkbox toggles, a radio button becomes checked; then its onclick
      /// call is worked out with the input's value and checked state.</summary>
      private static Func<string> Input(string attrs, Dictionary<string, Match> functions)
      {
         string onclick = Attr(attrs, "onclick");
         Match call = onclick == null ? Match.Empty : Regex.Match(onclick, @"^\s*(\w+)\s*\(([^)]*)\)");
         Match fn;
         if(!call.Success || !functions.TryGetValue(call.Groups[1].Value, out fn))
            return null;
         bool isChecked = IsChecked(attrs);
         bool radio = string.Equals(Attr(attrs, "type"), "radio", StringComparison.OrdinalIgnoreCase);
         string newChecked = (radio || !isChecked) ? "true" : "false";
         string[] args = call.Groups[2].Value.Split(',').Select(a => a.Trim()).ToArray();
         string[] parms = fn.Groups[2].Value.Split(',').Select(p => p.Trim()).ToArray();
         var values = new Dictionary<string, string>();
         for(int i = 0; i < parms.Length && i < args.Length; i++)
            values[parms[i]] = args[i] == "value" ? Attr(attrs, "value") : args[i] == "checked" ? newChecked : args[i].Trim('\'', '"');
         string expr = fn.Groups[3].Value;
         return () => string.Concat(Regex.Matches(expr, @"'([^']*)'|""([^""]*)""|(\w+)").Cast<Match>()
                                         .Select(t => t.Groups[3].Success ? (values.TryGetValue(t.Groups[3].Value, out var v) ? v : "") : t.Groups[1].Success ? t.Groups[1].Value : t.Groups[2].Value));
      }
   }
}
