using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// An ImageView that shows a placeholder at once and then the image downloaded from a URL.
	/// </summary>
	public class ImageViewEx : ImageView
	{
		private static readonly HttpClient s_Http = new HttpClient();
		private string m_Url;

		public ImageViewEx(Context context) : base(context)
		{
		}

		/// <summary>
		/// The download runs off the main thread; its image is shown only if the view still wants
		/// that url, and one that fails leaves the placeholder. Asking again for the url already
		/// shown or loading changes nothing.
		/// </summary>
		public void SetUrl(string url, Bitmap placeholder)
		{
			if (url != null && url == m_Url)
				return;
			m_Url = url;
			SetImageBitmap(placeholder);
			if (string.IsNullOrEmpty(url))
				return;
			Task.Run(async () =>
			{
				try
				{
					byte[] data = await s_Http.GetByteArrayAsync(url);
					Bitmap bm = BitmapFactory.DecodeByteArray(data, 0, data.Length);
					Post(() => { if (m_Url == url && bm != null) SetImageBitmap(bm); });
				}
				catch (Exception e)
				{
					Log.Warn(this, "Failed to load image {0}: {1}".Fmt(url, e.Message));
				}
			});
		}
	}
}
