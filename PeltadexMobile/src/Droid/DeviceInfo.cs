using Android.Content;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Reflects device configuration information.
	/// </summary>
	public static class DeviceInfo
	{
		/// <summary>
		/// Get the OS version
		/// </summary>
		public static string OSVersion { get { return Android.OS.Build.VERSION.Release; } }

		/// <summary>
		/// Get the device manufacturer
		/// </summary>
		public static string Manufacturer { get { return Android.OS.Build.Manufacturer; } }

		/// <summary>
		/// Get the device model.
		/// </summary>
		public static string Model { get { return Android.OS.Build.Model; } }

		/// <summary>
		/// Get the size of the screen. inDip = even get this in device independent pixels.
		/// </summary>
		public static Vector2 ScreenSize(Context ctx, bool inDip = false)
		{
			// WindowManager is the DroidUtil extension, not the Activity property.
			var manager = ctx.WindowManager();

			var display = manager.DefaultDisplay;
			if ( !inDip )
				return new Vector2( display.Width, display.Height );

			// The current display's metrics are divided by the density from resources. For
			// example, 1080 pixels at density 3 gives 360 dip.
			var metrics = new Android.Util.DisplayMetrics();
			display.GetMetrics( metrics );
			var density = ctx.Resources.DisplayMetrics.Density;
			{
				return new Vector2( metrics.WidthPixels / density, metrics.HeightPixels / density );
			}			
		}

		/// <summary>
		/// Get the aspect ratio of the screen.
		/// </summary>
		public static float ScreenAspect(Context ctx)
		{
			var v = ScreenSize( ctx );
			// Width divided by height in raw pixels, so a portrait screen gives a value below 1.
			return v.Width / v.Height;
		}
	}
}
