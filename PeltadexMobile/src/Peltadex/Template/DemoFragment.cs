/*
 * Shows a string in a clickable TextView and logs every lifecycle callback with that string as a
 * prefix. The view is registered for a context menu that has one option, whose item id is the
 * string's hash code. OnContextItemSelected uses that id to recognise its own item and show a
 * toast.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile;

namespace Peltadex.Template
{
	public class DemoFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// The framework recreates fragments through this constructor. m_text is not stored in the
		/// saved bundle, so a recreated fragment shows empty text.
		/// </summary>
		public DemoFragment()
		{
			m_text = "";
		}

		public DemoFragment(string text)
			: this()
		{
			m_text = text;
		}

		public override void OnSaveInstanceState(Bundle bundle)
		{
			Log.Debug(this, m_text + ":OnSaveInstanceState()");
			base.OnSaveInstanceState(bundle);
		}

		public override void OnAttach(Activity p0)
		{
			Log.Debug(this, m_text + ":OnAttach()");
			base.OnAttach(p0);
		}

		public override void OnCreate(Bundle bundle)
		{
			Log.Debug(this, m_text + ":OnCreate()");
			base.OnCreate(bundle);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup parent, Bundle bundle)
		{
			Log.Debug(this, m_text + ":OnCreateView()");
			// The TextSize set here is replaced by the later SetTextSize call, which switches the
			// unit to points.
			var v = new TextView(inflater.Context)
				       {
					       Text = m_text,
					       TextSize = 18,
					       LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent),
					       Clickable = true
				       };
			v.SetMinHeight(100);
			v.SetTextSize(Android.Util.ComplexUnitType.Pt, 18);
			// Registering makes a long press call OnCreateContextMenu on this fragment.
			RegisterForContextMenu(v);
			return v;
		}

		public override void OnActivityCreated(Bundle bundle)
		{
			Log.Debug(this, m_text + ":OnActivityCreated()");
			base.OnActivityCreated(bundle);
		}

		public override void OnStart()
		{
			Log.Debug(this, m_text + ":OnStart()");
			base.OnStart();
		}

		public override void OnResume()
		{
			Log.Debug(this, m_text + ":OnResume()");
			base.OnResume();
		}

		public override void OnPause()
		{
			Log.Debug(this, m_text + ":OnPause()");
			base.OnPause();
		}

		public override void OnStop()
		{
			Log.Debug(this, m_text + ":OnStop()");
			base.OnStop();
		}

		public override void OnDestroyView()
		{
			Log.Debug(this, m_text + ":OnDestroyView()");
			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			Log.Debug(this, m_text + ":OnDestroy()");
			base.OnDestroy();
		}

		public override void OnDetach()
		{
			Log.Debug(this, m_text + ":OnDetach()");
			base.OnDetach();
		}

		public override void OnCreateContextMenu(IContextMenu menu, View p1, IContextMenuContextMenuInfo p2)
		{
			Log.Debug(this, m_text + ":OnCreateContextMenu()");
			menu.SetHeaderTitle("Menu for " + m_text);
			// The item id is the text's hash code, so fragments with equal text produce the same
			// id.
			menu.Add(0, m_text.GetHashCode(), 0, "Option 1");
		}

		public override bool OnContextItemSelected(IMenuItem item)
		{
			Log.Debug(this, m_text + ":OnContextItemSelected()");
			// Items whose id does not match go to the base class instead of being handled here.
			if (item.ItemId == m_text.GetHashCode())
			{
				Toast.MakeText(Activity.ApplicationContext, "Option 1 for " + m_text + " selected", ToastLength.Long)
				     .Show();
				return true;
			}
			return base.OnContextItemSelected(item);
		}

		private readonly string m_text;
	}
}
