using System;
using Android.App;
using Android.Support.V4.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Android.Content;
using StdLog = Peltadex.Mobile.Log;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Base class for modal dialogs implemented using DialogFragment
	/// </summary>
	public class DialogBase : Android.Support.V4.App.DialogFragment
	{
		/// <summary>Raised after the dialog closes; called from the UI thread</summary>
		public event EventHandler Dismissed;

		protected DialogBase() {}
		/// <summary>
		/// JNI handle constructor, needed when the runtime wraps an existing Java instance.
		/// </summary>
		protected DialogBase(IntPtr p0, JniHandleOwnership p1) : base(p0, p1) {}
		protected DialogBase(AlertDialog dlg)
		{
			m_dlg = dlg;
		}

		/// <summary>
		/// When the framework re-creates a fragment through a parameterless constructor, m_dlg is
		/// null.
		/// </summary>
		public override Dialog OnCreateDialog(Bundle p0)
		{
			return m_dlg;
		}

		public override void OnDismiss(IDialogInterface p0)
		{
			base.OnDismiss(p0);
			// Raised after the base has dismissed the dialog, so handlers see it already closed.
			if (Dismissed != null) Dismissed(this, EventArgs.Empty);
		}

		protected readonly AlertDialog m_dlg;
	}
}
