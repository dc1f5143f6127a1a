using System;
using Android.Content;
using Android.Widget;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// An EditText that can show a hint as its text (IsHintText says when it does) and tells when
	/// the user is editing: from the first change of real text while it has focus until it loses
	/// focus or EditingInProgress is cleared.
	/// </summary>
	public class EditTextEx : EditText
	{
		/// <summary>
		/// InProgress is true when editing starts and false when it ends.
		/// </summary>
		public class EditingEventArgs : EventArgs
		{
			public bool InProgress { get; private set; }

			public EditingEventArgs(bool inProgress)
			{
				InProgress = inProgress;
			}
		}

		private bool m_EditingInProgress;

		public EditTextEx(Context context) : base(context)
		{
			TextChanged += (s, a) => { if (!IsHintText && HasFocus) EditingInProgress = true; };
			FocusChange += (s, a) => { if (!a.HasFocus) EditingInProgress = false; };
		}

		/// <summary>
		/// Set by the owner while the text shown is a hint rather than the user's text.
		/// </summary>
		public bool IsHintText { get; set; }

		/// <summary>
		/// Raises Editing when it changes.
		/// </summary>
		public bool EditingInProgress
		{
			get { return m_EditingInProgress; }
			set
			{
				if (m_EditingInProgress == value)
					return;
				m_EditingInProgress = value;
				if (Editing != null)
					Editing(this, new EditingEventArgs(value));
			}
		}

		public event EventHandler<EditingEventArgs> Editing;
	}
}
