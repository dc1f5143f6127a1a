// Stands in for what Android's package manager knows from an app's AndroidManifest.xml: the package, its
// version, the Application class, the activities, services and receivers with their intent filters, and
// the permissions it defines. Class names resolve to the loaded .NET types of the same full name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;

namespace Android.Host
{
   /// <summary>
   /// Load parses the XML once into plain lists, filling in the package for short class names.
   /// LauncherActivity, Resolve and ComponentOf then only search those lists. TypeOf first looks
   /// through the loaded assemblies, then loads each unloaded .dll beside the program and looks
   /// again.
   /// </summary>
   public sealed class Manifest
   {
      private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

      public sealed class Filter
      {
         public List<string> Actions = new List<string>();
         public List<string> Categories = new List<string>();
         public List<string> Schemes = new List<string>();
         public List<string> Hosts = new List<string>();
      }

      public sealed class Component
      {
         /// <summary>"activity", "service" or "receiver".</summary>
         public string Kind;
         public string Name;
         public string Permission;
         /// <summary>android:launchMode ("standard", "singleTop", "singleTask", ...).</summary>
         public string LaunchMode;
         public List<Filter> Filters = new List<Filter>();
      }

      public string Package { get; private set; } = "app.standin";
      public int VersionCode { get; private set; } = 1;
      public string VersionName { get; private set; } = "1.0";
      /// <summary>The Application class (android:name of application), or null for Android's own.</summary>
      public string ApplicationClass { get; private set; }
      public List<Component> Components { get; private set; } = new List<Component>();
      public List<string> Permissions { get; private set; } = new List<string>();

      /// <summary>The activity with a MAIN action and LAUNCHER category filter, or null.</summary>
      public string LauncherActivity
      {
         get
         {
            Component c = Components.FirstOrDefault(x => x.Kind == "activity" && x.Filters.Any(f => f.Actions.Contains(Intent.ActionMain) && f.Categories.Contains(Intent.CategoryLauncher)));
            return c == null ? null : c.Name;
         }
      }

      public static Manifest Load(string path)
      {
         XElement root = XDocument.Load(path).Root;
         var m = new Manifest { Package = (string)root.Attribute("package") };
         m.VersionCode = (int?)root.Attribute(A + "versionCode") ?? 1;
         m.VersionName = (string)root.Attribute(A + "versionName") ?? "1.0";
         m.Permissions = root.Elements("permission").Select(p => (string)p.Attribute(A + "name")).ToList();
         XElement app = root.Element("application");
         if(app == null)
            return m;
         m.ApplicationClass = m.FullName((string)app.Attribute(A + "name"));
         foreach(XElement e in app.Elements().Where(e => e.Name == "activity" || e.Name == "service" || e.Name == "receiver"))
            m.Components.Add(new Component
            {
               Kind = e.Name.LocalName,
               Name = m.FullName((string)e.Attribute(A + "name")),
               Permission = (string)e.Attribute(A + "permission"),
               LaunchMode = (string)e.Attribute(A + "launchMode") ?? "standard",
               Filters = e.Elements("intent-filter").Select(f => new Filter
               {
                  Actions = f.Elements("action").Select(x => (string)x.Attribute(A + "name")).ToList(),
                  Categories = f.Elements("category").Select(x => (string)x.Attribute(A + "name")).ToList(),
                  Schemes = f.Elements("data").Select(x => (string)x.Attribute(A + "scheme")).Where(s => s != null).ToList(),
                  Hosts = f.Elements("data").Select(x => (string)x.Attribute(A + "host")).Where(s => s != null).ToList(),
               }).ToList(),
            });
         return m;
      }

      private string FullName(string name)
      {
         if(name == null)
            return null;
         if(name.StartsWith("."))
            return Package + name;
         return name.Contains('.') ? name : Package + "." + name;
      }

      /// <summary>The components of a kind whose filters take the (implicit) intent.</summary>
      internal IEnumerable<Component> Resolve(string kind, Intent intent)
      {
         if(intent.Package != null && intent.Package != Package)
            return Enumerable.Empty<Component>();
         string host = null;
         if(intent.Data != null && Uri.TryCreate(intent.Data.ToString(), UriKind.Absolute, out Uri u))
            host = u.Host;
         // This stub matches an intent only on its action, data scheme and host. Android also
         // requires every category of the intent to appear in the filter and checks data MIME
         // types, paths and ports; this stub ignores them.
         return Components.Where(c => c.Kind == kind && c.Filters.Any(f => f.Actions.Contains(intent.Action)
                                                                           && (f.Schemes.Count == 0 ? intent.Data == null : intent.Data != null && f.Schemes.Contains(intent.Data.Scheme))
                                                                           && (f.Hosts.Count == 0 || f.Hosts.Contains(host))));
      }

      /// <summary>The manifest's entry for a class.</summary>
      public Component ComponentOf(Type type) { return Components.FirstOrDefault(c => c.Name == type.FullName); }

      /// <summary>The loaded type of that full name (assemblies beside the program are loaded to find it).</summary>
      public static Type TypeOf(string name)
      {
         Type t = Find(name);
         if(t != null)
            return t;
         var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
         foreach(string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            if(!loaded.Contains(Path.GetFileNameWithoutExtension(dll)))
               try { Assembly.LoadFrom(dll); } catch(BadImageFormatException) {}
         return Find(name);
      }

      private static Type Find(string name)
      {
         foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
         {
            Type t = a.GetType(name, false);
            if(t != null)
               return t;
         }
         return null;
      }
   }
}
