// Does what Android does to start the app (reads its AndroidManifest.xml, creates the Application, starts
// the launcher activity) on the device stand-in (stubs/Android, Android.Host.Device), and carries out a
// person's typed commands. The same class drives the app in-process in the tests.
//
// Commands (Execute) and their methods:
//   screen                     Screen()        the current activity's views, dialogs, media controls, toasts, notifications
//   tap ID|"text"              Tap(target)     a tap; a notification's title opens it; in a dialog, a button
//   hold ID|"text"             Hold(target)    a long press (context menu)
//   type ID text               Type(id, text)
//   row LISTID N               Row(listId, n)
//   link N|URL                 Link(target)    follows a link on the page of the WebView on screen
//   dialog "text"              Dialog(label)   chooses a button or item of the open dialog or menu
//   back                       Back()
//   wait [ms]                  Wait(ms)        until the main thread is idle, or for ms
//   net on|off                 Net(on)
//   push JSON                  Push(json)      a push message (object of strings) from the server
//   pick FILE|cancel           Pick(file)      answers the gallery / camera / recorder the app opened
//   geo LAT LON                Geo(lat, lon)
//   start CLASS [key=value..]  Start(cls, extras)
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Host;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidHost
{
   public sealed class AppHost : IDisposable
   {
      private int m_toastsShown;
      private int m_errorsShown;

      /// <summary>The app's manifest in this repository: comsyvedormobile1/Resources/AndroidManifest.xml
      /// (the repository as built, else found above the current or the program's directory).</summary>
      public static string AppManifestPath
      {
         get
         {
            var built = typeof(AppHost).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
                                                .Cast<System.Reflection.AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "RepoRoot");
            IEnumerable<string> starts = new[] { built == null ? null : built.Value, Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            foreach(string start in starts.Where(d => d != null))
               for(string dir = Path.GetFullPath(start); dir != null; dir = Path.GetDirectoryName(dir))
                  if(File.Exists(Path.Combine(dir, "Zenvotro.sln")))
                     return Path.Combine(dir, "comsyvedormobile1", "Resources", "AndroidManifest.xml");
            throw new FileNotFoundException("Zenvotro.sln not found");
         }
      }

      /// <summary>
      /// Boots the device with the app's files under dataDir and creates the manifest's Application (OnCreate
      /// runs). With no manifest, the device runs Android's plain Application (for activities started by name).
      /// </summary>
      public AppHost(string dataDir, string manifestPath)
      {
         Manifest manifest = manifestPath == null ? new Manifest() : Manifest.Load(manifestPath);
         Type app = manifest.ApplicationClass == null ? null : Manifest.TypeOf(manifest.ApplicationClass);
         Type resource = app == null ? null : app.Assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
         Device.Boot(dataDir, manifest, resource, manifestPath == null ? null : Path.GetDirectoryName(manifestPath));
         Settle();
      }

      public void Dispose() { Device.Shutdown(); }

      /// <summary>Starts the launcher activity, or with a link the activity that opens it (ACTION_VIEW).</summary>
      public void Launch(string link)
      {
         Android.Content.Intent intent;
         if(link == null)
         {
            string launcher = Device.Manifest.LauncherActivity ?? throw new InvalidOperationException("The manifest names no launcher activity");
            intent = new Android.Content.Intent(Android.Content.Intent.ActionMain).SetClass(null, Manifest.TypeOf(launcher));
         }
         else
            intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(link));
         Device.StartActivity(intent);
         Settle();
      }

      // ---- commands ----

      /// <summary>Runs one typed command line and returns what it prints.</summary>
      public string Execute(string line)
      {
         List<string> args = Split(line);
         if(args.Count == 0)
            return "";
         string rest = line.Trim().Substring(line.Trim().IndexOf(' ') < 0 ? line.Trim().Length : line.Trim().IndexOf(' ')).Trim();
         try
         {
            switch(args[0])
            {
               case "screen": return Screen();
               case "tap": Need(args, 2); return Tap(args[1]);
               case "hold": Need(args, 2); return Hold(args[1]);
               case "type": Need(args, 2); return Type(args[1], args.Count > 2 ? Unquote(rest.Substring(rest.IndexOf(args[1], StringComparison.Ordinal) + args[1].Length).Trim()) : "");
               case "row": Need(args, 3); return Row(args[1], int.Parse(args[2]));
               case "link": Need(args, 2); return Link(args[1]);
               case "dialog": Need(args, 2); return Dialog(args[1]);
               case "back": return Back();
               case "wait": return Wait(args.Count > 1 ? int.Parse(args[1]) : -1);
               case "net": Need(args, 2); return Net(args[1] == "on");
               case "push": Need(args, 2); return Push(rest);
               case "pick": Need(args, 2); return Pick(args[1] == "cancel" ? null : args[1]);
               case "geo": Need(args, 3); return Geo(double.Parse(args[1], CultureInfo.InvariantCulture), double.Parse(args[2], CultureInfo.InvariantCulture));
               case "start": Need(args, 2); return Start(args[1], args.Skip(2).ToArray());
               default: return "error: unknown command " + args[0];
            }
         }
         catch(Exception e)
         {
            return "error: " + e.Message;
         }
      }

      public string Screen()
      {
         return Device.Invoke(() =>
         {
            var sb = new StringBuilder();
            IReadOnlyList<Exception> errors = Device.Errors;
            foreach(Exception e in errors.Skip(m_errorsShown))
               sb.AppendLine("crash: " + e.GetType().Name + ": " + e.Message);
            m_errorsShown = errors.Count;
            Activity act = Device.CurrentActivity;
            if(act == null)
               sb.AppendLine("(no activity: the app is not on screen)");
            else if(act is OtherApp)
               sb.AppendLine("other app: " + act.Intent);
            else
            {
               sb.AppendLine("activity " + act.GetType().FullName);
               Tree(sb, act.m_content, 1);
            }
            foreach(Dialog d in Device.Dialogs)
            {
               string lines = string.Join(" / ", d.Lines);
               sb.AppendLine(lines.Length == 0 ? "dialog" : "dialog: " + lines);
               if(d.ContentView != null)
                  Tree(sb, d.ContentView, 2);
               string choices = string.Join(" ", d.Choices.Select(c => "[" + c.Key + "]"));
               if(choices.Length != 0)
                  sb.AppendLine("  " + choices);
            }
            foreach(MediaController mc in MediaController.s_showing)
               sb.AppendLine("media controls: " + (mc.m_player == null ? "no player" : (mc.m_player.IsPlaying ? "playing" : "paused") + " at " + mc.m_player.CurrentPosition / 1000 + " s"));
            IReadOnlyList<string> toasts = Device.Toasts;
            foreach(string t in toasts.Skip(m_toastsShown))
               sb.AppendLine("toast: " + t);
            m_toastsShown = toasts.Count;
            foreach(var n in Device.Notifications)
               sb.AppendLine("notification " + n.Key + ": " + n.Value.m_title + " - " + n.Value.m_text);
            if(Device.KeyboardShown)
               sb.AppendLine("keyboard shown");
            return sb.ToString();
         });
      }

      /// <summary>Taps the view with that id name (or failing that, that text); in a dialog, its button or
      /// item; else a notification with that title.</summary>
      public string Tap(string target)
      {
         string done = Device.Invoke(() =>
         {
            Dialog d = Device.Dialogs.LastOrDefault();
            if(d != null)
            {
               var choice = Choose(d, target, false);
               if(choice.Key != null)
               {
                  choice.Value();
                  return "chose " + choice.Key;
               }
            }
            View v = Find(target, false);
            if(v == null)
            {
               var n = Device.Notifications.FirstOrDefault(x => x.Value.m_title == target || x.Value.TickerText == target);
               if(n.Value != null && Device.ChooseNotification(n.Key))
                  return "opened notification " + n.Key;
               throw new InvalidOperationException("nothing on screen is " + target);
            }
            for(View x = v; x != null; x = x.m_parent)
            {
               if(!x.Enabled)
                  throw new InvalidOperationException(Name(x) + " is disabled");
               if(x.HandlesTaps)
               {
                  x.DispatchTap();
                  return "tapped " + Name(x);
               }
               if(x.m_parent is AbsListView list)
                  return Row(list, list.IndexOfChild(x));
            }
            return "tapped " + Name(v) + " (nothing takes the tap)";
         });
         Settle();
         return done;
      }

      public string Hold(string target)
      {
         string done = Device.Invoke(() =>
         {
            for(View x = Find(target, true); x != null; x = x.m_parent)
               if(x.LongClickable)
                  return x.PerformLongClick() ? "held " + Name(x) : "held " + Name(x) + " (no menu)";
            return "held " + target + " (nothing takes a long press)";
         });
         Settle();
         return done;
      }

      public string Type(string id, string text)
      {
         string done = Device.Invoke(() =>
         {
            var edit = FindId(id) as EditText ?? throw new InvalidOperationException("no text field " + id + " on screen");
            if(!edit.Enabled)
               throw new InvalidOperationException(id + " is disabled");
            edit.RequestFocus();
            edit.Text = text;
            edit.SetSelection(text.Length);
            return "typed into " + id;
         });
         Settle();
         return done;
      }

      public string Row(string listId, int n)
      {
         string done = Device.Invoke(() => Row(FindId(listId) as AbsListView ?? throw new InvalidOperationException("no list " + listId + " on screen"), n));
         Settle();
         return done;
      }

      private string Row(AbsListView list, int n)
      {
         IListAdapter adapter = list.Adapter;
         if(adapter == null || n < 0 || n >= adapter.Count)
            throw new InvalidOperationException("the list has no row " + n);
         if(!adapter.IsEnabled(n))
            throw new InvalidOperationException("row " + n + " is disabled");
         list.PerformItemClick(list.GetChildAt(n), n, adapter.GetItemId(n));
         return "chose row " + n;
      }

      /// <summary>Follows link N (as numbered on screen) or the URL, on the page on screen.</summary>
      public string Link(string target)
      {
         string done = Device.Invoke(() =>
         {
            var pages = Views(Root()).OfType<WebView>().ToList();
            if(pages.Count == 0)
               throw new InvalidOperationException("no web page on screen");
            int n;
            if(!int.TryParse(target, out n))
            {
               pages[0].Navigate(target);
               return "followed " + target;
            }
            WebView page = pages.FirstOrDefault(p => p.Links.Count >= n && n > 0) ?? throw new InvalidOperationException("no link " + n + " on the page");
            string url = page.Links[n - 1].Value();
            page.Navigate(url);
            return "followed " + url;
         });
         Settle();
         return done;
      }

      public string Dialog(string label)
      {
         string done = Device.Invoke(() =>
         {
            Dialog d = Device.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog open");
            var choice = Choose(d, label, true);
            choice.Value();
            return "chose " + choice.Key;
         });
         Settle();
         return done;
      }

      public string Back()
      {
         Device.Back();
         Settle();
         return "back";
      }

      /// <summary>With ms: lets the app run that long; without (-1): until the main thread is idle.</summary>
      public string Wait(int ms)
      {
         if(ms >= 0)
         {
            Thread.Sleep(ms);
            Settle();
            return "waited " + ms + " ms";
         }
         return Device.WaitIdle(300, 30000) ? "idle" : "still busy after 30 s";
      }

      /// <summary>Waits until the screen shows the text; false on timeout.</summary>
      public bool WaitFor(string text, int timeoutMs = 15000)
      {
         DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
         while(true)
         {
            string screen = Device.Invoke(() => Render());
            if(screen.Contains(text))
               return true;
            if(DateTime.UtcNow > end)
               return false;
            Thread.Sleep(100);
         }
      }

      public string Net(bool on)
      {
         Device.NetworkConnected = on;
         Settle();
         return "network " + (on ? "on" : "off");
      }

      /// <summary>json: an object whose members become the message's data (as strings).</summary>
      public string Push(string json)
      {
         var data = new Dictionary<string, string>();
         using(JsonDocument doc = JsonDocument.Parse(json))
            foreach(JsonProperty p in doc.RootElement.EnumerateObject())
               data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
         if(!Device.Push(data))
            throw new InvalidOperationException("the app is not registered for push messages");
         Settle();
         return "pushed";
      }

      /// <summary>Answers the media app on screen with the file (null: cancel).</summary>
      public string Pick(string file)
      {
         if(file != null && !File.Exists(file))
            throw new FileNotFoundException(file);
         if(!Device.PickMedia(file))
            throw new InvalidOperationException("no gallery, camera or recorder is open");
         Settle();
         return file == null ? "cancelled" : "picked " + file;
      }

      public string Geo(double latitude, double longitude)
      {
         Device.SetPosition(latitude, longitude);
         Settle();
         return "position " + latitude.ToString(CultureInfo.InvariantCulture) + " " + longitude.ToString(CultureInfo.InvariantCulture);
      }

      /// <summary>Starts the activity class (full name) with string extras given as key=value.</summary>
      public string Start(string activity, params string[] extras)
      {
         Type type = Manifest.TypeOf(activity) ?? throw new InvalidOperationException("no class " + activity);
         var intent = new Android.Content.Intent(null, type);
         foreach(string kv in extras)
         {
            int eq = kv.IndexOf('=');
            intent.PutExtra(eq < 0 ? kv : kv.Substring(0, eq), eq < 0 ? "" : kv.Substring(eq + 1));
         }
         Device.StartActivity(intent);
         Settle();
         return "started " + activity;
      }

      // ---- the screen ----

      private static void Settle() { Device.WaitIdle(100, 5000); }

      private string Render()
      {
         int t = m_toastsShown, e = m_errorsShown;
         string s = Screen();
         m_toastsShown = t;
         m_errorsShown = e;
         return s;
      }

      private static void Tree(StringBuilder sb, View v, int depth)
      {
         if(v.Visibility != ViewStates.Visible)
            return;
         string line = Describe(v);
         if(line != null)
            sb.Append(' ', depth * 2).AppendLine(line);
         int inner = line != null ? depth + 1 : depth;
         if(v is WebView page)
         {
            foreach(string l in page.PageText.Split('\n'))
               sb.Append(' ', inner * 2).AppendLine("| " + l);
            return;
         }
         var group = v as ViewGroup;
         if(group == null)
            return;
         for(int i = 0; i < group.ChildCount; i++)
         {
            if(v is AbsListView list)
               sb.Append(' ', inner * 2).AppendLine("row " + i + (list.Adapter != null && !list.Adapter.IsEnabled(i) ? " [disabled]" : "") + Colour(group.GetChildAt(i).Background));
            Tree(sb, group.GetChildAt(i), v is AbsListView ? inner + 1 : inner);
         }
      }

      /// <summary>" bg #AARRGGBB" for a plain colour background (as its current state shows it), else "".</summary>
      private static string Colour(Android.Graphics.Drawables.Drawable d)
      {
         if(d is Android.Graphics.Drawables.StateListDrawable states)
            d = states.Current;
         return d is Android.Graphics.Drawables.ColorDrawable c ? " bg " + c.Color : "";
      }

      /// <summary>One line for a view; null for a plain layout container (its children move up).</summary>
      private static string Describe(View v)
      {
         string id = IdName(v.Id);
         bool plainGroup = v is ViewGroup && !(v is AdapterView) && !(v is WebView);
         IList<string> drawn = Drawn(v);
         if(plainGroup && id == null && !v.Clickable && drawn.Count == 0)
            return null;
         var sb = new StringBuilder(v.GetType().Name);
         if(id != null)
            sb.Append(" #").Append(id);
         if(v is TextView tv && tv.Text.Length != 0)
            sb.Append(" \"").Append(Shorten(tv.Text).Replace("\n", "\\n")).Append('"');
         if(v.Tag is Java.Lang.String tag)
            sb.Append(" tag=\"").Append(tag).Append('"');
         if(v is CompoundButton cb)
            sb.Append(cb.Checked ? " [x]" : " [ ]");
         if(v is CheckedTextView ct)
            sb.Append(ct.Checked ? " [x]" : " [ ]");
         if(v is ImageView iv && iv.Drawable != null)
            sb.Append(iv.ResourceName != null ? " image " + iv.ResourceName : iv.Drawable is Android.Graphics.Drawables.BitmapDrawable bd ? " bitmap " + bd.Bitmap.Width + "x" + bd.Bitmap.Height : "")
              .Append(iv.Drawable.ColorFilter is Android.Graphics.LightingColorFilter tint ? " tint " + tint.Mul : "");
         if(v is VideoView vv)
            sb.Append(vv.IsPlaying ? " playing" : " not playing");
         if(v is WebView wv && wv.Url != null)
            sb.Append(" ").Append(wv.Url.Length > 80 ? wv.Url.Substring(0, 80) + "..." : wv.Url);
         if(drawn.Count != 0)
            sb.Append(" drew ").Append(string.Join(" ", drawn.Select(t => "\"" + t + "\"")));
         if(!v.Enabled)
            sb.Append(" [disabled]");
         if(v.IsFocused)
            sb.Append(" [focused]");
         return sb.ToString();
      }

      /// <summary>The texts a view of a class that draws itself (overrides OnDraw) draws on a bitmap of its size.</summary>
      private static IList<string> Drawn(View v)
      {
         MethodInfo onDraw = v.GetType().GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic);
         if(onDraw.DeclaringType == typeof(View))
            return new string[0];
         using(var bitmap = Android.Graphics.Bitmap.CreateBitmap(Math.Max(1, v.Width), Math.Max(1, v.Height), Android.Graphics.Bitmap.Config.Argb8888))
         using(var canvas = new Android.Graphics.Canvas(bitmap))
         {
            v.DrawSelf(canvas);
            return canvas.Texts;
         }
      }

      /// <summary>A long text is cut, as a screen shows only its start without scrolling.</summary>
      private static string Shorten(string text) { return text.Length <= 400 ? text : text.Substring(0, 400) + "... (" + (text.Length - 400) + " more characters)"; }

      private static string IdName(int id)
      {
         if(id == 0)
            return null;
         if(id == Android.Resource.Id.Content)
            return "android:content";
         if(id == Android.Resource.Id.Text1)
            return "android:text1";
         return Device.ResourceName("Id", id) ?? id.ToString(CultureInfo.InvariantCulture);
      }

      private static string Name(View v) { return v.GetType().Name + (IdName(v.Id) is string id ? " #" + id : ""); }

      /// <summary>Where taps land: the open dialog's view, else the current activity's.</summary>
      private static View Root()
      {
         Dialog d = Device.Dialogs.LastOrDefault();
         if(d != null)
            return d.ContentView;
         Activity act = Device.CurrentActivity;
         return act == null || act is OtherApp ? null : act.m_content;
      }

      private static IEnumerable<View> Views(View root)
      {
         if(root == null || root.Visibility != ViewStates.Visible)
            yield break;
         yield return root;
         if(root is ViewGroup g)
            for(int i = 0; i < g.ChildCount; i++)
               foreach(View v in Views(g.GetChildAt(i)))
                  yield return v;
      }

      /// <summary>The first with that id in the top layer of the activity's content (a pop-over over the screen), else below.</summary>
      private static View FindId(string id)
      {
         View root = Root();
         var layers = root is ViewGroup g && g.Id == Android.Resource.Id.Content ? Enumerable.Range(0, g.ChildCount).Reverse().Select(g.GetChildAt) : new View[0];
         return layers.Append(root).Select(l => Views(l).FirstOrDefault(v => IdName(v.Id) == id)).FirstOrDefault(v => v != null);
      }

      /// <summary>By id name, else by text (exactly, then as part).</summary>
      private static View Find(string target, bool required)
      {
         View v = FindId(target)
                  ?? Views(Root()).OfType<TextView>().FirstOrDefault(t => t.Text == target)
                  ?? Views(Root()).OfType<TextView>().FirstOrDefault(t => t.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
         if(v == null && required)
            throw new InvalidOperationException("nothing on screen is " + target);
         return v;
      }

      private static KeyValuePair<string, Action> Choose(Dialog d, string label, bool required)
      {
         var choices = d.Choices.ToList();
         int n;
         var c = choices.FirstOrDefault(x => x.Key == label);
         if(c.Key == null)
            c = choices.FirstOrDefault(x => x.Key != null && x.Key.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
         if(c.Key == null && int.TryParse(label, out n) && n >= 0 && n < choices.Count)
            c = choices[n];
         if(c.Key == null && required)
            throw new InvalidOperationException("the dialog has no " + label + " (it offers " + string.Join(", ", choices.Select(x => x.Key)) + ")");
         return c;
      }

      // ---- command lines ----

      private static List<string> Split(string line)
      {
         var args = new List<string>();
         var cur = new StringBuilder();
         bool quoted = false, any = false;
         foreach(char ch in line)
         {
            if(ch == '"') { quoted = !quoted; any = true; }
            else if(char.IsWhiteSpace(ch) && !quoted)
            {
               if(any) args.Add(cur.ToString());
               cur.Clear();
               any = false;
            }
            else { cur.Append(ch); any = true; }
         }
         if(any)
            args.Add(cur.ToString());
         return args;
      }

      private static string Unquote(string s) { return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s; }

      private static void Need(List<string> args, int n)
      {
         if(args.Count < n)
            throw new ArgumentException(args[0] + " needs " + (n - 1) + " argument" + (n > 2 ? "s" : ""));
      }
   }
}
