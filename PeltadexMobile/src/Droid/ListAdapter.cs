/*
 * Adapts an in-memory list to Android list widgets. ListAdapter hands the building of each row
 * view to a replaceable callback. The default callback inflates a layout and fills one TextView
 * with the item's ToString text. Item ids are simply positions, and a single view type is
 * reported. IndexedListAdapter keeps a list-backed index whose length is the row count, and
 * subclasses build that index in GenerateIndexMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Peltadex.Mobile.Droid
{
	public class ListAdapter<TItem> : BaseAdapter
	{
		public ListAdapter(Context context, IList<TItem> list)
			: this(context, list, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1)
		{

		}

		public ListAdapter(
			Context context, 
			IList<TItem> list, 
			GetViewElementCB getViewElement)
		{
			Context = context;
			List = list;
			GetViewElement = getViewElement;
		}

		public GetViewElementCB GetViewElement { get; set; }

		protected Context Context { get; private set; }

		public IList<TItem> List { get; private set; }

		public override int Count
		{
			get { return List.Count; }
		}

		public override Object GetItem(int position)
		{
			// Wraps the item in a new JavaObjRef on each call, because BaseAdapter must hand back
			// a Java object.
			return new JavaObjRef<TItem>(List[position]);
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override int ViewTypeCount
		{
			get { return 1; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			return GetViewElement(this, position, convertView, parent);
		}

		public delegate View GetViewElementCB(
			ListAdapter<TItem> sender,
			int index,
			View view,
			ViewGroup parent);

		public ListAdapter(
			Context context,
			IList<TItem> list,
			int viewLayoutResourceId,
			int textElementResourceId)
		{
			Context = context;
			List = list;
			GetViewElement =
				delegate(ListAdapter<TItem> sender, int position, View v, ViewGroup parent)
				{
					// Reuses the recycled row view when Android passes one; otherwise it inflates
					// a fresh view from the given layout.
					v = v ?? DroidUtil.Inflate(context, viewLayoutResourceId, parent);
					v.FindViewById<TextView>(textElementResourceId).Text =
						sender.List[position].ToString();
					return v;
				};
		}
	}

	public abstract class IndexedListAdapter<TElem> : BaseAdapter
	{
		public List<TElem> ElemIndex { get; private set; }

		protected IndexedListAdapter()
		{
			ElemIndex = new List<TElem>();
		}

		public override int Count
		{
			get { return ElemIndex.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		protected abstract void GenerateIndexMap();
	}
}
