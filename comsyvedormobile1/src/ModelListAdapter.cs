/*
 * Base adapter that exposes a ListModelBase view model to an Android ListView. Row count, view
 * type count and items come straight from the model. Subclasses build row views through
 * RecycleView, which reuses the recycled view when it fits and otherwise calls the given factory.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;

using Peltadex.Mobile.Droid;

using MobileBullet;

namespace com.syvedor.mobile1
{
	public abstract class ModelListAdapter<TModel> : BaseAdapter where TModel : ListModelBase
	{
		protected readonly TModel m_Model;

		protected ModelListAdapter(Context ctx, TModel model)
		{
			m_ctx = ctx;
			m_Model = model;
		}

		public override int ViewTypeCount
		{
			get { return m_Model.RowTypeCount; }
		}

		public override int Count
		{
			get { return m_Model.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// The adapter must return a Java.Lang.Object, so each model row is wrapped in a
			// JavaObjRef.
			return new JavaObjRef<IRowBase>(m_Model[position]);
		}

		public override long GetItemId(int position)
		{
			// The id is just the position, so a row's id changes when rows before it are added or
			// removed.
			return position;
		}

		protected TView RecycleView<TView, TRow>(View view, TRow row, int rootId, ListViewFactory<TView, TRow> factory) where TView : View where TRow : IRowBase
		{
			// Haz we have a view 
			TView v = view as TView;
			if (v != null)
			{
				// If we do CreateOrRecycle the definition knows how to create
				// or recycle one for us from a ViewGroup.
				v = v.FindViewById<TView>(rootId);
				if (v != null)
					return v;
			}
			// Reached when there is no recycled view, it is not a TView, or it holds no view with
			// rootId. New rows get match-parent width (-1) and wrap-content height (-2).
			return factory(m_ctx, row, rootId, new AbsListView.LayoutParams(-1, -2));
		}

		protected delegate TView ListViewFactory<out TView, in TRow>(Context ctx, TRow row, int rootId, AbsListView.LayoutParams layoutParams)
			where TView : View where TRow : IRowBase;

		protected readonly Context m_ctx;
	}
}
