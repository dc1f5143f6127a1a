/*
 * Android extension helpers. They fetch system services and read screen-layout flags from the
 * configuration. They also check whether any activity can take an intent and inflate layouts. A
 * last group gathers bug-report material: a screenshot, an email with attachments and a logcat
 * dump. Inflate and InflateIf log and rethrow, while TakeScreenShot and DumpLogcat catch and log
 * errors inside their try blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Peltadex.Mobile.Droid;

namespace Peltadex.Mobile.Droid
{
    /// <summary>
    /// A collection of Android specific extensions and tools
    /// </summary>
    public static class DroidUtil
    {
        #region Services

        public static InputMethodManager InputMethodService(this Context ctx)      { return (InputMethodManager)ctx.GetSystemService(Context.InputMethodService); }
        public static LayoutInflater LayoutInflaterService(this Context ctx) { return (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService); }
        /// <summary>
        /// JavaCast is used because the window service comes back as a Java object, and a plain C#
        /// cast to a bound Java interface is not enough.
        /// </summary>
        public static IWindowManager WindowManager(this Context ctx) { return ctx.GetSystemService(Context.WindowService).JavaCast<IWindowManager>(); }

        #endregion

        #region Screen Size/Aspect

        // Returns a ScreenLayoutSize member that is the screen size.
        public static ScreenLayout ScreenSize(this Context ctx) { return (ctx.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask); }
        /// <summary>
        /// Masks with LongMask, so the result is the long/not-long screen flag, not a numeric
        /// aspect ratio.
        /// </summary>
        public static ScreenLayout ScreenAspect(this Context ctx) { return (ctx.Resources.Configuration.ScreenLayout & ScreenLayout.LongMask); }

        #endregion

        #region Intents and Activities

        /// <summary>
        /// True when at least one activity matches the intent using the MatchDefaultOnly flag.
        /// </summary>
        public static bool CanHandleIntent( Context context, Intent intent )
		{ return ( context.PackageManager.QueryIntentActivities( intent, PackageInfoFlags.MatchDefaultOnly ).Count != 0 ); }

		#endregion

		#region Inflater

		public static View Inflate(Context ctx, int resourceId, ViewGroup root)
		{
			try
			{
				// attachToRoot is false, so root only supplies layout parameters and the view is
				// returned unattached.
				var v = ctx.LayoutInflaterService().Inflate(resourceId, root, false);
				return v;
			}
			catch ( Exception ex ) 
			{
				Log.Exception( null, "Inflating layout threw an exception", ex );
				throw; 
			}
		}

		public static View InflateIf(Context context, View v, int id, int resourceId, ViewGroup root)
		{
			try
			{
				// Reuses v when its Id equals id and inflates a new view otherwise, including when
				// v is null.
				if( v != null && v.Id == id) 
					return v;
				return Inflate(context, resourceId, root);
			}
			catch ( Exception ex ) 
			{
				Log.Exception( null, "Inflating layout threw an exception", ex );
				throw; 
			}
		}

		#endregion

		#region Bug Report

		/// <summary>Save an image of the current screen to 'path' as a jpeg</summary>
		public static void TakeScreenShot(Activity activity, string path)
		{
			// Bitmap size is the default display's size in pixels.
			var display = activity.WindowManager.DefaultDisplay;
			var size = new Point(display.Width, display.Height);

			Bitmap bitmap = Bitmap.CreateBitmap( size.X, size.Y, Bitmap.Config.Argb8888 );
			var canvas = new Canvas( bitmap );

			Resources.Theme theme = activity.Theme;
			// Looks up the theme's window background; GetResourceId falls back to 0 if the
			// attribute has no resource.
			TypedArray array = theme.ObtainStyledAttributes(new int[]{Android.Resource.Attribute.WindowBackground});
			int backgroundResource = array.GetResourceId(0, 0);
			Drawable background = activity.Resources.GetDrawable(backgroundResource);
			// The background is drawn first so areas not covered by views still show the window
			// background.
			background.Draw( canvas );

			var top = activity.FindViewById( Window.IdAndroidContent );
			// Drawing the root view instead of the content view captures the whole window's view
			// hierarchy onto the same canvas; nothing is drawn if no content view is found.
			top = (top != null) ? top.RootView : null;
			if (top != null) top.Draw( canvas );

			try
			{
				// For example, "shot.png" becomes "shot.jpg".
				path = System.IO.Path.ChangeExtension( path, "jpg" );					// deliberately resetting the extension in case it's wrong
				Log.Debug( "BugReport", "Saving screen shot to: {0}".Fmt( path ) );
				using ( var os = new FileStream( path, FileMode.Create, FileAccess.Write ) )
				{
					// JPEG at quality 90; a false return is logged, and any exception here is
					// caught and logged instead of thrown.
					if( !bitmap.Compress( Bitmap.CompressFormat.Jpeg, 90, os ) )
						Log.Error( null, "Failed to write screen shot to {0}".Fmt( path ) );
				}
			}
			catch ( Exception ex ) { Log.Exception( null, "Failed to create screen shot", ex ); }
		}

		/// <summary>
		/// Create and send an email with the specified properties.
		/// </summary>
		/// <param name="context">The context for the email</param>
		/// <param name="to">recipients, comma separated list of addresses</param>
		/// <param name="cc">Copy to </param>
		/// <param name="subject">The subject line of the email</param>
		/// <param name="body">The message text of the email</param>
		/// <param name="attachmentPaths">File system paths to files to attach to the email</param>
		public static void SendEmail( Context context, String to, String cc, String subject, String body, IEnumerable<string> attachmentPaths)
		{
			// ActionSendMultiple is needed to carry the list of attachment URIs in ExtraStream.
			// Null fields are left out of the intent.
			var email = new Intent( Intent.ActionSendMultiple );
			email.SetType( "plain/text" );
			// to and cc each go in as a one-element array, so a comma-separated list stays a
			// single string.
			if ( to != null ) email.PutExtra( Intent.ExtraEmail, new[] { to } );
			if ( cc != null ) email.PutExtra( Intent.ExtraCc, new[] { cc } );
			if ( subject != null ) email.PutExtra( Intent.ExtraSubject, subject );
			if ( body != null ) email.PutExtra( Intent.ExtraText, body );

			var m_Attachments = new JavaList<IParcelable>();
			foreach ( var path in attachmentPaths )
			{
				var stream = new Java.IO.File( path );
				// Missing or empty files are still attached, after a warning.
				if ( !stream.Exists() || stream.Length() == 0 )
					Log.Warn( null, "Attaching missing or empty file {0}".Fmt( path ) );
				var uri = Android.Net.Uri.FromFile( stream );
				m_Attachments.Add( uri );
			}

			email.PutParcelableArrayListExtra( Intent.ExtraStream, m_Attachments );
			context.StartActivity( Intent.CreateChooser( email, "Send mail..." ) );
		}

		public static void DumpLogcat( string path, int numLines = 1000, string filterSpec = "*:D", Action onComplete = null )
		{
			try
			{
				// Delete any previous output first.
				if( File.Exists( path ) )
					File.Delete( path );

				// -t limits the dump to the last numLines lines, -f writes to path, -d dumps and
				// exits, and -vtime adds timestamps; with 1000 the argument is "-t1000".
				var cmd = new List<string> { "logcat", "-t" + numLines, "-f" + path, "-d", "-vtime" };
				// The filter spec is split on spaces into separate arguments; a null spec adds
				// none.
				cmd.AddRange( ( filterSpec ?? string.Empty ).Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) );
				Log.Debug( "BugReport", "Executing command: {0}".Fmt( string.Join( " ", cmd ) ) );
				// WaitFor blocks the calling thread until logcat exits, so onComplete runs
				// afterward on that same thread, and only if nothing threw.
				Java.Lang.Runtime.GetRuntime().Exec( cmd.ToArray() ).WaitFor();

				if ( onComplete != null ) onComplete();
			}
			catch ( Exception ex ){ Log.Exception( null, "Failed to read logcat", ex ); }
		}

        #endregion
    }
}
