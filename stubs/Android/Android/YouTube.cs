// Stands in for the YouTube Android Player API (Com.Google.Android.Youtube.Player): the player fragment,
// initialized when its fragment transaction is committed, and the player, which keeps the cued video,
// its fullscreen and playing state and calls its listeners. Nothing is shown or heard.
using System;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Com.Google.Android.Youtube.Player
{
    public enum YouTubePlayerErrorReason
    {
        EmptyPlaylist,
        NetworkError,
        NotPlayable,
        InternalError,
        Unknown,
    }

    public enum YouTubeInitializationResult
    {
        Success,
        ServiceMissing,
        NetworkError,
        DeveloperKeyInvalid,
        InternalError,
        UnknownError,
    }

    public enum YouTubePlayerPlayerStyle
    {
        Default,
        Minimal,
        Chromeless,
    }

    public interface IYouTubePlayerProvider
    {
        void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener);
    }

    public interface IYouTubePlayerOnInitializedListener
    {
        void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult result);
        void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored);
    }

    public interface IYouTubePlayerPlaybackEventListener
    {
        void OnBuffering(bool isBuffering);
        void OnPaused();
        void OnPlaying();
        void OnSeekTo(int newPositionMillis);
        void OnStopped();
    }

    public interface IYouTubePlayerOnFullscreenListener
    {
        void OnFullscreen(bool isFullscreen);
    }

    public interface IYouTubePlayerPlayerStateChangeListener
    {
        void OnAdStarted();
        void OnError(YouTubePlayerErrorReason reason);
        void OnLoaded(string videoId);
        void OnLoading();
        void OnVideoEnded();
        void OnVideoStarted();
    }

    public interface IYouTubePlayer
    {
        // VideoId and IsFullscreen are the stand-in's, for the phone to show the player's state.
        string VideoId { get; }
        bool IsPlaying { get; }
        bool IsFullscreen { get; }
        void CueVideo(string videoId);
        void LoadVideo(string videoId);
        void Play();
        void Pause();
        void SetFullscreen(bool fullscreen);
        void Release();
        void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener);
        void SetOnFullscreenListener(IYouTubePlayerOnFullscreenListener listener);
        void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener);
        void SetPlayerStyle(YouTubePlayerPlayerStyle style);
    }

    public class YouTubePlayerFragment : Fragment, IYouTubePlayerProvider
    {
        IYouTubePlayerOnInitializedListener listener;

        public static YouTubePlayerFragment NewInstance() => new YouTubePlayerFragment();

        /// <summary>
        /// The player comes to listener once the fragment is added (the transaction committed).
        /// </summary>
        public void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener)
        {
            this.listener = listener;
            if (IsAdded)
                Activity.RunOnUiThread(Inizializza);
        }

        public override void OnAttach(Context context)
        {
            View = new FrameLayout(context);
            if (listener != null)
                Activity.RunOnUiThread(Inizializza);
        }

        /// <summary>
        /// Only success is ever reported here, always with wasRestored false. The YouTube API can
        /// also report OnInitializationFailure, for example ServiceMissing when the YouTube service
        /// is absent on the device.
        /// </summary>
        void Inizializza()
        {
            var l = listener;
            listener = null;
            l?.OnInitializationSuccess(this, new YouTubePlayer(), false);
        }
    }

    class YouTubePlayer : IYouTubePlayer
    {
        IYouTubePlayerPlaybackEventListener playback;
        IYouTubePlayerOnFullscreenListener fullscreen;
        IYouTubePlayerPlayerStateChangeListener state;

        public string VideoId { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsFullscreen { get; private set; }
        public YouTubePlayerPlayerStyle Style { get; private set; }

        /// <summary>
        /// In this stub OnLoading and OnLoaded both fire at once, inside this call. The YouTube API
        /// reports them later, once the video has been fetched.
        /// </summary>
        public void CueVideo(string videoId)
        {
            Stop();
            VideoId = videoId;
            state?.OnLoading();
            state?.OnLoaded(videoId);
        }

        public void LoadVideo(string videoId)
        {
            CueVideo(videoId);
            Play();
        }

        /// <summary>
        /// With no video cued there is nothing to play: the state listener gets NotPlayable.
        /// </summary>
        public void Play()
        {
            if (IsPlaying)
                return;
            if (string.IsNullOrEmpty(VideoId))
            {
                state?.OnError(YouTubePlayerErrorReason.NotPlayable);
                return;
            }
            IsPlaying = true;
            state?.OnVideoStarted();
            playback?.OnPlaying();
        }

        public void Pause()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            playback?.OnPaused();
        }

        void Stop()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            playback?.OnStopped();
        }

        public void SetFullscreen(bool fullscreen)
        {
            if (IsFullscreen == fullscreen)
                return;
            IsFullscreen = fullscreen;
            this.fullscreen?.OnFullscreen(fullscreen);
        }

        /// <summary>
        /// After release this stub's player can still be cued and played, only silently. The
        /// YouTube API throws IllegalStateException on calls to a released player.
        /// </summary>
        public void Release()
        {
            Stop();
            playback = null;
            fullscreen = null;
            state = null;
        }

        public void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener) => playback = listener;
        public void SetOnFullscreenListener(IYouTubePlayerOnFullscreenListener listener) => fullscreen = listener;
        public void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener) => state = listener;
        public void SetPlayerStyle(YouTubePlayerPlayerStyle style) => Style = style;
    }
}
