/*
 * Builds a screen for adding and reviewing attachments: a nav bar and title at the top, a row of
 * capture buttons, an instruction line, a list of current attachments, and a bottom bar with a
 * Done button. Each button calls a matching action on the model. Tapping a list row calls that
 * row's view action, and each row's remove button calls its remove action. CreateUI lays out the
 * views once. UpdateUI then shows or hides the instructions and swaps in a fresh ListAdapter,
 * which turns each MobileAttachmentRow into a thumbnail plus a remove button and reuses recycled
 * row views.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile.Droid;
using MobileBullet;
using Exception = Java.Lang.Exception;

namespace com.syvedor.mobile1 {
  public class EditAttachmentsView : ViewBase<EditAttachmentsViewModel> {
    protected override View CreateUI(Android.Content.Context ctx) {
      var root = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
      root.SetBackgroundDrawable(Gui.Bkgd(ctx));

      //nav bar
      var navbar = root.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar,
        ViewExtn.FillWrap(root)));
      navbar.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

      //title
      View title =
        root.AppendView(Gui.ViewTitle(ctx, m_Model.Title, Resource.Id.title, ViewExtn.FillWrap(root)));
      // Views here are placed relative to each other by id: the title below elem_nav_bar, the
      // button group below title, and the list above elem_bottom_bar. These ids must stay unique
      // within root for the rules to resolve.
      title.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);

      //bottom bar
      var bottomBar = root.AppendView(new RelativeLayout(ctx) {
        Id = Resource.Id.elem_bottom_bar, LayoutParameters = 
        ViewExtn.FillWrap(root)
      });
      bottomBar.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
      bottomBar.SetBackgroundDrawable(Gui.BkgdBar(ctx));

      //done btn
      int dp5 = ctx.dp(8);
      float radBar = ctx.dp(20F);
      var doneBtn = bottomBar.AppendView(Gui.RedBtn(ctx, radBar, m_Model.RTL, Resource.Id.btn_done,
        ViewExtn.WrapWrap(bottomBar)));
      // In right-to-left layouts the Done button moves to the left edge, otherwise it sits on the
      // right. It is centred vertically with an 8 dp margin on every side.
      doneBtn.RelLayoutParams().AddRule(
        m_Model.RTL ? LayoutRules.AlignParentLeft : LayoutRules.AlignParentRight);
      doneBtn.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
      doneBtn.RelLayoutParams().SetMargins(dp5);
      doneBtn.Text = m_Model.LabelDone;
      doneBtn.Click += (s, a) => m_Model.ActionDone();

      //attachments body
      int dp1 = ctx.dp(4);
      int dp2 = ctx.dp(4);
      // Holds the capture buttons in a horizontal row. Only the capture types the model allows are
      // added, so the row holds between zero and three buttons.
      LinearLayout btnGroup = root.AppendView(new LinearLayout(ctx) {
        Id = Resource.Id.group_btns, LayoutParameters = ViewExtn.FillWrap(root)
      });
      btnGroup.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.title);
      btnGroup.SetGravity(GravityFlags.CenterHorizontal);
      btnGroup.Orientation=Orientation.Horizontal;

      if (m_Model.CanAcquirePhoto) {
        // A width of 0 with weight 1 splits the row equally among the buttons present. For
        // example, with photo and audio enabled, each takes half the row minus its 4 dp side
        // margins.
        var btn = btnGroup.AppendView(Gui.AttachmentBtn(ctx, Resource.Drawable.ic_photo, Resource.Id.btn_photo,
          btnGroup.Layout(0, ViewGroup.LayoutParams.WrapContent)));
        btn.LinLayoutParams().SetMargins(dp1, dp2, dp1, dp2);
        btn.LinLayoutParams().Weight = 1F;
        btn.Text = m_Model.LabelPhoto;
        btn.Click += (s, a) => m_Model.ActionAcquirePhoto();
      }

      if (m_Model.CanAcquireVideo) {
        var btn = btnGroup.AppendView(Gui.AttachmentBtn(ctx, Resource.Drawable.ic_video, Resource.Id.btn_video,
          btnGroup.Layout(0, ViewGroup.LayoutParams.WrapContent)));
        btn.LinLayoutParams().SetMargins(dp1, dp2, dp1, dp2);
        btn.LinLayoutParams().Weight = 1F;
        btn.Text = m_Model.LabelVideo;
        btn.Click += (s, a) => m_Model.ActionAcquireVideo();
      }

      if (m_Model.CanAcquireAudio) {

        var btn = btnGroup.AppendView(Gui.AttachmentBtn(ctx, Resource.Drawable.ic_audio, Resource.Id.btn_audio,
          btnGroup.Layout(0, ViewGroup.LayoutParams.WrapContent)));
        btn.LinLayoutParams().SetMargins(dp1, dp2, dp1, dp2);
        btn.LinLayoutParams().Weight = 1F;
        btn.Text = m_Model.LabelAudio;
        btn.Click += (s, a) => m_Model.ActionAcquireAudio();
      }

      int dp10 = ctx.dp(20);
      var instructions = root.AppendView(
        new TextView(ctx) {Id = Resource.Id.text, LayoutParameters = ViewExtn.FillWrap(root)});
      instructions.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.group_btns);
      instructions.SetTextSize(ComplexUnitType.Dip, 20F);
      instructions.SetTextColor(Gui.Theme.DarkGrey);
      instructions.SetPadding(dp10);

      var list = root.AppendView(new ListView(ctx) {
        Id = Resource.Id.list,
        LayoutParameters = ViewExtn.FillFill(root)
      });
      // A second AddRule with the same verb replaces the anchor set by the first, so the list ends
      // up below the instruction text. It is also held above the bottom bar so the two never
      // overlap.
      list.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.group_btns);
      list.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.text);
      list.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_bottom_bar);
      // A transparent cache colour hint and a disabled scrolling cache keep the background visible
      // behind the rows while scrolling, instead of a solid fill.
      list.CacheColorHint = new Color(0, 0, 0, 0);
      list.ScrollingCacheEnabled = false;
      list.SetBackgroundDrawable(null);
      list.DividerHeight = 0;
      list.Adapter = new ListAdapter(ctx, m_Model);
      // Taps are resolved through the model's indexer, and rows that do not implement
      // IMobileAttachmentRow are ignored.
      list.ItemClick += (s, a) => {
        var acar = m_Model[a.Position] as IMobileAttachmentRow;
        if (acar != null)
          acar.ActionView();
      };
      return root;
    }

    protected override void UpdateUI(View view, bool progressOnly) {
      // Progress-only updates leave the instructions and the list untouched.
      if (progressOnly)
        return;

      var ctx = Activity;
      var instructions = view.GetViewById<TextView>(Resource.Id.text);
      // Null or empty instructions set the text view to Gone, so it takes no space.
      instructions.Visibility = String.IsNullOrEmpty(m_Model.AddAttachmentsInstructions) ? ViewStates.Gone : ViewStates.Visible;
      instructions.Text = m_Model.AddAttachmentsInstructions;
      var list = view.GetViewById<ListView>(Resource.Id.list);
      // Each full update builds a new adapter, and with it a new BitmapCache, so the list picks up
      // attachments that were added or removed.
      list.UpdateAdapter(new ListAdapter(ctx, m_Model));
    }

    class ListAdapter : ModelListAdapter<EditAttachmentsViewModel> {
      /// <summary>
      /// Serves the thumbnail bitmaps for this adapter instance, looked up from each row's FileUrl
      /// and ThumbnailData.
      /// </summary>
      readonly BitmapCache m_BMCache;

      public ListAdapter(Android.Content.Context ctx, EditAttachmentsViewModel model) : base(ctx, model) {
        m_BMCache = new BitmapCache();
      }

      /// <summary>
      /// Only MobileAttachmentRow entries are supported; any other row type throws a Java
      /// exception. RecycleView either reuses convertView or builds a new row with
      /// CreateAttachmentRow. The thumbnail and the remove button's tag are then rebound to the
      /// current row.
      /// </summary>
      public override View GetView(int position, View convertView, ViewGroup parent) {
        var amr = m_Model[position] as MobileAttachmentRow;
        if (null != amr) {
          var ret = RecycleView(convertView, amr, Resource.Id.listitem, CreateAttachmentRow);
          var imgThumb = ret.GetViewById<ImageView>(Resource.Id.img_thumb);
          imgThumb.SetImageBitmap(m_BMCache.Get(amr.FileUrl, amr.ThumbnailData));
          var btnRemove = ret.GetViewById<Button>(Resource.Id.btn_remove);
          // The remove handler is attached only once, when the row view is created, so the row it
          // acts on travels in the Tag. Rebinding the Tag here makes a recycled view remove the
          // attachment it now shows.
          btnRemove.Tag = new JavaObjRef<MobileAttachmentRow>(amr);
          return ret;
        }
        throw new Exception("Unknown row type provided in board nav view");
      }

      /// <summary>
      /// Builds one list row: an 80 dp square thumbnail on the leading side and a red remove button
      /// on the trailing side, both centred vertically. GetView looks these up by the ids img_thumb
      /// and btn_remove.
      /// </summary>
      static View CreateAttachmentRow(Android.Content.Context ctx, IMobileAttachmentRow row, int rootId,
        AbsListView.LayoutParams layoutParams) {
        int dp2 = ctx.dp(2);
        var root = new RelativeLayout(ctx) {
          Id = rootId,
          LayoutParameters = layoutParams
        };
        root.SetBackgroundDrawable(null);
        root.SetPadding(dp2);

        int dp80 = (int) ctx.dp(80F);
        int dp5 = ctx.dp(5);

        //add the thumbnail
        int dp20 = ctx.dp(20);
        ImageView imgThumb = root.AppendView(new ImageView(ctx) {
          Id = Resource.Id.img_thumb, LayoutParameters = root.Layout(dp80, dp80)
        });
        imgThumb.RelLayoutParams().AddRule(row.RTL ? LayoutRules.AlignParentRight : LayoutRules.AlignParentLeft);
        imgThumb.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
        imgThumb.RelLayoutParams().SetMargins(dp20, dp5, dp5, dp5);

        //add the delete button
        int dp20b = ctx.dp(20);
        float radBtn = ctx.dp(22F);
        var btnRemove = root.AppendView(Gui.RedBtn(ctx, radBtn, row.RTL, Resource.Id.btn_remove,
          ViewExtn.WrapWrap(root)));
        btnRemove.RelLayoutParams().AddRule(
          row.RTL ? LayoutRules.AlignParentLeft : LayoutRules.AlignParentRight);
        btnRemove.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
        btnRemove.RelLayoutParams().SetMargins(dp20b);
        // A focusable button inside a list row would take focus from the row and stop the
        // ListView's ItemClick from firing.
        btnRemove.Focusable = false;
        btnRemove.Text = row.LabelRemove;
        btnRemove.Click += (s, a) => {
          // The handler reads the row from the clicked button's Tag rather than capturing one, so
          // it always acts on whichever row GetView last bound.
          var amr = (JavaObjRef<MobileAttachmentRow>)((Button)s).Tag;
          amr.Value.ActionRemove();
        };
        return root;
      }
    }
  }

}
