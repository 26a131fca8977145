// Stand-in of Android.Media: the player prepares from its data source over the network, or from a
// raw resource, and the Device prints what it plays.
using System;
using System.Net.Http;
using Android.Content;
using Android.Platform;

namespace Android.Media
{
    public enum RingerMode { Normal = 2 }

    public class AudioManager : Java.Lang.Object
    {
        public RingerMode RingerMode => RingerMode.Normal;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        string source;
        IOnPreparedListener preparedListener;

        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }

        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }

        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer { source = Platform.Resource.Name("Raw", resid) };

        public void SetDataSource(string path) => source = path;

        public void SetOnPreparedListener(IOnPreparedListener listener) => preparedListener = listener;

        /// <summary>Fetches the data source, then tells the listener on the UI thread.</summary>
        public async void PrepareAsync()
        {
            var thread = Phone.BeginRequest();
            try
            {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    (await client.GetAsync(source).ConfigureAwait(false)).EnsureSuccessStatusCode();
                }
                Phone.Post(() => preparedListener?.OnPrepared(this));
            }
            catch (Exception e)
            {
                // A failure is only logged, so no listener hears of it and the player stays
                // unprepared.
                Phone.Log("sound: cannot prepare " + source + ": " + e.Message);
            }
            finally
            {
                Phone.EndRequest(thread);
            }
        }

        public void Start()
        {
            IsPlaying = true;
            Phone.Log("sound: play " + source);
        }

        public void Pause()
        {
            IsPlaying = false;
            Phone.Log("sound: pause " + source);
        }

        public void Stop()
        {
            IsPlaying = false;
            Phone.Log("sound: stop " + source);
        }
    }
}
