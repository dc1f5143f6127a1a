/*
 * Builds a profile screen: a vertical layout with a nav bar above a list whose rows come from the
 * ProfileViewModel. The nested adapter looks at each model row and renders it either as a header
 * (title, thumbnail, change-photo button and completeness bar) or as a field row. Field rows are
 * completable items with a rich-text "name: value" line. Tapping a field row runs its
 * DefaultAction; header rows only react through their own photo button. UpdateUI does nothing on
 * progress-only updates and otherwise gives the list a fresh adapter over the same model.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Peltadex.Mobile.Transaction;
using MobileBullet;

namespace com.syvedor.mobile1
{
    public class ProfileView : ViewBase<ProfileViewModel>
    {
        protected override View CreateUI(Context ctx)
        {
            var retval = new LinearLayout(ctx)
            {
                LayoutParameters = ViewExtn.FillFill()
            };
            retval.Orientation = Orientation.Vertical;

            retval.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel,
                Resource.Id.elem_nav_bar, retval.FillWrap()));

            var lv = retval.AppendView(new ListView(ctx)
            {
                Id = Resource.Id.list,
                LayoutParameters = retval.FillFill()
            });
            // The transparent cache colour hint and the disabled scrolling cache let the custom
            // background stay visible while the list scrolls, instead of being painted over with a
            // solid cache colour.
            lv.SetBackgroundDrawable(Gui.Bkgd(ctx));
            lv.Selector = Gui.NullSelector();
            lv.CacheColorHint = new Color(0, 0, 0, 0);
            lv.ScrollingCacheEnabled = false;
            lv.DividerHeight = 0;
            lv.Adapter = new ListAdapter(ctx, m_Model);
            // The cast filters out header rows, so a tap on the header row does nothing here.
            lv.ItemClick += (s, a) =>
                {
                    var pfr = m_Model[a.Position] as IProfileFieldRow;
                    if (pfr != null) pfr.DefaultAction();
                };

            return retval;
        }

        protected override void UpdateUI(View view, bool progressOnly)
        {
            if (progressOnly) return;

            var a = Activity;

            var lv = view.GetViewById<ListView>(Resource.Id.list);
            // Builds a new adapter over the same model rather than changing the old one, so every
            // row is rebuilt from current model state.
            lv.UpdateAdapter(new ListAdapter(a, m_Model));
        }

        /// <summary>
        /// Maps model rows to views by their runtime interface and owns a BitmapCache used to
        /// decode header thumbnails.
        /// </summary>
        class ListAdapter : ModelListAdapter<ProfileViewModel>, IDisposable
        {
            readonly BitmapCache m_BMCache;

            public ListAdapter(Context ctx, ProfileViewModel model) : base(ctx, model)
            {
                m_BMCache = new BitmapCache();
            }

            #region IDisposable members

            /// <summary>
            /// Implemented explicitly, so it runs only through an IDisposable reference. It
            /// disposes the base adapter first and then the bitmap cache this adapter created.
            /// </summary>
            void IDisposable.Dispose()
            {
                base.Dispose();
                m_BMCache.Dispose();
            }

            #endregion

            #region ListView

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var hr = m_Model[position] as IProfileHeaderRow;
                if (hr != null)
                {
                    // header row
                    var retval = RecycleView(convertView, hr, Resource.Id.listitem_header,
                         CreateProfileHeaderRow);

                    var titleTv = retval.GetViewById<TextView>(Resource.Id.title);
                    titleTv.Text = hr.ProfileTitle;
                    var imageView = retval.GetViewById<ImageView>(Resource.Id.img_profile);
                    bool useDefault = true;
                    // An empty thumbnail skips decoding. A Java exception while decoding is logged
                    // and the placeholder image is used instead, so a bad image does not break the
                    // row.
                    try
                    {
                        if (hr.Thumbnail.Length > 0)
                        {
                            imageView.SetImageBitmap(m_BMCache.Get("0", hr.Thumbnail));
                            useDefault = false;
                        }
                    }
                    catch (Java.Lang.Exception ex)
                    {
                        this.Exception("Failed to decode profile image thumbnail", ex);
                        useDefault = true;
                    }
                    if (useDefault)
                    {
                        imageView.SetImageResource(Resource.Drawable.ic_default_profile_pic);
                    }

                    var btn = retval.GetViewById<Button>(Resource.Id.btn_profile);
                    // Invisible, unlike Gone, keeps the button's space in the layout.
                    btn.Visibility = (hr.EditPhotoButtonVisible) ? ViewStates.Visible : ViewStates.Invisible;
                    btn.Text = hr.ChangePhotoButtonText;

                    retval.GetViewById<TextView>(Resource.Id.bar_graph_text).Text = hr.CompletenessText;
                    // The model gives completeness as a percentage and the bar expects a fraction.
                    // For example, 75 becomes 0.75.
                    retval.GetViewById<BarGraph>(Resource.Id.bar_graph).Fraction
                        = hr.ProfileCompleteness * 0.01f;

                    return retval;
                }

                var pfr = m_Model[position] as IProfileFieldRow;
                if (pfr != null)
                {
                    int hozPadding = ViewExtn.dp(8, m_ctx);
                    int vertPadding = ViewExtn.dp(8, m_ctx);

                    // A recycled view is reused only if it carries the field-row id; otherwise a
                    // new item is built. The layout params (-1, -2) mean match-parent width and
                    // wrap-content height.
                    View retval = (convertView != null && convertView.Id == Resource.Id.listitem) ? convertView :
                        Gui.CompletableListItem(m_ctx, Gui.CompletableListItemParts.ProfileFieldItem,
                        hozPadding, vertPadding, pfr.RTL, Resource.Id.listitem,
                        new Android.Widget.AbsListView.LayoutParams(-1, -2));

                    Gui.SetCompletableListItemState(retval, pfr.Completed);
                    var tb = retval.GetViewById<TextView>(Resource.Id.text_btn);
                    tb.Text = pfr.ActionHintText;

                    // RTL rows put the value first and the colon before the bold name. With name
                    // "Age" and value "30", RTL gives "<span>30 <b>:Age</b></span>" and LTR gives
                    // "<span><b>Age:</b> 30</span>".
                    string t = String.Format(pfr.RTL ?
                        "<span>{1} <b>:{0}</b></span>" :
                        "<span><b>{0}:</b> {1}</span>", pfr.FieldName, pfr.FieldValue);
                    var tv = retval.GetViewById<TextView>(Resource.Id.text);
                    tv.SetText(Html.FromHtml(t), TextView.BufferType.Spannable);

                    return retval;
                }

                // Any row that is neither a header nor a field row ends list rendering with an
                // exception.
                throw new Java.Lang.Exception("Unknown row type provided in board nav view");
            }

            /// <summary>
            /// Factory passed to RecycleView for header rows. It builds a red title strip at the
            /// top, then a 64dp image at the left under it with 10dp margins. The photo button sits
            /// right of the image, aligned to its bottom edge, and the completeness graph runs full
            /// width below the image.
            /// </summary>
            RelativeLayout CreateProfileHeaderRow(Context ctx,
                IProfileHeaderRow row, int rootId, AbsListView.LayoutParams layoutParams)
            {
                int marginLeft = ViewExtn.dp(20, ctx);
                int margins = ViewExtn.dp(8, ctx);

                var root = new RelativeLayout(ctx)
                {
                    Id = rootId,
                    LayoutParameters = layoutParams,
                };
                root.SetBackgroundDrawable(null);

                var title = root.AppendView(new TextView(ctx)
                {
                    Id = Resource.Id.title,
                    LayoutParameters = root.FillWrap()
                });
                title.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
                title.Gravity = GravityFlags.CenterVertical;
                title.SetBackgroundDrawable(Gui.Bkgd(ctx, Gui.BkgdParts.FlatColour, Gui.Theme.Red));
                title.SetTextSize(Android.Util.ComplexUnitType.Sp, 22);
                title.SetTextColor(Gui.Theme.White);
                title.SetPadding(marginLeft, margins, margins, margins);

                var imageView = root.AppendView(new ImageView(ctx)
                {
                    Id = Resource.Id.img_profile,
                    LayoutParameters = root.WrapWrap(),
                });
                imageView.LayoutParameters.Width = (int)ViewExtn.dp(64f, ctx);
                imageView.LayoutParameters.Height = (int)ViewExtn.dp(64f, ctx);

                imageView.RelLayoutParams().SetMargins(
                    (int)ViewExtn.dp(10f, ctx));
                imageView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.title);
                imageView.RelLayoutParams().AddRule(LayoutRules.AlignParentLeft);

                var textMarginRight = ViewExtn.dp(20f, ctx);
                var buttonPadding = ViewExtn.dp(30, ctx);
                var btn = root.AppendView(Gui.RedBtn(ctx, textMarginRight, m_Model.RTL,
                    Resource.Id.btn_profile, root.WrapWrap()));
                btn.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.img_profile);
                btn.RelLayoutParams().AddRule(LayoutRules.AlignBottom, Resource.Id.img_profile);
                btn.Gravity = GravityFlags.Center;
                btn.SetPadding(buttonPadding, 0, buttonPadding, 0);
                // The handler captures the row given when the view was created, not any row that
                // later reuses this view.
                btn.Click += (s, a) => row.ActionAddPhoto();

                var textPadding = ViewExtn.dp(10, ctx);
                var textPadding2 = ViewExtn.dp(20, ctx);
                var rhsViews = root.AppendView(Gui.ProfileGraph(ctx, m_Model.RTL,
                    Resource.Id.elem_profile_completeness, root.FillWrap()));
                rhsViews.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.img_profile);
                rhsViews.RelLayoutParams().AddRule(LayoutRules.AlignParentLeft);
                rhsViews.SetPadding(textPadding2, textPadding, textPadding2, textPadding);
                return root;
            }

            #endregion
        }
    }
}
