// Stand-in for the Java runtime types of Mono.Android that the app calls (Java.Lang, Java.IO, Java.Net,
// Java.Interop) and for Android.Runtime's binding helpers. There is no JVM here: a Java object is a plain
// managed object, and a JNI handle is never used.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Java.Lang
{
   public interface ICharSequence : IEnumerable<char>
   {
   }

   /// <summary>Root of every bound Java type. Dispose releases nothing but calls Dispose(bool) once.</summary>
   public class Object : Android.Runtime.IJavaObject, IDisposable
   {
      private bool m_disposed;

      public Object() {}
      public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) {}

      public void Dispose()
      {
         if(m_disposed)
            return;
         m_disposed = true;
         Dispose(true);
      }

      protected virtual void Dispose(bool disposing) {}

      public static implicit operator Object(string value) { return value == null ? null : new String(value); }
      public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }
   }

   /// <summary>A Java string; what a string becomes when it is stored where a Java object goes.</summary>
   public sealed class String : Object, ICharSequence
   {
      private readonly string m_value;

      public String(string value) { m_value = value; }
      public override string ToString() { return m_value; }
      public IEnumerator<char> GetEnumerator() { return m_value.GetEnumerator(); }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }

   /// <summary>Any other value (number, array) kept where a Java object goes; reads back as its text.</summary>
   internal sealed class Boxed : Object
   {
      public readonly object Value;
      public Boxed(object value) { Value = value; }
      public override string ToString() { return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
   }

   public class Throwable : System.Exception
   {
      public Throwable(string message) : base(message) {}
   }

   public class Exception : Throwable
   {
      public Exception(string message) : base(message) {}
   }

   public class IllegalStateException : Exception
   {
      public IllegalStateException(string message) : base(message) {}
   }

   /// <summary>A process started by Runtime.Exec.</summary>
   public abstract class Process : Object
   {
      public abstract int WaitFor();
   }

   public class Runtime : Object
   {
      private static readonly Runtime s_runtime = new Runtime();

      public static Runtime GetRuntime() { return s_runtime; }

      /// <summary>Runs the program on this machine; "logcat" is the device's own (Android.Util.Log):
      /// -tN keeps the last N lines, -fPATH is the file they are written to.</summary>
      public Process Exec(string[] prog)
      {
         if(prog[0] == "logcat")
         {
            string t = Array.Find(prog, a => a.StartsWith("-t")), f = Array.Find(prog, a => a.StartsWith("-f"));
            Android.Util.Log.Dump(f.Substring(2), t == null ? int.MaxValue : int.Parse(t.Substring(2)));
            return new DoneProcess();
         }
         var psi = new ProcessStartInfo(prog[0]) { UseShellExecute = false };
         for(int i = 1; i < prog.Length; i++)
            psi.ArgumentList.Add(prog[i]);
         System.Diagnostics.Process p;
         try { p = System.Diagnostics.Process.Start(psi); }
         catch(System.ComponentModel.Win32Exception e) { throw new Java.IO.IOException("Cannot run program \"" + prog[0] + "\": " + e.Message); }
         return new OsProcess(p);
      }

      private sealed class DoneProcess : Process
      {
         public override int WaitFor() { return 0; }
      }

      private sealed class OsProcess : Process
      {
         private readonly System.Diagnostics.Process m_process;
         public OsProcess(System.Diagnostics.Process p) { m_process = p; }
         public override int WaitFor() { m_process.WaitForExit(); return m_process.ExitCode; }
      }
   }
}

namespace Java.IO
{
   public class IOException : Java.Lang.Exception
   {
      public IOException(string message) : base(message) {}
   }

   public class FileNotFoundException : IOException
   {
      public FileNotFoundException(string message) : base(message) {}
   }

   public class File : Java.Lang.Object
   {
      private readonly string m_path;

      public File(string pathname) { m_path = pathname; }

      public string AbsolutePath { get { return System.IO.Path.GetFullPath(m_path); } }
      public string Path { get { return m_path; } }
      public bool Exists() { return System.IO.File.Exists(m_path) || System.IO.Directory.Exists(m_path); }
      public long Length() { return System.IO.File.Exists(m_path) ? new System.IO.FileInfo(m_path).Length : 0; }
      public override string ToString() { return m_path; }
   }
}

namespace Java.Net
{
   public class URISyntaxException : Java.Lang.Exception
   {
      public URISyntaxException(string message) : base(message) {}
   }

   public sealed class URI : Java.Lang.Object
   {
      private readonly string m_path;

      private URI(string path) { m_path = path; }

      /// <summary>Path is the decoded path part: "/a b" for "file:///a%20b", "/x" for "http://h/x?q".</summary>
      public static URI Create(string str)
      {
         if(str == null)
            throw new ArgumentNullException("str");
         if(str.IndexOf(' ') >= 0)
            throw new ArgumentException(new URISyntaxException("Illegal character in path: " + str).Message);
         System.Uri u;
         if(System.Uri.TryCreate(str, UriKind.Absolute, out u))
            return new URI(System.Uri.UnescapeDataString(u.AbsolutePath));
         int q = str.IndexOfAny(new[] { '?', '#' });
         return new URI(System.Uri.UnescapeDataString(q < 0 ? str : str.Substring(0, q)));
      }

      public string Path { get { return m_path; } }
   }
}

namespace Java.Interop
{
   [AttributeUsage(AttributeTargets.Method)]
   public sealed class ExportFieldAttribute : Attribute
   {
      public ExportFieldAttribute(string name) { Name = name; }
      public string Name { get; private set; }
   }
}

namespace Java.Text
{
   // Imported by the app's files; no type of it is called.
   internal static class NamespaceMarker {}
}

namespace Android.Runtime
{
   public interface IJavaObject : IDisposable
   {
   }

   public enum JniHandleOwnership
   {
      DoNotTransfer = 0,
      TransferLocalRef = 1,
      TransferGlobalRef = 2,
   }

   public static class Extensions
   {
      /// <summary>Every object here is its managed type already, so the cast is a plain cast.</summary>
      public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
      {
         if(instance == null)
            return null;
         TResult r = instance as TResult;
         if(r == null)
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
         return r;
      }
   }

   public class JavaList<T> : Java.Lang.Object, IList<T>
   {
      private readonly List<T> m_list = new List<T>();

      public T this[int index] { get { return m_list[index]; } set { m_list[index] = value; } }
      public int Count { get { return m_list.Count; } }
      public bool IsReadOnly { get { return false; } }
      public void Add(T item) { m_list.Add(item); }
      public void Clear() { m_list.Clear(); }
      public bool Contains(T item) { return m_list.Contains(item); }
      public void CopyTo(T[] array, int arrayIndex) { m_list.CopyTo(array, arrayIndex); }
      public IEnumerator<T> GetEnumerator() { return m_list.GetEnumerator(); }
      public int IndexOf(T item) { return m_list.IndexOf(item); }
      public void Insert(int index, T item) { m_list.Insert(index, item); }
      public bool Remove(T item) { return m_list.Remove(item); }
      public void RemoveAt(int index) { m_list.RemoveAt(index); }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
      /// <summary>As Java's lists print: [a, b].</summary>
      public override string ToString() { return "[" + string.Join(", ", m_list) + "]"; }
   }

   [AttributeUsage(AttributeTargets.All)]
   public sealed class PreserveAttribute : Attribute
   {
      public bool AllMembers;
      public bool Conditional;
   }

   [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
   public sealed class GeneratedEnumAttribute : Attribute
   {
   }
}
