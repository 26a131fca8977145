// Stand-ins of the libraries the app names: GifImageView, PhotoView, SwipeRefreshLayout, Snackbar,
// ModernHttpClient, the YouTube player and Google's push messaging (not rebuilt: recorded for the Device).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Platform;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Felipecsl.GifImageViewLibrary
{
    public class GifImageView : ImageView
    {
        public GifImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Animating { get; private set; }

        /// <summary>
        /// The bytes are dropped and no frames are decoded, so StartAnimation only sets Animating.
        /// </summary>
        public void SetBytes(byte[] bytes) { }

        public void StartAnimation() => Animating = true;
    }
}

namespace ImageViews.Photo
{
    public class PhotoView : ImageView
    {
        public PhotoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public float Scale { get; set; } = 1;
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;

        /// <summary>The user pulls the layout down.</summary>
        public void PullDown() => Refresh?.Invoke(this, EventArgs.Empty);
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        string text, actionText;
        Action<View> action;
        View view;

        public static Snackbar Open { get; private set; }

        /// <summary>
        /// The duration is ignored, so a shown snackbar stays Open until its action is tapped or
        /// another one is shown.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar { view = view, text = text };

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            actionText = text;
            action = clickHandler;
            return this;
        }

        public void Show()
        {
            Open = this;
            Phone.Log("snackbar: " + text + (actionText != null ? " [" + actionText + "]" : ""));
        }

        /// <summary>The user taps the open snackbar's action.</summary>
        public static bool TapAction()
        {
            var open = Open;
            Open = null;
            open?.action?.Invoke(open.view);
            return open?.action != null;
        }
    }
}

namespace ModernHttpClient
{
    /// <summary>An HttpClientHandler that the phone counts while its requests are in flight.</summary>
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler()
        {
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => Phone.ValidateCertificate(certificate, errors);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var thread = Phone.BeginRequest();
            try
            {
                HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                return response;
            }
            finally { Phone.EndRequest(thread); }
        }
    }
}

namespace YouTube.Player
{
    public interface IYouTubePlayer
    {
        void LoadVideo(string videoId);
    }

    public interface IYouTubePlayerProvider { }

    public class YouTubeInitializationResult : Java.Lang.Object { }

    public interface IYouTubePlayerOnInitializedListener
    {
        void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored);
        void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason);
    }

    public class YouTubeBaseActivity : Activity { }

    /// <summary>The player is not rebuilt: it calls back at once and the Device prints what it is asked to play.</summary>
    public class YouTubePlayerView : ViewGroup, IYouTubePlayerProvider, IYouTubePlayer
    {
        public YouTubePlayerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener)
        {
            Phone.Log("player: initialize key=" + developerKey);
            Phone.Post(() => listener.OnInitializationSuccess(this, this, false));
        }

        public void LoadVideo(string videoId) => Phone.Log("player: load video " + videoId);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// This builds a fixed token from the device id instead of getting one from Firebase.
        /// </summary>
        public string Token
        {
            get
            {
                Phone.Log("push: token registered");
                return "push-token-" + Phone.DeviceId;
            }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public void SubscribeToTopic(string topic) => Phone.Log("push: subscribe /topics/" + topic);

        public void UnsubscribeFromTopic(string topic) => Phone.Log("push: unsubscribe /topics/" + topic);
    }

    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Receives push messages off the UI thread.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        public override IBinder OnBind(Intent intent) => null;

        internal void Deliver(string text)
        {
            var thread = Phone.BeginRequest();
            new Thread(() =>
            {
                try { OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = text })); }
                finally { Phone.EndRequest(thread); }
            }).Start();
        }
    }
}
