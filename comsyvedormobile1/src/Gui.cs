/*
 * Builds the app's Android view trees in code and keeps them in step with model objects. Each
 * widget factory creates a layout of child views with fixed resource ids, sized from ctx.dp values
 * and coloured from one shared scheme. For the nav bar and the bottom bar, a parts-based builder
 * creates the requested children. A model-based overload calls that builder, hooks click, text and
 * focus events to model actions, and then calls the matching Set...State method, which later model
 * changes run again. The Set...State methods find children by those ids, so they expect a view
 * built by the matching builder with the same parts, while the drawable helpers at the end supply
 * the selectors, layered backgrounds and tints the builders share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Java.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using com.syvedor.mobile1;
using Android.Text;
using Peltadex.Mobile;
using MobileBullet;
using Peltadex.Mobile.Droid;
using System.Globalization;

namespace com.syvedor.mobile1
{
    public static class Gui
    {
        /// <summary>
        /// Shorthands for layout parameter sizes used throughout: Wrap sizes a view to its content,
        /// Fill (FillParent, the same value as MatchParent) stretches it to its parent.
        /// </summary>
        public const int Wrap = ViewGroup.LayoutParams.WrapContent;
        public const int Fill = ViewGroup.LayoutParams.FillParent;

        // In MonoForAndroid, there is an inherent assumption that your code
        // is disposing the objects that need disposing. For instance, behind the scenes,
        // the BitmapDrawable is holding onto an android bitmap. So your typical innocent
        // looking code below ends up leaking bitmap memory. One way to fix for bitmap stuff
        // is to use a cache. 
        private static BitmapDrawable m_CachedBkgdNavBar=null;

        //
        // Colour

        public static Color ToColor(RGB rgb)
        {
            // Forces full opacity: alpha is always 255, so an RGB value never yields a translucent
            // colour.
            return Color.Argb(255, rgb.R, rgb.G, rgb.B);
        }

        /// <summary>
        /// Shared palette read by every builder here; it is handed Color.Argb as its constructor
        /// argument, and members such as Red, White and DarkGrey are used directly as Android Color
        /// values.
        /// </summary>
        public static readonly ColourScheme<Color> Theme = new ColourScheme<Color>(Color.Argb);

        // 
        // Widgets and views

        [Flags]
        public enum BtnParts
        {
            /// <summary>
            /// Bit flags meant to be combined; Default is zero and is what the flag tests in
            /// StandardBtn compare against, so a part is on when its bit survives the AND.
            /// </summary>
            Default = 0,
            TextShadow = 1 << 0,
            FwdArrow = 1 << 1,
            BackArrow = 1 << 2,
        };

        /// <summary>
        /// Builds a themed button: a pressed/normal background selector tinted with baseColour,
        /// fixed padding, text sized in raw pixels, and optional shadow and arrow parts. With
        /// minHeight null, both minimum sizes are twice the text height, e.g. textHeightPx 30 gives
        /// a minimum of 60 by 60.
        /// </summary>
        public static Button StandardBtn(Context ctx, BtnParts parts, Color textColour, Color baseColour,
            float textHeightPx, int? minHeight, bool rtl, int id, ViewGroup.LayoutParams layoutParams)
        {
            // Alpha 128 makes the shadow half-transparent black; it is only applied when
            // TextShadow is requested.
            Color shadowColour = Color.Argb(128, 0, 0, 0);
            float shadowRadiusPx = ctx.dp(1f);
            float shadowDxPx = ctx.dp(0f);
            float shadowDyPx = ctx.dp(2f);

            int padLRpx = ctx.dp(16);
            int padTBpx = ctx.dp(8);

            var button = new Button(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            button.SetBackgroundDrawable(StandardBtnSelector(ctx,baseColour));
            button.SetPadding(padLRpx, padTBpx, padLRpx, padTBpx);
            button.SetMinimumWidth((int)(textHeightPx*2));
            button.SetMinimumHeight(minHeight??(int)(textHeightPx*2));
            // ComplexUnitType.Px means textHeightPx is used as given, with no further scaling by
            // the platform.
            button.SetTextSize(ComplexUnitType.Px, textHeightPx);
            // The text colour comes from a state list, so the label darkens automatically when the
            // button is disabled.
            button.SetTextColor(StandardBtnColours(textColour));
            if ((parts & BtnParts.TextShadow) != BtnParts.Default) {
                button.SetShadowLayer(shadowRadiusPx,shadowDxPx,shadowDyPx,shadowColour);
            }
            // The back arrow follows reading direction: in right-to-left mode the right-pointing
            // icon goes in the left compound slot, otherwise the left-pointing icon goes in the
            // right slot. SetCompoundDrawables draws each drawable at its current bounds, so the
            // icon must be sized before it is passed in.
            if ((parts & BtnParts.BackArrow) != BtnParts.Default) {
                var img = rtl ?
                    ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).ScaleY(textHeightPx) :
                    ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).ScaleY(textHeightPx);
                // Tint multiplies the icon's channels by the text colour, so the arrow matches the
                // label.
                img.SetColorFilter(Tint(textColour));
                button.SetCompoundDrawables(rtl?img:null, null, rtl?null:img, null);
            }
            // Uses the same slots as the back arrow with the icons swapped; if both arrow flags
            // are set, this later call replaces the back arrow, so only the forward arrow shows.
            if ((parts & BtnParts.FwdArrow) != BtnParts.Default) {
                var img = rtl ?
                    ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).ScaleY(textHeightPx) :
                    ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).ScaleY(textHeightPx);
                img.SetColorFilter(Tint(textColour));
                button.SetCompoundDrawables(rtl?img:null, null, rtl?null:img, null);
            }
            return button;
        }

        /// <summary>
        /// Preset for the main call-to-action: shadowed white text on the theme red, with no
        /// arrows.
        /// </summary>
        public static Button RedBtn(Context ctx, float textHeightPx, int? minHeight, bool rtl, int id, ViewGroup.LayoutParams layoutParams)
        {
            return Gui.StandardBtn(ctx, BtnParts.TextShadow, Gui.Theme.White, Gui.Theme.Red, textHeightPx,
                minHeight, rtl, id, layoutParams);
        }

        /// <summary>
        /// Passing null as minHeight makes StandardBtn fall back to twice the text height.
        /// </summary>
        public static Button RedBtn(Context ctx, float textHeightPx, bool rtl, int id, ViewGroup.LayoutParams layoutParams)
        {
            return RedBtn(ctx, textHeightPx, null, rtl, id, layoutParams);
        }

        /// <summary>
        /// Home screen entry button: shadowed white text plus a forward arrow on the caller's
        /// colour, with a larger minimum height than the default.
        /// </summary>
        public static Button HomeViewBtn(Context ctx, Color baseColour, bool rtl, int id, ViewGroup.LayoutParams layoutParams)
        {
            int minHeightPx = (int)ctx.dp(56f);
            float textHeightPx = ctx.dp(22f);
            return Gui.StandardBtn(ctx, BtnParts.TextShadow | BtnParts.FwdArrow, Gui.Theme.White, baseColour,
                textHeightPx, minHeightPx, rtl, id, layoutParams);
        }

        /// <summary>
        /// Bits chosen to build a nav bar. NavBar(ctx, model, ...) casts NavBarSubModel.Part
        /// straight to this type, and an enum cast keeps the numeric value, so each bit here must
        /// equal the model flag of the same meaning. QuickNavBtns is a mask, not a single part: a
        /// test against it is true when any of the four quick buttons is present.
        /// </summary>
        [Flags]
        public enum NavBarParts
        {
            None = 0,
            BackBtn = 1 << 0,
            ToDosBtn = 1 << 1,
            ActivityBtn = 1 << 2,
            MessagesBtn = 1 << 3,
            NotificationsBtn = 1 << 4,
            MenuBtn = 1 << 5,
            StatusBar = 1 << 6,
            QuickNavBtns = ToDosBtn | ActivityBtn | MessagesBtn | NotificationsBtn,
            TitleIcon = 1 << 7,
            TitleText = 1 << 8,
        }

        /// <summary>
        /// Builds a vertical LinearLayout: a fixed-height RelativeLayout bar holding the optional
        /// back button, title icon, title text, centred quick-nav group and right-aligned menu
        /// button, then an optional full-width status button below it. Each child gets a fixed
        /// resource id, which the model overload and SetNavBarState use to find it later. No events
        /// are hooked here.
        /// </summary>
        public static View NavBar(Context ctx, NavBarParts parts, bool rtl, int id,
            ViewGroup.LayoutParams layoutParams)
        {
            // Height of the back button and the quick buttons; icons inside them are scaled from
            // it, e.g. the back arrow and menu icon use 60 percent of it.
            int btnHeightPx = (int)ctx.dp(36f);

            // A vertical Linear Layout
            var view = new LinearLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            // After the first call, every nav bar receives the same cached drawable instance.
            view.SetBackgroundDrawable(BkgdNavBar());
            view.Orientation = Orientation.Vertical;

            // The navbar proper
            int navbarpx = (int)ctx.dp(50f);
            var bar = view.AppendView(new RelativeLayout(ctx) {
                LayoutParameters = view.Layout(Fill, navbarpx)
            });
            // Clears any default background so only the outer layout's background shows through
            // the bar.
            bar.SetBackgroundDrawable(null);

            //
            // Back button

            if ((parts & NavBarParts.BackBtn)!=0) {
                // Padding
                int padLpx = ctx.dp(3);
                int padRpx = ctx.dp(3);
                int padTpx = ctx.dp(0);
                int arrowLpx = rtl ? ctx.dp(10) : ctx.dp(0);
                int arrowRpx = rtl ? ctx.dp(0) : ctx.dp(10);
                int arrowTpx = ctx.dp(0);
                int arrowBpx = ctx.dp(0);
                // Mutate gives this view its own copy of the resource drawable's state, so scaling
                // it does not change other users of the same resource.
                var arrow = rtl
                    ? ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).Mutate().ScaleY(btnHeightPx*.6f)
                    : ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).Mutate().ScaleY(btnHeightPx*.6f);
                // The back button's layout size is taken from the background's bounds after
                // scaling, so the button is exactly as large as its artwork.
                var bkgd = BackBtnSelector(ctx, Theme.Red, rtl)
                    .Mutate().ScaleY(btnHeightPx);
                var button = bar.AppendView(new Button(ctx) {
                    Id = Resource.Id.btn_back,
                    LayoutParameters = bar.Layout(bkgd.Bounds.Width(), bkgd.Bounds.Height())
                });
                // Pinned to the left edge and centred vertically; later siblings anchor to
                // btn_back by id.
                button.RelLayoutParams().AddRule(LayoutRules.AlignParentLeft);
                button.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
                button.RelLayoutParams().SetMargins(padLpx, padTpx, padRpx, padTpx);
                button.SetBackgroundDrawable(bkgd);
                // The arrow sits in the left slot in right-to-left mode and the right slot
                // otherwise, and the 10-unit horizontal padding goes on that same side.
                button.SetCompoundDrawables(rtl?arrow:null, null, rtl?null:arrow, null);
                button.CompoundDrawablePadding = arrowBpx;
                button.SetPadding(arrowLpx, arrowTpx, arrowRpx, arrowTpx);
                button.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            }

            //
            // Title icon
            
            if ((parts & NavBarParts.TitleIcon)!=0) {
                int logoHpx = ctx.dp(10); // the distance from left
                int logoBpx = ctx.dp(0);
                int logoVpx = ctx.dp(2);
                int logoDpx = (int)ctx.dp(36f);
                var logo = bar.AppendView(new ImageView(ctx) {
                    Id = Resource.Id.img_icon,
                    LayoutParameters = bar.Layout(logoDpx, logoDpx)
                });
                // Anchored after the back button by id; RelativeLayout resolves these rules when
                // measuring, so the order in which siblings are appended does not matter.
                logo.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.btn_back);
                logo.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
                logo.RelLayoutParams().SetMargins(logoHpx, logoVpx, logoBpx, logoVpx);
                logo.SetImageResource(Resource.Drawable.logo);
            }

            //
            // Title text

            if ((parts & NavBarParts.TitleText)!=0) {
                int titleHpx = ctx.dp(10); // the distance from left
                int titleBpx = ctx.dp(0);
                int titleVpx = ctx.dp(0);
                var title = bar.AppendView(new TextView(ctx) {
                    Id = Resource.Id.title,
                    LayoutParameters = bar.WrapWrap()
                });
                // Chained after the icon, so back button, icon and title run in that order from
                // the left.
                title.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.img_icon);
                title.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
                title.RelLayoutParams().SetMargins(titleHpx, titleVpx, titleBpx, titleVpx);
                // Unlike the buttons, the title size is given in Dip units and left to the
                // platform to scale.
                title.SetTextSize(ComplexUnitType.Dip, 20);
                title.Typeface = Typeface.DefaultBold;
                title.SetTextColor(Theme.White);
                title.SetSingleLine(true);
            }

            //
            // 'Quick button' group

            if ((parts & NavBarParts.QuickNavBtns)!=0)
            {
                int btnLRMargin = ctx.dp(8);
                int btnTBMargin = ctx.dp(2);
                int btnLRPadding = ctx.dp(2);
                int btnTBPadding = ctx.dp(2);
                int groupLRMargin = ctx.dp(8);
                int groupTBMargin = ctx.dp(0);
                var btns = bar.AppendView(new LinearLayout(ctx) {
                    Id = Resource.Id.group_quicknav_btns,
                    LayoutParameters = bar.WrapWrap(),
                });
                // Centred in the bar independently of the side buttons; its margins keep it off
                // the bar's edges.
                btns.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
                btns.RelLayoutParams().AddRule(LayoutRules.CenterHorizontal);
                btns.RelLayoutParams().SetMargins(groupLRMargin, groupTBMargin, groupLRMargin, groupTBMargin);
                btns.Orientation = Orientation.Horizontal;
                // Builds one quick-nav button: a radial glow background that appears only when
                // pressed or selected, a square white-tinted icon in the left slot, and badge
                // settings for the overlay text that SetNavBarState later fills with counts. A new
                // glow selector is made on each call, so the buttons do not share drawable state.
                Func<int, int, Button> makeQuickNavBtn = (iconRes, btnid) => {
                    var bkgd = GlowButtonSelector(Gui.Theme.Red, btnHeightPx);
                    var img = ctx.Resources.GetDrawable(iconRes).Scale(btnHeightPx, btnHeightPx);
                    img.SetColorFilter(Gui.Tint(Gui.Theme.White));

                    var btn = new ButtonWithOverlay(ctx) {
                        Id = btnid,
                        LayoutParameters = btns.WrapWrap()
                    };
                    btn.LinLayoutParams().SetMargins(btnLRMargin, btnTBMargin, btnLRMargin, btnTBMargin);
                    btn.OverlayBorderColor = Gui.Theme.Transparent;
                    btn.OverlayBkgdColor = Gui.Theme.Red;
                    btn.OverlayTextColor = Gui.Theme.White;
                    btn.OverlayTextSizePx = ctx.dp(12f);
                    btn.OverlayPosition = new PointF(-.55f, -.55f);

                    btn.SetPadding(btnLRPadding, btnTBPadding, btnLRPadding, btnTBPadding);
                    btn.SetCompoundDrawables(img, null, null, null);
                    btn.SetBackgroundDrawable(bkgd);
                    return btn;
                };
                // Buttons are appended in a fixed order (to-dos, activity, messages,
                // notifications), and only those whose bit is set are created.
                if ((parts & NavBarParts.ToDosBtn)!=0) {
                    btns.AppendView(makeQuickNavBtn(Resource.Drawable.ic_todo, Resource.Id.btn_todos));
                }
                if ((parts & NavBarParts.ActivityBtn)!=0) {
                    btns.AppendView(makeQuickNavBtn(Resource.Drawable.ic_todo, Resource.Id.btn_activity));
                }
                if ((parts & NavBarParts.MessagesBtn)!=0) {
                    btns.AppendView(makeQuickNavBtn(Resource.Drawable.ic_mail, Resource.Id.btn_messages));
                }
                if ((parts & NavBarParts.NotificationsBtn)!=0) {
                    btns.AppendView(makeQuickNavBtn(Resource.Drawable.ic_notification, Resource.Id.btn_notifications));
                }
            }

            //
            // 'Menu button'

            if ((parts & NavBarParts.MenuBtn)!=0)
            {
                int btnDpx = (int)ctx.dp(36f);
                // The overflow icon uses the same 60 percent of button height as the back arrow.
                var icon = ctx.Resources.GetDrawable(Resource.Drawable.ic_menu_overflow).Mutate().ScaleY(btnHeightPx*.6f);
                var btn = bar.AppendView(new ImageButton(ctx) {
                    Id = Resource.Id.btn_menu,
                    LayoutParameters = bar.Layout(btnDpx, btnDpx)
                });
                btn.RelLayoutParams().AddRule(LayoutRules.AlignParentRight);
                btn.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
                btn.SetBackgroundDrawable(null);
                btn.SetImageDrawable(icon);
            }

            //
            // Status bar

            if ((parts & NavBarParts.StatusBar)!=0)
            {
                // The value named pad is passed to RedBtn as the text height; single-line mode is
                // then switched off so long status text wraps within the minimum height.
                float pad = ctx.dp(12f);
                int statusBarMinHpx = (int)ctx.dp(36f);
                var sb = view.AppendView(
                    RedBtn(ctx, pad, rtl, Resource.Id.btn_status, view.Layout(Fill, Wrap))
                );
                sb.SetMinHeight(statusBarMinHpx);
                sb.SetSingleLine(false);
                sb.Gravity = GravityFlags.Center;
            }

            return view;
        }

        /// <summary>
        /// Builds the nav bar from model.Parts and model.RTL, then connects each created control to
        /// its model action by id. Handlers are attached only for parts that exist, because the
        /// lookups target children the parts-based builder created. It ends with SetNavBarState so
        /// visibility, counts and text match the model before the view is shown.
        /// </summary>
        public static View NavBar(Context ctx, NavBarSubModel model, int id, ViewGroup.LayoutParams layoutParams)
        {
            var parts = model.Parts;
            // The cast reinterprets the model's flag value as NavBarParts bit for bit.
            var view = NavBar(ctx, (NavBarParts)parts, model.RTL, id, layoutParams);

            if ((parts & NavBarSubModel.Part.BackBtn)!=0) {
                Button backBtn = view.GetViewById<Button>(Resource.Id.btn_back);
                backBtn.Click += (s,a) => { model.ActionBackButton(); };
            }

            if ((parts & NavBarSubModel.Part.TitleText)!=0) {
                view.GetViewById<TextView>(Resource.Id.title).Text = model.TitleText;
            }

            if ((parts & NavBarSubModel.Part.ToDosBtn)!=0) {
                ButtonWithOverlay btn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_todos);
                btn.Click += (s,a) => { model.ActionToDoButton(); };
            }

            if ((parts & NavBarSubModel.Part.ActivityBtn)!=0) {
                ButtonWithOverlay btn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_activity);
                btn.Click += (s,a) => { model.ActionActivityButton(); };
            }
            if ((parts & NavBarSubModel.Part.MessagesBtn)!=0) {
                ButtonWithOverlay btn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_messages);
                btn.Click += (s,a) => { model.ActionMessagesButton(); };
            }
            if ((parts & NavBarSubModel.Part.NotificationsBtn)!=0) {
                ButtonWithOverlay btn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_notifications);
                btn.Click += (s,a) => { model.ActionNotificationButton(); };
            }

            if ((parts & NavBarSubModel.Part.MenuBtn)!=0) {
                ImageButton btn = view.GetViewById<ImageButton>(Resource.Id.btn_menu);
                btn.Click += (s,a) => { model.ActionMenuButton(); };
            }

            if ((parts & NavBarSubModel.Part.StatusBar)!=0)
            {
                var bar = view.GetViewById<Button>(Resource.Id.btn_status);
                bar.Click += (s,a) => { model.ActionStatusBar(); };
                // Keeps the status button in step with later model changes: it is shown only while
                // HasStatusBar is true, and its text is refreshed each time the event fires.
                model.StatusBarChanged += (s,a) => {
                    bar.Visibility = model.HasStatusBar?ViewStates.Visible:ViewStates.Gone;
                    bar.Text = model.StatusBarText;
                };
            }

            // Initial sync; callers can repeat it at any time with the same view and model.
            SetNavBarState(view, model);

            return view;
        }

        /// <summary>
        /// Applies the model to an existing nav bar. For each part that was built, the Visibility
        /// mask picks Visible or Gone, and the four quick buttons also get their badge text.
        /// Example: with all quick buttons built and Visibility holding only MessagesBtn, the group
        /// is Visible because the mask test finds one of its four bits, the messages button is
        /// Visible and the other three are Gone. Throws ArgumentNullException for a null view or
        /// model.
        /// </summary>
        public static void SetNavBarState(View view, NavBarSubModel model)
        {
            if (view==null) { throw new ArgumentNullException("view"); }
            if (model==null) { throw new ArgumentNullException("model"); }

            // parts says which children exist and may be looked up; visibility says which of them
            // to show, so a visibility bit without the matching part has no effect.
            var parts = model.Parts;
            var visibility = model.Visibility;

            // Back button
            if ((parts & NavBarSubModel.Part.BackBtn)!=0) {
                var button = view.GetViewById<Button>(Resource.Id.btn_back);
                button.Visibility = (visibility & NavBarSubModel.Part.BackBtn)!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Title icon
            if ((parts & NavBarSubModel.Part.TitleIcon)!=0) {
                var icon = view.GetViewById<ImageView>(Resource.Id.img_icon);
                icon.Visibility = (visibility & NavBarSubModel.Part.TitleIcon)!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Title text
            if ((parts & NavBarSubModel.Part.TitleText)!=0) {
                var title = view.GetViewById<TextView>(Resource.Id.title);
                title.Visibility = (visibility & NavBarSubModel.Part.TitleText)!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // 'Quick button' group
            if ((parts & NavBarSubModel.Part.QuickNavBtns)!=0)
            {
                var btns = view.GetViewById<View>(Resource.Id.group_quicknav_btns);
                btns.Visibility = (visibility & NavBarSubModel.Part.QuickNavBtns)!=0?ViewStates.Visible:ViewStates.Gone;
            }
            
            // 'ToDo' button
            if ((parts & NavBarSubModel.Part.ToDosBtn)!=0) {
                // Counts are formatted with the current culture; only zero counts as empty, so any
                // other value, including a negative one, is shown on the badge.
                int todoCount = model.ToDoCount;
                var todoBtn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_todos);
                todoBtn.Visibility = (visibility & NavBarSubModel.Part.ToDosBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                todoBtn.OverlayText = todoCount!=0?todoCount.ToString(CultureInfo.CurrentCulture):null; // null for no number on button
            }

            // 'Activity' button
            if ((parts & NavBarSubModel.Part.ActivityBtn)!=0) {
                int actCount = model.ActivityCount;
                var actBtn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_activity);
                actBtn.Visibility = (visibility & NavBarSubModel.Part.ActivityBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                actBtn.OverlayText = actCount!=0?actCount.ToString(CultureInfo.CurrentCulture):null; // null for no number on button
            }

            // 'Messages' button
            if ((parts & NavBarSubModel.Part.MessagesBtn)!=0) {
                int unreadConversationCount = model.UnreadConversationCount;
                var messagesBtn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_messages);
                messagesBtn.Visibility = (visibility & NavBarSubModel.Part.MessagesBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                messagesBtn.OverlayText = unreadConversationCount!=0?unreadConversationCount.ToString(CultureInfo.CurrentCulture):null; // null for no number on button
            }

            // 'Notifications' button
            if ((parts & NavBarSubModel.Part.NotificationsBtn)!=0) {
                int unreadNotificationsCount = model.UnreadNotificationsCount;
                var notificationsBtn = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_notifications);
                notificationsBtn.Visibility = (visibility & NavBarSubModel.Part.NotificationsBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                notificationsBtn.OverlayText = unreadNotificationsCount!=0?unreadNotificationsCount.ToString(CultureInfo.CurrentCulture):null; // null for no number on button
            }

            // 'Menu' button
            if ((parts & NavBarSubModel.Part.MenuBtn)!=0) {
                var btn = view.GetViewById<ImageButton>(Resource.Id.btn_menu);
                btn.Visibility = (visibility & NavBarSubModel.Part.MenuBtn)!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Status bar
            if ((parts & NavBarSubModel.Part.StatusBar)!=0)
            {
                var statusBar = view.GetViewById<Button>(Resource.Id.btn_status);
                statusBar.Visibility = (visibility & NavBarSubModel.Part.StatusBar)!=0?ViewStates.Visible:ViewStates.Gone;
                // Status text is set here as well as in the StatusBarChanged handler, so a full
                // state sync also restores it.
                statusBar.Text = model.StatusBarText;
            }
        }

        /// <summary>
        /// Builds the bottom bar as a RelativeLayout with two strips: a response bar (check mark,
        /// status text, next button) and, above it, a comment bar (attach button, multi-line text
        /// field, send button). Every child is created whatever the parts are; parts only sets the
        /// starting visibility. Left and right placement is mirrored when rtl is true.
        /// </summary>
        public static View BottomBar(Context ctx, BottomBarSubModel.Part parts, bool rtl,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            int touchableEdgePaddingPx = ctx.dp(8); // buffer space that still responds to touch out to the edge
            int iconEdgePaddingPx = ctx.dp(6); // the visital padding between an icon and the edge of a bar
            float iconSizePx = ctx.dp(20f); // size of the small icons in the response bar
            // Icon plus padding on both sides; e.g. if iconSizePx were 40 and iconEdgePaddingPx
            // 12, the diameter would be 40 + 2*12 = 64. It sizes the check mark and, through
            // commentBarMinHpx and attachDiameter, the comment controls.
            int iconDiameterPx = (int)(iconSizePx + 2 * iconEdgePaddingPx);

            // The screen size class decides the comment field height and the attach icon size
            // below.
            var screenSize = DroidUtil.ScreenSize(ctx);

            var view = new RelativeLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            // With AfterDescendants the root takes focus only when none of its children want it,
            // and it is focusable in touch mode too, so focus has somewhere to go other than the
            // comment field, whose focus state decides whether hint text is shown.
            view.DescendantFocusability = DescendantFocusability.AfterDescendants;
            view.FocusableInTouchMode = true;
            view.Focusable = true;

            // Response bar, contains checkmark, next button and status text
            int responseBarPadding = ctx.dp(4);
            var responseBar = view.AppendView(new RelativeLayout(ctx) {
                Id = Resource.Id.elem_response_bar,
                LayoutParameters = view.FillWrap(),
            });
            // Only the starting visibility; SetBottomBarState sets it again from the model's
            // Visibility mask.
            responseBar.Visibility = ((parts & BottomBarSubModel.Part.ResponseBar)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            responseBar.SetBackgroundDrawable(BkgdBar(ctx));
            responseBar.SetPadding(touchableEdgePaddingPx);

            // Check mark sized to the full icon diameter and tinted green; Mutate keeps the tint
            // on this copy only.
            var imgCheck = ctx.Resources.GetDrawable(Resource.Drawable.ic_check)
                .Mutate().ScaleY(iconDiameterPx);
            imgCheck.SetColorFilter(Gui.Tint(Theme.Green));
            var check = responseBar.AppendView(new ImageView(ctx) {
                Id = Resource.Id.img_check,
                LayoutParameters = responseBar.Layout(iconDiameterPx, iconDiameterPx),
            });
            check.Visibility = ((parts & BottomBarSubModel.Part.CheckMark)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            // The check mark takes the leading edge and the next button the trailing edge; the
            // status text is stretched between them by its two anchors.
            check.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentRight:LayoutRules.AlignParentLeft);
            check.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
            check.SetBackgroundDrawable(null);
            check.SetImageDrawable(imgCheck);
            check.SetPadding(responseBarPadding);

            var imgNext = rtl
                ? ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).Mutate().ScaleY(iconSizePx)
                : ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).Mutate().ScaleY(iconSizePx);

            int nextArrowPad = ctx.dp(4);
            // The next button reuses the red button preset with the icon size as its text height,
            // and the arrow added afterwards points toward the trailing edge.
            var next = responseBar.AppendView(
                Gui.RedBtn(ctx, iconSizePx, rtl, Resource.Id.btn_next, responseBar.WrapWrap())
            );
            next.Visibility = ((parts & BottomBarSubModel.Part.NextBtn)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            next.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentLeft:LayoutRules.AlignParentRight);
            next.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
            next.SetCompoundDrawables(rtl?imgNext:null, null, rtl?null:imgNext, null);
            next.CompoundDrawablePadding = nextArrowPad;

            var status = responseBar.AppendView(new TextView(ctx) {
                Id = Resource.Id.text_status,
                LayoutParameters = responseBar.FillWrap(),
            });
            status.Visibility = ((parts & BottomBarSubModel.Part.ResponseText)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            // Anchored between btn_next and img_check; with rtl the LeftOf and RightOf rules swap
            // so the text stays between them.
            status.RelLayoutParams().AddRule(rtl?LayoutRules.RightOf:LayoutRules.LeftOf, Resource.Id.btn_next);
            status.RelLayoutParams().AddRule(rtl?LayoutRules.LeftOf:LayoutRules.RightOf, Resource.Id.img_check);
            status.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
            status.RelLayoutParams().SetMargins(ctx.dp(4), 0, ctx.dp(4), 0);
            status.SetTextSize(ComplexUnitType.Dip, 16f);
            status.SetTextColor(Theme.Black);

            // Comment bar, contains an attachments button, a textfield and a send button
            int commentAttachHmargin = ctx.dp(4);
            int commentSendHmargin = ctx.dp(4);
            // Minimum height of the comment field: three icon diameters on large screens, one and
            // a half otherwise. The multiplication happens before the integer division, e.g. a
            // diameter of 65 gives 195/2 = 97.
            int commentBarMinHpx = screenSize==Android.Content.Res.ScreenLayout.SizeLarge?iconDiameterPx*3:iconDiameterPx*3/2;

            var commentBar = view.AppendView(new RelativeLayout(ctx) {
                Id = Resource.Id.elem_comment_bar,
                LayoutParameters = view.FillWrap(),
            });
            // Written as the inverse test of the other parts with the same outcome: Gone when
            // CommentBar is absent.
            commentBar.Visibility = ((parts & BottomBarSubModel.Part.CommentBar)==0)?ViewStates.Gone:ViewStates.Visible;
            // Stacked directly above the response bar.
            commentBar.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_response_bar);
            commentBar.SetBackgroundDrawable(BkgdBar(ctx));
            commentBar.SetPadding(touchableEdgePaddingPx);

            // Large screens get an attach icon of two diameters, others one; its glow radius below
            // is half of this value.
            var attachDiameter = screenSize==Android.Content.Res.ScreenLayout.SizeLarge?iconDiameterPx*2:iconDiameterPx;
            var imgAttach = ctx.Resources.GetDrawable(Resource.Drawable.ic_paperclip)
                .Mutate().ScaleY(attachDiameter);

            imgAttach.SetColorFilter(Tint(Theme.Red));
            var attach = commentBar.AppendView(new ButtonWithOverlay(ctx) {
                Id = Resource.Id.btn_attach,
                LayoutParameters = commentBar.WrapWrap()
            });
            attach.Visibility = ((parts & BottomBarSubModel.Part.AttachmentsBtn)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            attach.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentRight:LayoutRules.AlignParentLeft);
            // Attach and send align to the bottom of the comment field, which is appended later;
            // RelativeLayout resolves ids when measuring, so the forward reference works, and both
            // buttons stay level with the field's bottom edge as it grows.
            attach.RelLayoutParams().AddRule(LayoutRules.AlignBottom, Resource.Id.text_comment);
            attach.SetBackgroundDrawable(GlowButtonSelector(Theme.Red, attachDiameter*.5f));
            attach.SetCompoundDrawables(imgAttach, null, null, null);
            attach.SetPadding(commentAttachHmargin);
            // Badge settings for the attachment count that SetBottomBarState writes as overlay
            // text.
            attach.OverlayBorderColor = Theme.DarkGrey;
            attach.OverlayBkgdColor = Theme.Red;
            attach.OverlayTextColor = Theme.White;
            attach.OverlayTextSizePx = ctx.dp(12f);
            attach.OverlayPosition = new PointF(-.55f, -.55f);

            var send = commentBar.AppendView(
                Gui.RedBtn(ctx, iconSizePx, rtl, Resource.Id.btn_send, commentBar.WrapWrap())
            );
            send.Visibility = ((parts & BottomBarSubModel.Part.SendBtn)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            send.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentLeft:LayoutRules.AlignParentRight);
            send.RelLayoutParams().AddRule(LayoutRules.AlignBottom, Resource.Id.text_comment);

            var commentText = commentBar.AppendView(new EditTextEx(ctx) {
                Id = Resource.Id.text_comment,
                LayoutParameters = commentBar.FillWrap(),
            });
            commentText.Visibility = ((parts & BottomBarSubModel.Part.CommentText)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            // The field fills the space between the send and attach buttons, with rtl swapping
            // which side each is on.
            commentText.RelLayoutParams().AddRule(rtl?LayoutRules.RightOf:LayoutRules.LeftOf, Resource.Id.btn_send);
            commentText.RelLayoutParams().AddRule(rtl?LayoutRules.LeftOf:LayoutRules.RightOf, Resource.Id.btn_attach);
            commentText.RelLayoutParams().SetMargins(commentAttachHmargin, 0, commentSendHmargin, 0);
            // Text starts at the field's top-left corner, and the field can grow up to the line
            // limit set below.
            commentText.Gravity = GravityFlags.Left|GravityFlags.Top;
            commentText.SetMinimumHeight(commentBarMinHpx);
            commentText.SetMaxLines(5); // handles Vertical scroll
            commentText.SetBackgroundResource(Resource.Drawable.textfield);

            return view;
        }

        /// <summary>
        /// Builds the bottom bar from the model's parts and direction, then ties controls to the
        /// model: clicks call model actions, typing updates the comment text, and focus and
        /// visibility changes run SetBottomBarState again. It finishes with one SetBottomBarState
        /// call so the first frame matches the model.
        /// </summary>
        public static View BottomBar(Context ctx, BottomBarSubModel model,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            var parts = model.Parts;
            var view = BottomBar(ctx, parts, model.RTL, id, layoutParams);

            if ((parts & BottomBarSubModel.Part.NextBtn)!=0) {
                Button next = view.GetViewById<Button>(Resource.Id.btn_next);
                next.Click += (s,a) => { model.ActionNext(); };
            }

            if ((parts & BottomBarSubModel.Part.AttachmentsBtn)!=0) {
                ButtonWithOverlay attach = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_attach);
                attach.Click += (s,a) => { model.ActionAttach(); };
            }

            if ((parts & BottomBarSubModel.Part.SendBtn)!=0) {
                Button send = view.GetViewById<Button>(Resource.Id.btn_send);
                // The edit is closed out before the model acts: the editing flag is cleared and
                // the soft keyboard hidden, then ActionSend runs. If FindViewById returns null,
                // only ActionSend runs.
                send.Click += (s,a) => {
                    // the user pressed send, so reset the editing flag
                    var commentText = view.FindViewById<EditTextEx>(Resource.Id.text_comment);
                    if (commentText!=null)
                    {
                        commentText.EditingInProgress = false;
                        DroidUtil.InputMethodService(ctx).HideSoftInputFromWindow(commentText.WindowToken,0);
                    }
                    model.ActionSend();
                };
            }

            if ((parts & BottomBarSubModel.Part.CommentText)!=0) {
                var commentText = view.GetViewById<EditTextEx>(Resource.Id.text_comment);
                // The containing model's change events are suspended while an edit is in progress;
                // the flag follows a.InProgress both on and off.
                commentText.Editing += (s,a) => { model.ContainingModel.SuspendModelChangedEvents = a.InProgress; };
                // Focus decides whether the hint or the real comment text is shown, so each focus
                // change refreshes the whole bar.
                commentText.FocusChange += (s,a) => {
                    SetBottomBarState(view, model);
                };
                commentText.TextChanged += (s,a) => {
                    // Skips changes caused by placing hint text in the field, so the hint is never
                    // stored as the user's comment.
                    if (s is EditTextEx && ((EditTextEx)s).IsHintText) { return; }
                    model.SetCommentTextReturningIsModified(a.Text.ToString());

                    // updateCommentText:false stops this refresh from setting the field's text
                    // again, which would raise TextChanged from inside its own handler;
                    // visibility, labels and SendButtonEnabled are still re-read after each
                    // change.
                    SetBottomBarState(view, model, updateCommentText:false);
                };
            }

            // Any later visibility change in the model reapplies the full state to this view.
            model.VisibilityChanged += (s,a) => {
                SetBottomBarState(view, model);
            };
            SetBottomBarState(view, model);

            return view;
        }

        /// <summary>
        /// Applies the model to a bottom bar built by BottomBar: visibility for each built part
        /// from the Visibility mask, plus status text, button labels, the attachment badge, send
        /// enablement and, unless updateCommentText is false, the comment field's text. Throws
        /// ArgumentNullException for a null view or model.
        /// </summary>
        public static void SetBottomBarState(View view, BottomBarSubModel model, bool updateCommentText = true)
        {
            if (view==null) { throw new ArgumentNullException("view"); }
            if (model==null) { throw new ArgumentNullException("model"); }

            var parts = model.Parts;
            var visibility = model.Visibility;

            // Only parts requested at build time are touched; the others stay Gone, as BottomBar
            // left them.
            if ((parts & (BottomBarSubModel.Part.ResponseBar))!=0) {
                var responseBar = view.GetViewById<View>(Resource.Id.elem_response_bar);
                responseBar.Visibility = (visibility & (BottomBarSubModel.Part.ResponseBar))!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Response bar checkmark
            if ((parts & BottomBarSubModel.Part.CheckMark)!=0)
            {
                var check = view.GetViewById<ImageView>(Resource.Id.img_check);
                check.Visibility = (visibility & BottomBarSubModel.Part.CheckMark)!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Response bar status text
            if ((parts & BottomBarSubModel.Part.ResponseText)!=0)
            {
                var status = view.GetViewById<TextView>(Resource.Id.text_status);
                status.Visibility = (visibility & BottomBarSubModel.Part.ResponseText)!=0?ViewStates.Visible:ViewStates.Gone;
                status.Text = model.ResponseBarText;
            }

            // Response bar next button
            if ((parts & BottomBarSubModel.Part.NextBtn)!=0)
            {
                var next = view.GetViewById<Button>(Resource.Id.btn_next);
                next.Visibility = (visibility & BottomBarSubModel.Part.NextBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                next.Text = model.LabelNext;
            }

            // Comment bar parent
            if ((parts & (BottomBarSubModel.Part.CommentBar))!=0)
            {
                var commentBar = view.GetViewById<View>(Resource.Id.elem_comment_bar);
                commentBar.Visibility = (visibility & (BottomBarSubModel.Part.CommentBar))!=0?ViewStates.Visible:ViewStates.Gone;
            }

            // Comment attach button
            if ((parts & BottomBarSubModel.Part.AttachmentsBtn)!=0)
            {
                int attachmentCount = model.AttachmentCount;
                var attach = view.GetViewById<ButtonWithOverlay>(Resource.Id.btn_attach);
                attach.Visibility = (visibility & BottomBarSubModel.Part.AttachmentsBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                attach.OverlayText = attachmentCount!=0?attachmentCount.ToString(CultureInfo.CurrentCulture):null; // null for no number on button
            }

            // Comment editing text field
            if ((parts & BottomBarSubModel.Part.CommentText)!=0)
            {
                var commentText = view.GetViewById<EditTextEx>(Resource.Id.text_comment);
                commentText.Visibility = (visibility & BottomBarSubModel.Part.CommentText)!=0?ViewStates.Visible:ViewStates.Gone;
                if (updateCommentText) {
                    // Hint shows only when the model asks for it and the field is not focused.
                    // Example: ShowCommentBarHintText true and no focus writes the hint in light
                    // grey with IsHintText set; once the field gains focus the same call writes
                    // CommentBarText in black.
                    bool showingHint = model.ShowCommentBarHintText && !commentText.HasFocus;
                    string txt = (showingHint) ? model.CommentBarHintText : model.CommentBarText;
                    // IsHintText is set before the text is written, so any TextChanged raised by
                    // that write already sees the new flag and ignores hint text.
                    commentText.IsHintText = showingHint;
                    commentText.SetTextColor(showingHint?Theme.LightGrey:Theme.Black);

                    commentText.SetTextPreservingCursor(txt);
                }
            }

            // Comment editing send button
            if ((parts & BottomBarSubModel.Part.SendBtn)!=0)
            {
                var send = view.GetViewById<Button>(Resource.Id.btn_send);
                send.Visibility = (visibility & BottomBarSubModel.Part.SendBtn)!=0?ViewStates.Visible:ViewStates.Gone;
                // Enabled state also changes the label colour, through the state list from
                // StandardBtnColours.
                send.Enabled = model.SendButtonEnabled;
                send.Text = model.LabelSend;
            }
        }

        /// <summary>
        /// A single-line title strip: white text of fixed Dip size on the theme red.
        /// </summary>
        public static View ViewTitle(Context ctx, string titleText,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            int titleVpx = (int)ctx.dp(4);
            int titleHpx = (int)ctx.dp(12);

            var title = new TextView(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            title.SetBackgroundColor(Theme.Red);
            title.SetPadding(titleHpx, titleVpx, titleVpx, titleVpx);
            title.SetTextSize(ComplexUnitType.Dip, 22f);
            title.SetTextColor(Theme.White);
            title.SetSingleLine(true);
            title.Text = titleText;
            return title;
        }

        /// <summary>
        /// Creates a WebViewEx with zoom off and JavaScript and automatic image loading on, and
        /// routes navigation and load events to the model. Every URL load is handed to
        /// model.HandleLinkNavigation and the delegate returns true; page-finished calls
        /// WebViewHasFinishedLoading.
        /// </summary>
        public static View WebView(Context ctx, ModelBaseWithWebView model,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            var view = new WebViewEx(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.Settings.SetSupportZoom(false);
            view.Settings.BuiltInZoomControls = false;
            view.Settings.LightTouchEnabled = true;
            view.Settings.LoadsImagesAutomatically = true;
            view.Settings.JavaScriptEnabled = true;

            view.SetWebViewClient(new WVClient {
                OverrideUrlLoad = (url) => { model.HandleLinkNavigation(url); return true; },
                PageFinished = () => { model.WebViewHasFinishedLoading(); }
            });

            // Stores the scroll offset divided by the current zoom scale rather than in screen
            // pixels; e.g. ScrollY 300 at Scale 1.5 stores 200.
            view.ScrollChanged += (s,a) => {
                float x = view.ScrollX / view.Scale;
                float y = view.ScrollY / view.Scale;
                model.ScrollPosition = new Vector2(x,y);
            };

            return view;
        }


        /// <summary>
        /// A vertical pair: a caption TextView (bar_graph_text) above a BarGraph (bar_graph) that
        /// fills the width, with text, bar and track colours from the caller.
        /// </summary>
        public static View ProfileGraph(Context ctx, Color textColour, Color barColour, Color trackColour, bool rtl,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            var view = new LinearLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.Orientation = Orientation.Vertical;

            var text = view.AppendView(new TextView(ctx) {
                Id = Resource.Id.bar_graph_text,
                LayoutParameters = view.WrapWrap(),
            });
            text.SetTextColor(textColour);

            var graph = view.AppendView(new BarGraph(ctx) {
                RTL = rtl,
                Id = Resource.Id.bar_graph,
                LayoutParameters = view.FillWrap(),
            });
            graph.ForeColor = barColour;
            graph.BkgdColor = trackColour;

            return view;
        }

        /// <summary>
        /// Default colours: dark grey text and track with a red bar.
        /// </summary>
        public static View ProfileGraph(Context ctx, bool rtl, int id, ViewGroup.LayoutParams layoutParams)
        {
            return ProfileGraph(ctx, Theme.DarkGrey, Theme.Red, Theme.DarkGrey, rtl, id, layoutParams);
        }

        /// <summary>
        /// Single parts plus presets; SingleLine is a layout switch rather than a view, and each
        /// preset combines it with the parts that list type shows.
        /// </summary>
        [Flags]
        public enum CompletableListItemParts
        {
            CheckMark = 1<<0,
            Text = 1<<1,
            CountText = 1<<2,
            CornerArrow = 1<<3,
            CornerText = 1<<4,
            SingleLine = 1<<5,
            ToDoItem = Text|CornerArrow|SingleLine,
            ActivityItem = Text|CountText|CornerArrow|SingleLine,
            QuestionItem = CheckMark|Text|CountText|CornerArrow|SingleLine,
            ProfileFieldItem = CheckMark|Text|CornerArrow|CornerText,
            ProfileSummaryItem = Text|SingleLine,
        }

        /// <summary>
        /// Builds a list row whose children are all created up front and shown or hidden by parts:
        /// an inset group with a pressed/selected background, a check mark with a divider, a corner
        /// arrow with optional corner text, a count and the body text. Ids inside the row are
        /// fixed, so SetCompletableListItemState can recolour them later. padLRMargin and
        /// padTBMargin inset the group from the row's edges.
        /// </summary>
        public static RelativeLayout CompletableListItem(Context ctx, CompletableListItemParts parts, int padLRMargin, int padTBMargin, bool rtl,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            int itemMinHight = (int)ctx.dp(42f);
            int checkHwh = (int)ctx.dp(40f);
            int arrowHwh = (int)ctx.dp(12f);
            float fontSize = ctx.dp(10f);
            float countsz = ctx.dp(20f);
            bool singleLineButton = (parts & CompletableListItemParts.SingleLine)!=0;

            int cornerMargins = ctx.dp(2);
            int countHideRightPaddingWhenTextONLY = ctx.dp(8); // exists but invisible padding when count is not visible
            int arrowPaddingPaddingWhenTextOnly = ctx.dp(8);

            var view = new RelativeLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.SetMinimumHeight(itemMinHight);
            view.SetBackgroundDrawable(null);

            // Background: When any touch type event occurs (including dragging) use the dark drawable
            var bkgdLight = ctx.Resources.GetDrawable(Resource.Drawable.bkgd_bevel).Mutate();
            // Both bevel drawables are mutated so the tint applied later by
            // SetCompletableListItemState affects only this row, not other users of the same
            // resources.
            var bkgdDark = ctx.Resources.GetDrawable(Resource.Drawable.bkgd_bevel_inverted).Mutate();
            
            // Group which contains everything and has the nice background
            var group = view.AppendView(new RelativeLayout(ctx) {
                Id = Resource.Id.group_pad,
                LayoutParameters = view.FillFill()
            });
            group.RelLayoutParams().SetMargins(padLRMargin, padTBMargin, padLRMargin, padTBMargin);
            group.RelLayoutParams().AddRule(LayoutRules.CenterInParent);
            // Order matters: a StateListDrawable uses the first entry whose states match, so
            // pressed and selected come before the catch-all light entry.
            group.SetBackgroundDrawable(Selector(new[]{
                new StatePair(bkgdDark, Android.Resource.Attribute.StatePressed),
                new StatePair(bkgdDark, Android.Resource.Attribute.StateSelected),
                new StatePair(bkgdLight),
            }));

            // Check:
            // This is the drawing that says "this task is done" etc
            // It's a voluntary feedback feature
            var imgCheck = ctx.Resources.GetDrawable(Resource.Drawable.ic_check).Mutate();
            var check = group.AppendView(new ImageView(ctx) {
                Id = Resource.Id.img_check,
                LayoutParameters = group.Layout(checkHwh, checkHwh),
            });
            check.Visibility = ((parts & CompletableListItemParts.CheckMark)!=0)?ViewStates.Visible:ViewStates.Gone;
            // In single-line rows the check is centred vertically; in multi-line rows it stays at
            // the top while the text grows.
            check.RelLayoutParams().AddRule(singleLineButton?LayoutRules.CenterVertical:LayoutRules.AlignParentTop);
            check.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentRight:LayoutRules.AlignParentLeft);
            check.SetAdjustViewBounds(true);
            check.SetImageDrawable(imgCheck);
            check.SetPadding(arrowPaddingPaddingWhenTextOnly);

            // Divider
            var dividerColor = Color.Argb(32,0,0,0);
            // A line one pixel wide filling the group's height beside the check mark, shown only
            // with CheckMark; the body text anchors to it rather than to the check.
            var divider = group.AppendView(new ImageView(ctx) {
                Id = Resource.Id.divider1,
                LayoutParameters = group.Layout(1, Fill),
            });
            divider.Visibility = ((parts & CompletableListItemParts.CheckMark)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            divider.RelLayoutParams().AddRule(rtl?LayoutRules.LeftOf:LayoutRules.RightOf, Resource.Id.img_check);
            divider.RelLayoutParams().AddRule(LayoutRules.AlignBottom, Resource.Id.img_check);
            // These 2-pixel margins are raw values, not passed through ctx.dp like the other
            // sizes.
            divider.RelLayoutParams().SetMargins(0, 2, 0, 2);
            divider.SetBackgroundColor(dividerColor);

            // Corner Arrow
            var imgArrow = ctx.Resources.GetDrawable(
                rtl?Resource.Drawable.ic_bottom_left_corner_arrow:Resource.Drawable.ic_bottom_right_corner_arrow)
                .Mutate();
            var arrow = group.AppendView(new ImageView(ctx) {
                Id = Resource.Id.img_arrow,
                LayoutParameters = group.Layout(arrowHwh, arrowHwh),
            });
            arrow.Visibility = ((parts & CompletableListItemParts.CornerArrow)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            arrow.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
            arrow.RelLayoutParams().AddRule(rtl?LayoutRules.AlignParentLeft:LayoutRules.AlignParentRight);
            arrow.SetImageDrawable(imgArrow);
            arrow.SetPadding(cornerMargins);

            // Corner Button
            var btn = group.AppendView(new TextView(ctx) {
                Id = Resource.Id.text_btn,
                LayoutParameters = group.WrapWrap(),
            });
            btn.Visibility = ((parts & CompletableListItemParts.CornerText)!=0)?ViewStates.Visible:ViewStates.Gone;
            btn.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
            btn.RelLayoutParams().AddRule(rtl?LayoutRules.RightOf:LayoutRules.LeftOf, Resource.Id.img_arrow);
            // If the arrow anchor cannot be found for layout, the corner text aligns to the
            // parent's edge instead.
            btn.RelLayoutParams().AlignWithParent = true;
            btn.SetTextSize(ComplexUnitType.Px, fontSize);
            btn.SetPadding(0, 0, 0, cornerMargins);

            // Count
            // This is the letters that indicate the length of the list, not always visible
            var count = group.AppendView(new TextView(ctx) {
                Id = Resource.Id.text_count,
                LayoutParameters = group.WrapWrap(),
            });
            // The count sits before the corner arrow and the body text ends where the count
            // begins, so a wider count leaves less room for the body.
            count.Visibility = ((parts & CompletableListItemParts.CountText)!=0)
                ?ViewStates.Visible:ViewStates.Gone;
            count.RelLayoutParams().AddRule(rtl?LayoutRules.RightOf:LayoutRules.LeftOf, Resource.Id.img_arrow);
            count.SetMinimumHeight(itemMinHight);
            count.Gravity = GravityFlags.CenterVertical | (rtl?GravityFlags.Left:GravityFlags.Right);
            count.SetTextSize(ComplexUnitType.Px, countsz);
            count.SetPadding(countHideRightPaddingWhenTextONLY, 0, countHideRightPaddingWhenTextONLY, 0);
            count.SetSingleLine(true);

            // Body
            var text = group.AppendView(new TextView(ctx) {
                Id = Resource.Id.text,
                LayoutParameters = group.FillWrap(),
            });
            // The body runs from the divider to the count; with rtl, the LeftOf and RightOf rules
            // swap.
            text.RelLayoutParams().AddRule(rtl?LayoutRules.LeftOf:LayoutRules.RightOf, Resource.Id.divider1);
            text.RelLayoutParams().AddRule(rtl?LayoutRules.RightOf:LayoutRules.LeftOf, Resource.Id.text_count);
            text.RelLayoutParams().AddRule(LayoutRules.CenterVertical);
            text.SetMinimumHeight(itemMinHight);
            text.Gravity = GravityFlags.CenterVertical | (rtl?GravityFlags.Right:GravityFlags.Left);
            text.SetTextSize(ComplexUnitType.Px, countsz);
            text.SetPadding(countHideRightPaddingWhenTextONLY, 0, countHideRightPaddingWhenTextONLY, 0);
            // Long text is cut with an ellipsis at the end; wrapping is allowed only when
            // SingleLine is absent.
            text.Ellipsize = TextUtils.TruncateAt.End;
            text.SetSingleLine(singleLineButton);

            return view;
        }

        /// <summary>
        /// Recolours a row built by CompletableListItem for the done or not-done state: tints the
        /// group background, check and corner arrow through Tint, and sets corner, count and body
        /// text colours from the theme. It reads children by their fixed ids and throws
        /// ArgumentNullException only for a null view.
        /// </summary>
        public static void SetCompletableListItemState(View view, bool complete)
        {
            if (view == null) { throw new ArgumentNullException("view"); }

            // Match background
            var group = view.GetViewById<RelativeLayout>(Resource.Id.group_pad);
            group.Background.SetColorFilter(Tint(Theme.CompletableListItemBkgd(complete)));

            // Check mark part
            var check = view.GetViewById<ImageView>(Resource.Id.img_check);
            check.Drawable.SetColorFilter(Tint(Theme.CompletableListItemCheckColour(complete)));

            // Corner text and arrow part
            var arrowIndicator = view.GetViewById<ImageView>(Resource.Id.img_arrow);
            arrowIndicator.Drawable.SetColorFilter(Tint(Theme.CompletableListItemCornerArrowColour(complete)));
            var cornerText = view.GetViewById<TextView>(Resource.Id.text_btn);
            cornerText.SetTextColor(Theme.CompletableListItemCornerArrowColour(complete));

            // Count text display
            var count = view.GetViewById<TextView>(Resource.Id.text_count);
            count.SetTextColor(Theme.CompletableListItemTextColour(complete));

            // Body text
            var text = view.GetViewById<TextView>(Resource.Id.text);
            text.SetTextColor(Theme.CompletableListItemTextColour(complete));
        }


        [Flags]
        public enum MessageListItemParts
        {
            ProfilePic = 1<<0,
            Title = 1<<1,
            Date = 1<<2,
            Body = 1<<3,
            All = ProfilePic | Title | Date | Body,
        }

        /// <summary>
        /// Builds a message row: an optional profile picture at the top-left, the author title
        /// beside it, the date below the title and a preview body below the date. The whole row
        /// turns NavGrey when focused, pressed or selected.
        /// </summary>
        public static RelativeLayout MessageListItem(Context ctx, MessageListItemParts parts, int id, ViewGroup.LayoutParams layoutParams)
        {
            int itemMinHight = (int)ctx.dp(60f);
            int padding = ctx.dp(8);

            var view = new RelativeLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams
            };
            view.SetBackgroundDrawable(ListItemSelector(Theme.LightGrey, Theme.NavGrey));
            view.SetGravity(GravityFlags.CenterVertical);
            view.SetMinimumHeight(itemMinHight);
            view.SetPadding(padding);

            if ((parts & MessageListItemParts.ProfilePic)!=0)
            {
                // Contact Pic
                // The spacing between the top of the profile pic View and the top of the parent
                int contactPicVExtent = ctx.dp(2);
                int contactPicDiam = (int)ctx.dp(50f);
                var picture = view.AppendView(new ImageViewEx(ctx) {
                    Id = Resource.Id.img_profile,
                    LayoutParameters = view.Layout(contactPicDiam, contactPicDiam),
                });
                picture.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
                picture.RelLayoutParams().AddRule(LayoutRules.AlignParentLeft);
                picture.RelLayoutParams().SetMargins(contactPicVExtent);
            }

            // Title
            if ((parts & MessageListItemParts.Title)!=0) {
                int titleFontSize = ctx.dp(16);
                var title = view.AppendView(new TextView(ctx) {
                    Id = Resource.Id.text_author,
                    LayoutParameters = view.WrapWrap(),
                });
                title.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
                title.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.img_profile);
                title.SetTextSize(ComplexUnitType.Px, titleFontSize);
                title.SetTextColor(Theme.Black);
            }

            // Timesince
            if ((parts & MessageListItemParts.Date)!=0) {
                int dateFontSize = ctx.dp(12);
                var date = view.AppendView(new TextView(ctx) {
                    Id = Resource.Id.text_date,
                    LayoutParameters = view.WrapWrap(),
                });
                date.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.img_profile);
                // Date and body form a chain under the title: text_date below text_author,
                // text_body below text_date.
                date.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.text_author);
                date.SetTextSize(ComplexUnitType.Px, dateFontSize);
                date.SetTextColor(Theme.Black);
            }

            // Message preview text
            if ((parts & MessageListItemParts.Body)!=0) {
                int bodyFontSize = ctx.dp(16);
                var body = view.AppendView(new TextView(ctx) {
                    Id = Resource.Id.text_body,
                    LayoutParameters = view.FillWrap(),
                });
                body.RelLayoutParams().AddRule(LayoutRules.RightOf, Resource.Id.img_profile);
                body.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.text_date);
                body.SetTextSize(ComplexUnitType.Px, bodyFontSize);
                body.SetTextColor(Theme.Black);
            }

            return view;
        }

        [Flags]
        public enum LoadingWidgetParts
        {
            Progress = 1<<0,
            ProgressLarge = 1<<1,
            All = Progress,
        }

        /// <summary>
        /// Builds a horizontal holder with an indeterminate spinner when Progress is set;
        /// ProgressLarge only switches the spinner style, so on its own it adds nothing.
        /// </summary>
        public static LinearLayout LoadingWidget(Context ctx, LoadingWidgetParts parts,
            int id, ViewGroup.LayoutParams layoutParams)
        {
            var view = new LinearLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.Orientation = Orientation.Horizontal;
            view.SetBackgroundDrawable(null);

            if ((parts & LoadingWidgetParts.Progress)!=0)
            {
                int progressMargin = ctx.dp(20);
                // The third constructor argument is the style attribute: the normal progress style
                // when ProgressLarge is set, the small one otherwise.
                int progressStyle = ((parts & LoadingWidgetParts.ProgressLarge)!=0)
                    ?Android.Resource.Attribute.ProgressBarStyle
                    :Android.Resource.Attribute.ProgressBarStyleSmall;
                var circle = view.AppendView(new ProgressBar(ctx, null, progressStyle) {
                    Id = Resource.Id.progress_loading,
                    LayoutParameters = view.WrapWrap(),
                });
                circle.LinLayoutParams().SetMargins(progressMargin);
                circle.Indeterminate = true;
            }

            return view;
        }

        /// <summary>
        /// A holder that centres one large, inverse-style indeterminate spinner for covering a
        /// whole screen.
        /// </summary>
        public static View FullScreenLoadingWidget(Context ctx,
            int id, ViewGroup.LayoutParams layoutParams)
        {

            var view = new LinearLayout(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.Orientation = Orientation.Vertical;
            view.SetGravity(GravityFlags.Center);
            view.SetBackgroundDrawable(null);

            var circle = view.AppendView(new ProgressBar(ctx, null, Android.Resource.Attribute.ProgressBarStyleLargeInverse){
                Id = Resource.Id.progress_full_screen,
                LayoutParameters = view.WrapWrap(),
            });
            circle.Indeterminate = true;

            return view;
        }

        /// <summary>
        /// Builds a pop-over callout: a title at the top and, below it, a light-grey bevel panel
        /// holding a message text and a list. Both text and list are top-aligned in the panel, so
        /// they occupy the same space, and the text starts Gone. Its position is set afterwards
        /// with SetQuickNavPopOver.
        /// </summary>
        public static CalloutBox QuickNavPopOver(Context ctx, int id, ViewGroup.LayoutParams layoutParams)
        {
            float cornerRadius = ctx.dp(5f);
            int titleMargin = ctx.dp(10);
            int outerMargin = ctx.dp(10);
            int listMargin = ctx.dp(3);

            var view = new CalloutBox(ctx) {
                Id = id,
                LayoutParameters = layoutParams,
            };
            view.CornerRadii = new PointF(cornerRadius,cornerRadius);
            view.OverlayColour = Theme.Transparent;
            view.Clickable = true;

            var title = view.AppendView(new TextView(ctx) {
                Id = Resource.Id.title,
                LayoutParameters = view.WrapWrap(),
            });
            title.RelLayoutParams().AddRule(LayoutRules.CenterHorizontal);
            title.RelLayoutParams().SetMargins(titleMargin, titleMargin, titleMargin, 0);
            title.SetTextColor(Theme.White);
            title.SetTextSize(ComplexUnitType.Dip, 20);

            var bkgd = ctx.Resources.GetDrawable(Resource.Drawable.bkgd_bevel).Mutate();
            bkgd.SetColorFilter(Tint(Theme.LightGrey));
            var bevel = view.AppendView(new RelativeLayout(ctx) {
                LayoutParameters = view.FillFill(),
            });
            bevel.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.title);
            bevel.RelLayoutParams().SetMargins(outerMargin);
            bevel.SetBackgroundDrawable(bkgd);

            int textMargin = ctx.dp(10);
            var text = bevel.AppendView(new TextView(ctx) {
                Id = Resource.Id.text,
                LayoutParameters = bevel.FillWrap(),
            });
            text.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
            text.RelLayoutParams().AddRule(LayoutRules.CenterHorizontal);
            text.RelLayoutParams().SetMargins(textMargin);
            text.Gravity = GravityFlags.CenterHorizontal;
            text.SetTextColor(Theme.DarkGrey);
            text.SetTextSize(ComplexUnitType.Dip, 16f);
            text.Visibility = ViewStates.Gone;
            
            var list = bevel.AppendView(new ListView(ctx) {
                Id = Resource.Id.list,
                LayoutParameters = bevel.FillFill(),
            });
            list.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
            list.RelLayoutParams().AddRule(LayoutRules.CenterHorizontal);
            list.SetBackgroundDrawable(null);
            // A transparent cache hint and no scrolling cache keep the list from painting a solid
            // colour over the bevel background while it scrolls.
            list.CacheColorHint = new Color(0,0,0,0);
            list.ScrollingCacheEnabled = false;
            list.SetPadding(listMargin);
            list.DividerHeight = 0;

            return view;
        }

        /// <summary>
        /// Positions the callout under target: the box starts controlMargin below target.Bottom,
        /// which is measured in the target's parent coordinates, so the target needs to be laid out
        /// first, and the side and bottom margins are outerMargin. Only view is checked for null.
        /// </summary>
        public static void SetQuickNavPopOver(Context ctx, CalloutBox view, View target)
        {
            if (view == null) { throw new ArgumentNullException("view"); }

            int outerMargin = ctx.dp(10);
            int controlMargin = ctx.dp(30);

            view.BoxMargin = new Rect(outerMargin, target.Bottom+controlMargin, outerMargin, outerMargin);
            view.TargetControl(target,0,1);
        }

        /// <summary>
        /// Attachment choice button: a red button with the image above its label and larger padding
        /// that replaces StandardBtn's. The value named textfieldRadius is passed as the text
        /// height, and the button is always built left-to-right.
        /// </summary>
        public static Button AttachmentBtn(Context ctx, int imageResId, int id, ViewGroup.LayoutParams layoutParams)
        {
            var textfieldRadius = ctx.dp(16f);
            var imgHeight = ctx.dp(48f);
            var paddingIcon = ctx.dp(10);
            var paddingOutsideHorizontal = ctx.dp(25);
            var paddingOutsideVertical = ctx.dp(20);

            var imgCheck = ctx.Resources.GetDrawable(imageResId).Mutate().ScaleY(imgHeight);
            var button = Gui.RedBtn(ctx, textfieldRadius, false, id, layoutParams);
            button.SetCompoundDrawables(null, imgCheck, null, null);
            button.CompoundDrawablePadding = paddingIcon;
            button.SetPadding(paddingOutsideHorizontal, paddingOutsideVertical, paddingOutsideHorizontal, paddingOutsideVertical);
            return button;
        }

        [Flags]
        public enum BkgdParts
        {
            FlatColour = 0,
            Gradient = 1 << 0,
            CornerRad = 1 << 1,
            Noise = 1 << 2,
            TopShadow = 1 << 3,
            Border = 1 << 4,
        }

        /// <summary>
        /// Composes a background from layers in a fixed order: the colour fill (flat, or a
        /// bottom-to-top gradient from baseColor to topColor, optionally with rounded corners),
        /// then tiled noise, a top shadow and a bevel border. LayerDrawable draws its first item at
        /// the bottom, so later parts sit on top. topColor is read only with Gradient and
        /// cornerRadius only with CornerRad.
        /// </summary>
        public static Drawable Bkgd(Context ctx, BkgdParts parts, Color baseColor, Color topColor=default(Color), float cornerRadius=0)
        {
            var drawables = new List<Drawable>();

            // Base and pallet
            GradientDrawable fill;

            if ((parts & BkgdParts.Gradient) != 0)
                fill = new GradientDrawable(GradientDrawable.Orientation.BottomTop, new int[] {baseColor, topColor});
            else {
                fill = new GradientDrawable();
                fill.SetColor(baseColor);
            }

            if ((parts & BkgdParts.CornerRad) != 0)
                fill.SetCornerRadius(cornerRadius);

            drawables.Add(fill);

            // Add pallet
            if ((parts & BkgdParts.Noise) != 0) {
                var noise = (BitmapDrawable)ctx.Resources.GetDrawable(Resource.Drawable.alpha_noise);
                // Repeat tiling fills the whole area with copies of the noise bitmap instead of
                // stretching one copy.
                noise.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
                drawables.Add(noise);
            }

            // Add shadow
            if ((parts & BkgdParts.TopShadow) != 0)
                drawables.Add(ctx.Resources.GetDrawable(Resource.Drawable.bkgd_top_shadow));

            // Add border
            if ((parts & BkgdParts.Border) != 0)
                drawables.Add(ctx.Resources.GetDrawable(Resource.Drawable.bkgd_bevel_holo));

            // With only the fill, it is returned directly rather than wrapped in a one-layer
            // LayerDrawable; e.g. FlatColour alone gives a GradientDrawable, while Noise gives two
            // layers.
            if (drawables.Count==1) {
                return drawables[0];
            }
            return new LayerDrawable(drawables.ToArray());
        }

        /// <summary>
        /// Default page background: light grey with noise.
        /// </summary>
        public static Drawable Bkgd(Context ctx){
            return Gui.Bkgd(ctx, Gui.BkgdParts.Noise, Gui.Theme.LightGrey);
        }

        public static Drawable BkgdBar(Context ctx)
        {
            return Gui.BkgdBar(ctx, Gui.Theme.LightGrey, Gui.Theme.White);
        }

        /// <summary>
        /// bot is the bottom gradient colour and top the upper one, with the bevel border drawn
        /// over them.
        /// </summary>
        public static Drawable BkgdBar(Context ctx, Color bot, Color top)
        {
            // Gradient with a border on top
            return Gui.Bkgd(ctx, Gui.BkgdParts.Gradient|Gui.BkgdParts.Border, bot, top);
        }

        /// <summary>
        /// Returns the cached nav bar background, building it on first use from a bitmap one pixel
        /// wide and two tall, with the top pixel the theme red and the bottom dark grey, clamped on
        /// both axes. Every later call returns that same instance, so all nav bars share it.
        /// </summary>
        public static Drawable BkgdNavBar()
        {
            // Don't create a new one each time we need one
            if (m_CachedBkgdNavBar!=null) { return m_CachedBkgdNavBar; }

            // Gradient background image
            var bmp = Bitmap.CreateBitmap(new []{(int)Gui.Theme.Red,(int)Gui.Theme.DarkGrey}, 1, 2, Bitmap.Config.Argb8888);
            var bkgd = new BitmapDrawable(bmp){
                TileModeX = Shader.TileMode.Clamp,
                TileModeY = Shader.TileMode.Clamp,
            };
            m_CachedBkgdNavBar = bkgd;

            return bkgd;
        }

        /// <summary>
        /// Pairs a drawable with the state attributes it applies to; with no states given, params
        /// yields an empty array, which matches every state.
        /// </summary>
        private class StatePair
        {
            public readonly Drawable Drawable;
            public readonly int[] States;
            public StatePair(Drawable drawable, params int[] states)
            {
                Drawable = drawable;
                States = states;
            }
        }

        /// <summary>
        /// Adds entries in the order given; since the drawable picks the first matching entry,
        /// catch-all entries must come last.
        /// </summary>
        private static StateListDrawable Selector(IEnumerable<StatePair> states)
        {
            var selector = new StateListDrawable();
            foreach (var state in states) {
                selector.AddState(state.States, state.Drawable);
            }
            return selector;
        }

        /// <summary>
        /// A selector whose only entry is a null drawable matching every state, so nothing is drawn
        /// in any state.
        /// </summary>
        public static StateListDrawable NullSelector()
        {
            return Selector(new StatePair[]{
                new StatePair(null),
            });
        }

        /// <summary>
        /// Pressed and normal button artwork, with Tint(baseColour) applied to the whole selector
        /// so whichever state is drawn gets the colour.
        /// </summary>
        public static StateListDrawable StandardBtnSelector(Context ctx, Color baseColour)
        {
            var states = Selector(new StatePair[]{
                new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_pressed), Android.Resource.Attribute.StatePressed),
                new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_normal)),
            });
            states.SetColorFilter(Gui.Tint(baseColour));
            return states;
        }

        public static Android.Content.Res.ColorStateList StandardBtnColours(Color baseColour)
        {
            // A ColorStateList takes the first state set that matches: enabled views get
            // baseColour, and the empty set catches everything else, giving the result of
            // GfxTools.Blend with black at 0.5.
            int[][] states = new[] {
                new[]{Android.Resource.Attribute.StateEnabled},
                new int[0],
            };
            
            var colors = new int[]{
                baseColour,
                GfxTools.Blend(baseColour, Gui.Theme.Black, .5f),
            };
            
            return new Android.Content.Res.ColorStateList(states, colors);
        }

        /// <summary>
        /// Same pressed/normal pattern as the standard button, with mirrored artwork chosen by rtl.
        /// </summary>
        public static StateListDrawable BackBtnSelector(Context ctx, Color baseColour, bool rtl)
        {
            StateListDrawable states;
            if (rtl) {
                states = Selector(new StatePair[]{
                    new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_back_pressed_rtl), Android.Resource.Attribute.StatePressed),
                    new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_back_normal_rtl)),
                });
            }
            else {
                states = Selector(new StatePair[]{
                    new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_back_pressed_ltr), Android.Resource.Attribute.StatePressed),
                    new StatePair(ctx.Resources.GetDrawable(Resource.Drawable.btn_back_normal_ltr)),
                });
            }
            states.SetColorFilter(Gui.Tint(baseColour));
            return states;
        }

        /// <summary>
        /// Focused, pressed or selected rows show selectedColour, all others baseColour; each entry
        /// gets its own ColorDrawable.
        /// </summary>
        public static StateListDrawable ListItemSelector(Color baseColour, Color selectedColour)
        {
            return Selector(new[]{
                new StatePair(new ColorDrawable(selectedColour), Android.Resource.Attribute.StateFocused),
                new StatePair(new ColorDrawable(selectedColour), Android.Resource.Attribute.StatePressed),
                new StatePair(new ColorDrawable(selectedColour), Android.Resource.Attribute.StateSelected),
                new StatePair(new ColorDrawable(baseColour)),
            });
        }

        /// <summary>
        /// A radial glow from glowColour at the centre to transparent at radius, shown when pressed
        /// or selected; otherwise the background is transparent. The orientation passed to the
        /// constructor does not affect a radial gradient, and one glow instance serves both states.
        /// </summary>
        public static StateListDrawable GlowButtonSelector(Color glowColour, float radius)
        {
            var glow = new GradientDrawable(GradientDrawable.Orientation.TopBottom, new []{
                (int)glowColour,
                (int)Gui.Theme.Transparent,
            });
            glow.SetGradientType(GradientType.RadialGradient);
            glow.SetGradientCenter(0.5f, 0.5f);
            glow.SetGradientRadius(radius);

            return Selector(new[]{
                new StatePair(glow, Android.Resource.Attribute.StatePressed),
                new StatePair(glow, Android.Resource.Attribute.StateSelected),
                new StatePair(new ColorDrawable(Theme.Transparent)),
            });
        }

        /// <summary>
        /// LightingColorFilter multiplies each RGB channel by the colour's channel over 255, adds
        /// nothing and leaves alpha alone. A white pixel becomes exactly the colour, e.g.
        /// (255,255,255) with colour (200,0,0) gives (200,0,0), darker pixels scale down in
        /// proportion, and black stays black.
        /// </summary>
        public static ColorFilter Tint(Color colour)
        {
            var clrInvt = colour.ToArgb();
            return new LightingColorFilter(clrInvt, 0);
        }
    }
}
