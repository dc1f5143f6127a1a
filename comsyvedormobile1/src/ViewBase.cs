/*
 * Base for the app's fragment views, each bound to a view model that ModelFactory creates when the
 * view is constructed. OnCreateView builds the widget tree through the subclass's CreateUI.
 * OnResume activates the model, subscribes to its change and progress events and renders; OnPause
 * undoes that, so model events reach the view only while it is resumed. Model changes call the
 * subclass's UpdateUI with progressOnly false and progress events call it with true; exceptions
 * while building or updating are logged, not thrown. The class also picks slide transitions by
 * layout direction and adds developer menu options.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Support.V4.App;

using Peltadex.Mobile;
using Peltadex.Mobile.Droid;

using MobileBullet;

namespace com.syvedor.mobile1
{
    public abstract partial class ViewBase<TModel> : DroidView, IVLMView where TModel : ModelBase
    {
        protected readonly TModel m_Model;
        protected virtual View ShowSoftInputView(View view){return null;}

        protected ViewBase()
        {
            m_Model = (TModel) ModelFactory.Create(typeof (TModel), this);
            // The menu options handler is attached once for the view's lifetime, not per resume,
            // and only when the model has a nav bar model.
            if (m_Model.NavBarModel != null)
                m_Model.NavBarModel.AddMenuOptions += HandleAddMenuOptions;
        }

        public override IDroidApp App { get { return GlobalState.App<DroidApp>(); } }
        protected override string ViewDescription { get { return m_Model == null ? base.ViewDescription : m_Model.ViewDescription; } }
        public sealed override View OnCreateView(LayoutInflater p0, ViewGroup p1, Bundle inState)
        {
            Log.Info(this, "OnCreateView -------- {0}".Fmt(GetType().Name));

            try
            {
                // Did the user change the theme?
                Gui.Theme.Update();

                var view = CreateUI(Activity);
                return view;
            }
            catch (Exception e)
            {
                Log.Exception(this, "Failed to create view.", e);
                // On failure the view is passed to ModelBase.NavBackOnFailure and a null view is
                // returned.
                MobileBullet.ModelBase.NavBackOnFailure(this);
                return null;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // When the model refuses activation, rendering and keyboard handling are skipped, but
            // the event handlers stay subscribed until OnPause.
            if (!ActivateModel()) return;
            UpdateUI(false);

            // Subclasses return the view that should get the keyboard; the default null hides any
            // open soft keyboard instead.
            View toFocus = ShowSoftInputView(View);
            // android:windowSoftInputMode="adjustResize" will cause your layout to resize 
            // when the keyboard appers
            if (toFocus != null)
            {
                DroidUtil.InputMethodService(Activity).ShowSoftInput(toFocus, ShowFlags.Implicit);
            }
            else // show no keyboard
            {
                // View is null when CreateUI failed, so the hide call is skipped then.
                if(View != null)
                    DroidUtil.InputMethodService(Activity).HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            DeactivateModel();
        }

        protected void HideSoftInput()
        {
            if (Activity == null)
                return;
            DroidUtil.InputMethodService(Activity).HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.NotAlways);
        }

        public override void OnPushedToViewStack()
        {
            // Navigation is reset here when the view is pushed on the stack, and again on each
            // resume in ActivateModel.
            m_Model.ResetNavigation();
        }

        bool ActivateModel()
        {
            // Listen for events with the scope/lifetime of the view using ownership semantics
            m_Model.ResetNavigation();
            // Each subscription here is removed in DeactivateModel on pause, so handlers do not
            // pile up across resume cycles.
            m_Model.DataUpdatingProgress += HandleDataUpdatingProgress;
            m_Model.ModelChanged += HandleModelChanged;
            return m_Model.ActivateModel();
        }

        void DeactivateModel()
        {
            // The model is deactivated before the handlers are removed, so events it raises while
            // deactivating still reach the view.
            m_Model.DeactivateModel();
            m_Model.ModelChanged -= HandleModelChanged;
            m_Model.DataUpdatingProgress -= HandleDataUpdatingProgress;
        }

        void HandleModelChanged(object sender, ModelChangedEventArgs args)
        {
            UpdateUI(false);
        }

        void HandleDataUpdatingProgress(object sender, DataUpdatingProgressEventArgs args)
        {
            UpdateUI(true);
        }

        void UpdateUI(bool progressOnly)
        {
            try
            {
                if (!progressOnly)
                    Log.Debug(this, "UpdateUI called");
                // Any exception from the subclass or from invalidating is logged, leaving the
                // previous UI on screen.
                UpdateUI(View, progressOnly);
                View.Invalidate();
            }
            catch (Exception e)
            {
                Log.Exception(this, "Failed to update UI for view {0}".Fmt(GetType().Name), e);
            }
        }

        protected abstract View CreateUI(Context ctx);
        protected abstract void UpdateUI(View view, bool progressOnly);

        public override void SetCustomTransition(Android.Support.V4.App.FragmentTransaction tx, AnimationStyle animation)
        {
            // Slides are mirrored for right-to-left layouts. With RTL off, PushPop enters from the
            // right and exits to the left, and popping reverses that; with RTL on, every direction
            // flips.
            int slideProceedIn = m_Model.RTL ? Resource.Animation.slide_in_left  : Resource.Animation.slide_in_right;
            int slideProceedOut= m_Model.RTL ? Resource.Animation.slide_out_right: Resource.Animation.slide_out_left;
            int slideBackIn    = m_Model.RTL ? Resource.Animation.slide_in_right : Resource.Animation.slide_in_left;
            int slideBackOut   = m_Model.RTL ? Resource.Animation.slide_out_left : Resource.Animation.slide_out_right;

            switch (animation)
            {
                // Styles other than PushPop and Forward use the base class's transition
                // animations.
                default:
                    SetDefaultTransitionAnimation(tx, animation);
                    break;
                case AnimationStyle.PushPop:
                    tx.SetCustomAnimations(slideProceedIn, slideProceedOut, slideBackIn, slideBackOut); 
                    break;
                case AnimationStyle.Forward:
                    // Forward uses the back-direction slides for both the forward and the pop
                    // animations.
                    tx.SetCustomAnimations(slideBackIn, slideBackOut, slideBackIn, slideBackOut); 
                    break;
            }
        }

        // -- IView --
        public TModel Model { get { return m_Model; } }
        ModelBase IVLMView.Model { get { return m_Model; } }
        public void HandleHWBackButtonPressed()
        {
            // The hardware back button is forwarded to the model's back action.
            m_Model.ActionBackButton();
        }

        void HandleAddMenuOptions(List<KeyValuePair<string, System.Action>> options)
        {
            // Developer-only menu items
            var logger = Log.Instance as DroidLogger;
            // These options appear only when the log is a DroidLogger and the developer menu flag
            // is on. Labels are built each time options are requested, so they match the current
            // toggle: while echoing is on, the label reads Don't Echo to Logcat.
            if (logger != null && DevOnly.EnableDevMenu)
            {
                options.Add(new KeyValuePair<string, Action>(
                    "{0}Echo to Logcat".Fmt(logger.EchoToLogcat ? "Don't " : ""),
                    () => {logger.EchoToLogcat = !logger.EchoToLogcat;}));

                options.Add(new KeyValuePair<string, Action>("Report Problem", () => BugReportView.Start(Activity)));

                options.Add(new KeyValuePair<string, Action>(
                    "{0}Echo to Network".Fmt(logger.EchoToNetwork ? "Don't " : ""),
                    delegate
                    {
                        if (!logger.EchoToNetwork)
                        {
                            // Turning network echo on first prompts for IP and port, prefilled
                            // with the current receiver; turning it off needs no prompt.
                            App.ShowPromptBox(this, "Log Receiver Details", "Enter the log receiver's IP Address and Port (e.g. 192.168.0.1:57456)\nThe Receiver should be configured to listen for including connections on the chosen port",
                                "{0}:{1}".Fmt(logger.ReceiverIP, logger.ReceiverPort), "Ok", (string addr) =>
                                {
                                    try
                                    {
                                        // Input without a colon, or with a non-numeric port,
                                        // throws and is reported in a toast; network echo stays
                                        // off because it is set last.
                                        var parts = addr.Split(':');
                                        logger.ReceiverIP = parts[0];
                                        logger.ReceiverPort = int.Parse(parts[1]);
                                        logger.EchoToNetwork = true;
                                    }
                                    catch (Exception){
                                        Toast.MakeText(Activity, "Failed to connect to receiver", ToastLength.Long).Show();
                                        }
                                }, "Cancel", null);
                        }
                        else
                            logger.EchoToNetwork = false;
                    }));
            }
        }
        
    }
}
