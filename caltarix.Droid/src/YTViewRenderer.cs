/*
 * Hosts a YouTube player fragment for the YTView element and shares the resulting player with
 * MainActivity through its Player field. When an element attaches, any fragment tagged
 * youtubefragment is replaced with a new YouTubePlayerFragment, and the fragment's initialization
 * is started. On success, the player is stored, the fragment's view becomes the native control,
 * this renderer is registered for the playback, fullscreen and state events, and the element's
 * VideoId is cued. A video or ad starting turns fullscreen on, while its end or an error turns it
 * off. Dispose pauses the player and, unless the activity is paused, detaches the listeners and
 * releases it.
 */
using System;
using Com.Google.Android.Youtube.Player;
using caltarix.Common;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(caltarix.YTView), typeof(caltarix.Droid.YTViewRenderer))]

namespace caltarix.Droid
{
    class YTViewRenderer : ViewRenderer, IYouTubePlayerOnInitializedListener, IYouTubePlayerPlaybackEventListener, IYouTubePlayerOnFullscreenListener, IYouTubePlayerPlayerStateChangeListener
    {
        /// <summary>
        /// The fragment created on attach. The success callback sets up the player only while this
        /// is non-null.
        /// </summary>
        YouTubePlayerFragment PlayerFragment;

        public YTViewRenderer(Android.Content.Context context) : base(context) { }

        public YTViewRenderer(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Must run on the UI thread. Its callers post it there through RunOnUiThread.
        /// </summary>
        public void ShowError()
        {
            var alert = new Android.App.AlertDialog.Builder(Context).Create();
            alert.SetTitle("Attenzione");
            alert.SetMessage("Errore di caricamento video, riprova più tardi");
            // The button callback receives the dialog as its sender, which is cast back so it can
            // be dismissed.
            alert.SetButton("Chiudi", (c, ev) =>
            {
                Android.App.AlertDialog dia = (Android.App.AlertDialog)c;
                dia.Dismiss();
            });
            alert.Show();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);

            // Runs only while no native control exists. The control itself is set later, in
            // OnInitializationSuccess.
            if (Control == null && e.NewElement != null)
            {
                ((Android.App.Activity)Context).RunOnUiThread(() =>
                {
                    try
                    {
                        // Context must be the MainActivity. With any other activity the as cast
                        // yields null, the next access throws, and the catch block shows the error
                        // dialog.
                        MainActivity activity = (Context as MainActivity);
                        var transaction = activity.FragmentManager.BeginTransaction();
                        // The fragment with the same tag is removed in the same transaction that
                        // adds the new one, so the activity holds at most one tagged player
                        // fragment.
                        var oldFragment = activity.FragmentManager.FindFragmentByTag("youtubefragment");

                        if (oldFragment != null)
                        {
                            transaction.Remove(oldFragment);
                        }

                        PlayerFragment = YouTubePlayerFragment.NewInstance();
                        // Initialization is asynchronous, and its result arrives later in
                        // OnInitializationSuccess or OnInitializationFailure on this renderer.
                        PlayerFragment.Initialize("YOUR_YOUTUBE_API_KEY", this);
                        // The fragment is added without a container view. Its view reaches the
                        // screen only through SetNativeControl in the success callback.
                        transaction.Add(PlayerFragment, "youtubefragment");
                        transaction.Commit();
                    }
                    catch
                    {
                        System.Console.WriteLine("Errore video home");
                        ShowError();
                    }
                });

            }
        }

        void IYouTubePlayerPlayerStateChangeListener.OnAdStarted()
        {
            MainActivity activity = (Context as MainActivity);
            // Ads, like videos, are switched to fullscreen, and the request is posted to the UI
            // thread.
            if (activity.Player != null)
                ((Android.App.Activity)Context).RunOnUiThread(() =>
                {
                    activity.Player.SetFullscreen(true);
                });
        }

        void IYouTubePlayerPlaybackEventListener.OnBuffering(bool p0)
        {
        }

        void IYouTubePlayerPlayerStateChangeListener.OnError(YouTubePlayerErrorReason p0)
        {
            ((Android.App.Activity)Context).RunOnUiThread(() =>
            {
                try
                {
                    // Leaves fullscreen before showing the alert. Any exception inside the posted
                    // action is swallowed.
                    MainActivity activity = (Context as MainActivity);
                    if (activity.Player != null)
                        activity.Player.SetFullscreen(false);
                    ShowError();
                }
                catch { }
            });
        }

        void IYouTubePlayerOnFullscreenListener.OnFullscreen(bool p0)
        {
            MainActivity activity = (Context as MainActivity);
            // The fullscreen state is recorded on the activity on every change, entering or
            // leaving.
            activity.isYouTubePlayerFullScreen = p0;
            // On leaving fullscreen, the video is paused and cued again, so it stops playing
            // inline and waits to be started again. Exceptions from cueing are ignored.
            if (p0 == false && activity.Player != null)
            {
                activity.Player.Pause();
                var el = Element as YTView;
                try
                {
                    activity.Player.CueVideo(el.VideoId);
                }
                catch (Exception) { }
                
            }            
        }

        void IYouTubePlayerOnInitializedListener.OnInitializationFailure(IYouTubePlayerProvider p0, YouTubeInitializationResult p1)
        {
            ((Android.App.Activity)Context).RunOnUiThread(() =>
            {
                try
                {
                    // Same handling as a player error: fullscreen is turned off if a player
                    // exists, then the alert is shown.
                    MainActivity activity = (Context as MainActivity);
                    if (activity.Player != null)
                        activity.Player.SetFullscreen(false);
                    ShowError();
                }			
                catch { }
            });
        }

        void IYouTubePlayerOnInitializedListener.OnInitializationSuccess(IYouTubePlayerProvider p0, global::Com.Google.Android.Youtube.Player.IYouTubePlayer player, bool restored)
        {
            ((Android.App.Activity)Context).RunOnUiThread(() =>
            {
                var el = Element as YTView;
                MainActivity activity = (Context as MainActivity);
                activity.Player = player; // Hold it now so we can call Release later
                // A restored player keeps its earlier setup, so only a fresh player gets the
                // native control, listeners, style and cued video. The player is stored on the
                // activity in both cases.
                if (!restored && PlayerFragment != null)
                {
                    try
                    {
                        // The fragment's view becomes the renderer's native control only at this
                        // point.
                        SetNativeControl(PlayerFragment.View);
                        
                     
                        player.SetPlaybackEventListener(this);
                        player.SetOnFullscreenListener(this);
                        player.SetPlayerStateChangeListener(this);
                        player.SetPlayerStyle(YouTubePlayerPlayerStyle.Default);
                        activity.Player.CueVideo(el.VideoId);                        
                    }
                    catch (Exception) { activity.Player = null; }
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The activity is read before base.Dispose and is captured by the posted action, which
            // runs afterwards on the UI thread.
            MainActivity activity = (Context as MainActivity);
            base.Dispose(disposing);
            if (activity.Player != null)
            {
                try
                {
                    ((Android.App.Activity)Context).RunOnUiThread(() =>
                    {
                        // Pausing and leaving fullscreen happen only while the player is playing.
                        if (activity.Player.IsPlaying)
                        {
                            activity.Player.Pause();
                            activity.Player.SetFullscreen(false);
                        }
                        // When the activity is paused, the player keeps its listeners and stays on
                        // the activity. Otherwise the listeners are cleared before Release, and
                        // the shared reference is set to null.
                        if (!activity.isPaused)
                        {
                            activity.Player.SetPlaybackEventListener(null);
                            activity.Player.SetOnFullscreenListener(null);
                            activity.Player.SetPlayerStateChangeListener(null);
                            activity.Player.Release();
                            activity.Player = null;
                        }
                    });
                }
                catch (Exception)
                {
                    // This catch covers only a failure to post the action, not errors inside the
                    // action, which runs later.
                    activity.Player = null;
                }
            }
        }

        void IYouTubePlayerPlayerStateChangeListener.OnLoaded(string p0)
        {
        }

        void IYouTubePlayerPlayerStateChangeListener.OnLoading()
        {
        }

        void IYouTubePlayerPlaybackEventListener.OnPaused()
        {
        }

        void IYouTubePlayerPlaybackEventListener.OnPlaying()
        {
        }

        void IYouTubePlayerPlaybackEventListener.OnSeekTo(int p0)
        {
        }

        void IYouTubePlayerPlaybackEventListener.OnStopped()
        {
        }

        void IYouTubePlayerPlayerStateChangeListener.OnVideoEnded()
        {
            MainActivity activity = (Context as MainActivity);
            if (activity.Player != null)
                ((Android.App.Activity)Context).RunOnUiThread(() =>
                {
                    // Leaves fullscreen when the video ends, posted to the UI thread.
                    activity.Player.SetFullscreen(false);
                });
        }

        void IYouTubePlayerPlayerStateChangeListener.OnVideoStarted()
        {
            MainActivity activity = (Context as MainActivity);
            if (activity.Player != null)
                ((Android.App.Activity)Context).RunOnUiThread(() =>
                {
                    // Enters fullscreen as soon as the video starts, posted to the UI thread.
                    activity.Player.SetFullscreen(true);
                });
        }

        /// <summary>
        /// Performs the same fragment replacement as OnElementChanged, but runs on the calling
        /// thread and only logs on failure, with no alert.
        /// </summary>
        void LoadPlayerFragment()
        {
            try
            {
                MainActivity activity = (Context as MainActivity);
                var transaction = activity.FragmentManager.BeginTransaction();
                var oldFragment = activity.FragmentManager.FindFragmentByTag("youtubefragment");

                if (oldFragment != null)
                {
                    transaction.Remove(oldFragment);
                }

                PlayerFragment = YouTubePlayerFragment.NewInstance();
                PlayerFragment.Initialize("YOUR_YOUTUBE_API_KEY", this);
                transaction.Add(PlayerFragment, "youtubefragment");
                transaction.Commit();
            }
            catch
            {
                System.Console.WriteLine("Errore video home");
            }
        }

    }
}
