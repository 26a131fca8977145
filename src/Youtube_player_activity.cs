using Android.App;
using Android.OS;
using Android.Widget;
using YouTube.Player;

namespace BelveDex
{
    /// <summary>
    /// Plays the video whose id comes as extra "videoid".
    /// </summary>
    [Activity(Label = "ATK News")]
    public class Youtube_player_activity : YouTubeBaseActivity, IYouTubePlayerOnInitializedListener
    {
        private string videoid;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.youtube_player);
            videoid = Intent.GetStringExtra("videoid");
            YouTubePlayerView player = FindViewById<YouTubePlayerView>(Resource.Id.youtube_view);
            // Initialization completes later through the listener. videoid is read first, so the
            // success callback can use it.
            player.Initialize(DeveloperKey.Key, this);
        }

        public void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored)
        {
            // A restored player resumes its own state, so loading the video again would restart
            // it.
            if (!wasRestored)
            {
                player.LoadVideo(videoid);
            }
        }

        public void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason)
        {
            // On failure only a toast appears, and the activity stays open.
            Toast.MakeText(this, "Error loading video", ToastLength.Short).Show();
        }
    }
}
