/*
 * Displays one attachment full screen, using a web view, a video view or an audio player according
 * to the model's display method. CreateUI builds the whole layout in one pass: nav bar, title, a
 * centered type icon, a hidden error icon, a spinner and a content area, and then starts loading
 * the attachment URL. Load and error callbacks switch those placeholders between the loading,
 * ready and error states through shared show and hide helpers and a prepared flag. OnStop tears
 * down the media controller and audio player, and LogMediaError turns player error codes into log
 * lines.
 */
using System;
using System.IO;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Owns the player and controller it creates; UpdateUI does nothing, so all behavior is wired
    /// up in CreateUI.
    /// </summary>
    public class ViewAttachmentsView : ViewBase<ViewAttachmentViewModel>
    {
        /// <summary>
        /// Created only for audio attachments; stopped, released and cleared in OnStop.
        /// </summary>
        MediaPlayerEx              m_MediaPlayer;
        /// <summary>
        /// Created for video and audio attachments and null for web content, so the touch handler
        /// does nothing there; cleared in OnStop.
        /// </summary>
        Android.Widget.MediaController   m_MediaController;

        protected override Android.Views.View CreateUI(Android.Content.Context ctx)
        {
            // The root is a RelativeLayout so the placeholders can be placed by rules relative to
            // the nav bar, title bar and icon ids.
            var view = new Android.Widget.RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
            view.SetBackgroundColor(Gui.Theme.Black);
            // show and hide look a child up by id in the root each time they run, so callbacks can
            // change placeholders by id alone without holding the view objects.
            var show = new Action<int>(id => view.GetViewById<Android.Views.View>(id).Visibility = Android.Views.ViewStates.Visible);
            var hide = new Action<int>(id => view.GetViewById<Android.Views.View>(id).Visibility = Android.Views.ViewStates.Gone);

            // The nav bar is pinned to the top, the title bar sits below it and the content area
            // below the title, so these ids set the vertical stack.
            var navBar = view.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, ViewExtn.FillWrap(view)));
            navBar.RelLayoutParams().AddRule(Android.Widget.LayoutRules.AlignParentTop);

            var titleBar = view.AppendView(Gui.ViewTitle(ctx, m_Model.Title, Resource.Id.elem_title_bar, ViewExtn.FillWrap(view)));
            titleBar.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.elem_nav_bar);
            
            // display icon onto rootView
            var icon = view.AppendView(new Android.Widget.ImageView(ctx) { Id = Resource.Id.img_icon, LayoutParameters = ViewExtn.WrapWrap(view) });
            icon.RelLayoutParams().AddRule(Android.Widget.LayoutRules.CenterInParent);

            // The icon shows the attachment type while loading; an unknown display method throws
            // here, before any media object is created.
            switch (m_Model.MediaDisplayMethod)
            {
                case ViewAttachmentViewModel.DisplayMethod.WebViewControl: icon.SetImageResource(Resource.Drawable.ic_photo); break;
                case ViewAttachmentViewModel.DisplayMethod.VideoControl: icon.SetImageResource(Resource.Drawable.ic_video); break;
                case ViewAttachmentViewModel.DisplayMethod.AudioControl: icon.SetImageResource(Resource.Drawable.ic_audio); break;
                default: throw new Exception("Unknown attachment display method");
            }

            // The error icon starts Gone, sits under the type icon, and is shown only by a failure
            // path.
            var error_icon = view.AppendView(new Android.Widget.ImageView(ctx) { Id = Resource.Id.img_error, LayoutParameters = ViewExtn.WrapWrap(view) });
            error_icon.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.img_icon);
            error_icon.RelLayoutParams().AddRule(Android.Widget.LayoutRules.CenterInParent);
            error_icon.SetImageResource(Resource.Drawable.ic_error);
            error_icon.SetPadding(ViewExtn.dp(15, ctx));
            error_icon.Visibility = Android.Views.ViewStates.Gone;

            // display progress bar onto rootView
            var progress = view.AppendView(new Android.Widget.ProgressBar(ctx, null, Android.Resource.Attribute.ProgressBarStyleLargeInverse) { Id = Resource.Id.progress, LayoutParameters = ViewExtn.WrapWrap(view) });
            progress.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.img_icon);
            progress.RelLayoutParams().AddRule(Android.Widget.LayoutRules.CenterInParent);
            progress.SetPadding(ViewExtn.dp(30, ctx));
            progress.Indeterminate = true;

            EventHandler OnPreparedListener = null;
            // Prepared flag shared by the touch handler and the Prepared callbacks; it stays false
            // for web content.
            bool[] mediaPrepared = new bool[] { false };

            // display media contents onto rootView
            var contents = view.AppendView(new Android.Widget.LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill(view) });
            contents.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.elem_title_bar);
            contents.SetBackgroundDrawable(null);
            contents.Orientation = Android.Widget.Orientation.Vertical;
            contents.SetGravity(Android.Views.GravityFlags.Center);
            // A tap after the media is prepared shows the controller for one second; before that,
            // or once OnStop has cleared the controller, taps do nothing.
            contents.Touch += (s, a) =>
            {
                if (m_MediaController != null && mediaPrepared[0])
                {
                    m_MediaController.Show(1000);
                }
            };

            switch (m_Model.MediaDisplayMethod)
            {
                // Web path: the page itself is the content, and the icon and spinner are hidden
                // when the page finishes loading rather than on a prepared event.
                case ViewAttachmentViewModel.DisplayMethod.WebViewControl:
                    try
                    {
                        var webView = contents.AppendView(new Android.Webkit.WebView(ctx) { Id = Resource.Id.webview, LayoutParameters = ViewExtn.FillFill(contents) });
                        webView.Settings.LoadWithOverviewMode = true;
                        webView.Settings.UseWideViewPort = true;
                        webView.Settings.BuiltInZoomControls = true;
                        webView.Settings.LightTouchEnabled = true;
                        webView.Settings.LoadsImagesAutomatically = true;
                        webView.Settings.JavaScriptEnabled = true;
                        webView.SetWebViewClient(new WVClient { PageFinished = () => { hide(Resource.Id.img_icon); hide(Resource.Id.progress); } });
                        webView.LoadUrl(m_Model.AttachmentUrl);
                    }
                    catch (Exception e)
                    {
                        // Any setup failure switches the screen to the error state: content and
                        // spinner hidden, type icon and error icon shown.
                        Log.Exception(this, e, "Failed to prepare the media player to play {0}".Fmt(m_Model.AttachmentUrl));
                        hide(Resource.Id.webview);
                        hide(Resource.Id.progress);
                        show(Resource.Id.img_icon);
                        show(Resource.Id.img_error);
                    }
                    break;

                case ViewAttachmentViewModel.DisplayMethod.VideoControl:
                    try
                    {
                        // Anchoring to the content area makes the controller position itself
                        // relative to the media area.
                        m_MediaController = new Android.Widget.MediaController(ctx);
                        m_MediaController.SetAnchorView(contents);

                        // Please see the following link for more information about each error and how to resolve.
                        // https://developer.android.com/reference/android/media/MediaPlayer.OnErrorListener.html

                        var videoView = contents.AppendView(new Android.Widget.VideoView(ctx) { Id = Resource.Id.video, LayoutParameters = ViewExtn.FillFill(contents) });
                        videoView.SetBackgroundDrawable(null);
                        videoView.SetMediaController(m_MediaController);
                        videoView.SetVideoURI(Android.Net.Uri.Parse(m_Model.AttachmentUrl));
                        // Playback errors log both codes, then switch to the same error state as a
                        // setup failure.
                        videoView.Error += (s, a) =>
                        {
                            LogMediaError((int)a.What, a.Extra);
                            hide(Resource.Id.video);
                            hide(Resource.Id.progress);
                            show(Resource.Id.img_icon);
                            show(Resource.Id.img_error);
                        };

                        // Once prepared, the flag lets taps show the controller, and the icon and
                        // spinner are hidden so the video can be seen.
                        videoView.Prepared += OnPreparedListener = new EventHandler((s, a) =>
                        {
                            mediaPrepared[0] = true;
                            hide(Resource.Id.img_icon);
                            hide(Resource.Id.progress);

                            // show media controller and auto hide it after 1000 (1 second) millisecond
                            m_MediaController.Show(1000);
                        });
                        videoView.Start();
                    }
                    catch (Exception e)
                    {
                        Log.Exception(this, e, "Failed to prepare the media player to play {0}".Fmt(m_Model.AttachmentUrl));
                        hide(Resource.Id.video);
                        hide(Resource.Id.progress);
                        show(Resource.Id.img_icon);
                        show(Resource.Id.img_error);
                    }
                    break;

                case ViewAttachmentViewModel.DisplayMethod.AudioControl:

                    try
                    {
                        // The audio path has no visual content, so the type icon stays on screen
                        // and the controller drives this player.
                        m_MediaPlayer = new MediaPlayerEx();
                        m_MediaPlayer.SetAudioStreamType(Android.Media.Stream.Music);
                        m_MediaPlayer.SetDataSource(m_Model.AttachmentUrl);
                        m_MediaPlayer.Error += (s, a) =>
                        {
                            // An audio error has no content view to hide: the spinner goes, and
                            // the icon and error icon are shown.
                            LogMediaError((int)a.What, a.Extra);
                            hide(Resource.Id.progress);
                            show(Resource.Id.img_icon);
                            show(Resource.Id.img_error);
                        };
                        // On prepare, the spinner is hidden but the icon is shown, playback
                        // starts, and the controller is shown.
                        m_MediaPlayer.Prepared += OnPreparedListener = new EventHandler((s, a) =>
                        {
                            mediaPrepared[0] = true;
                            hide(Resource.Id.progress);
                            show(Resource.Id.img_icon);

                            m_MediaPlayer.Start();

                            // show media controller until it is hidden
                            m_MediaController.Show(0);
                        });

                        // The controller must exist before PrepareAsync, because the Prepared
                        // handler above calls Show on it.
                        m_MediaController = new Android.Widget.MediaController(ctx);
                        m_MediaController.SetAnchorView(contents);
                        m_MediaController.SetMediaPlayer(m_MediaPlayer);

                        // Preparation runs in the background and later raises Prepared or Error,
                        // so CreateUI returns with the spinner still showing.
                        m_MediaPlayer.PrepareAsync();
                    }
                    catch (Exception e)
                    {
                        // Unlike the video path, a setup failure here hides the type icon and
                        // leaves only the error icon shown.
                        Log.Exception(this, e, "Failed to prepare the media player to play {0}".Fmt(m_Model.AttachmentUrl));
                        hide(Resource.Id.progress);
                        hide(Resource.Id.img_icon);
                        show(Resource.Id.img_error);
                    }
                    break;


                default: throw new Exception("Unknown attachment display method");
            }

            return view;
        }

        /// <summary>
        /// Nothing to refresh: all display state is set once in CreateUI and then changed by the
        /// load callbacks.
        /// </summary>
        protected override void UpdateUI(Android.Views.View view, bool progressOnly)
        {
        }

        /// <summary>
        /// The controller is hidden and dropped, then the player is stopped if it is playing and
        /// released; clearing both fields makes the touch handler ignore later taps and makes a
        /// second OnStop skip both blocks.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            if (m_MediaController != null)
            {
                m_MediaController.Hide();
                m_MediaController = null;
            }
            if (m_MediaPlayer != null)
            {
                if (m_MediaPlayer.IsPlaying)
                {
                    m_MediaPlayer.Stop();
                }
                m_MediaPlayer.Release();
                m_MediaPlayer = null;
            }
        }

        /// <summary>
        /// Logs two lines per error: a label for the what code and one for the extra code, or the
        /// raw number when a code is not listed. Example: what 1 with extra -1004 logs
        /// MEDIA_ERROR_UNKNOWN, then MEDIA_ERROR_IO; what 5 logs What code: 5.
        /// </summary>
        private void LogMediaError(int what, int extra)
        {
            switch (what)
            {
                case -1010: Log.Error(this, "MEDIA_ERROR_UNSUPPORTED"); break;
                case     1: Log.Error(this, "MEDIA_ERROR_UNKNOWN"); break;
                case   100: Log.Error(this, "MEDIA_ERROR_SERVER_DIED"); break;
                case   200: Log.Error(this, "MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK"); break;
                case  -110: Log.Error(this, "MEDIA_ERROR_TIMED_OUT"); break;
                case -1004: Log.Error(this, "MEDIA_ERROR_IO"); break;
                case -1007: Log.Error(this, "MEDIA_ERROR_MALFORMED"); break;
                default: Log.Error(this, "What code: {0}".Fmt(what)); break;
            }

            // Extra codes carry both info and error labels, and each one is logged at error level.
            switch (extra)
            {
                case   1                              : Log.Error(this, "MEDIA_INFO_UNKNOWN"); break;
                case   3                              : Log.Error(this, "MEDIA_INFO_VIDEO_RENDERING_START"); break;
                case 700                              : Log.Error(this, "MEDIA_INFO_VIDEO_TRACK_LAGGING"); break;
                case 701                              : Log.Error(this, "MEDIA_INFO_BUFFERING_START"); break;
                case 702                              : Log.Error(this, "MEDIA_INFO_BUFFERING_END"); break;
                case 800                              : Log.Error(this, "MEDIA_INFO_BAD_INTERLEAVING"); break;
                case 801                              : Log.Error(this, "MEDIA_INFO_NOT_SEEKABLE"); break;
                case 802                              : Log.Error(this, "MEDIA_INFO_METADATA_UPDATE"); break;
                case -110                             : Log.Error(this, "MEDIA_ERROR_TIMED_OUT"); break;
                case -1004                            : Log.Error(this, "MEDIA_ERROR_IO"); break;
                case -1007                            : Log.Error(this, "MEDIA_ERROR_MALFORMED"); break;
                case -1010                            : Log.Error(this, "MEDIA_ERROR_UNSUPPORTED"); break;
                default: Log.Error(this, "Extra code: {0}".Fmt(extra)); break;
            }
        }
    }
}
