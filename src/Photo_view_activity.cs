using System;
using System.Net;
using System.Net.Http;
using System.Threading;


using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using ImageViews.Photo;
using ModernHttpClient;


namespace BelveDex
{
    /// <summary>
    /// Full-screen album viewer; a horizontal swipe longer than half the width moves to the next or
    /// previous picture and wraps around.
    /// </summary>
    [Activity(Label = "ATK News")]
    public class Photo_view_activity : AppCompatActivity
    {
        public float startX;
        public float layoutWidth;
        public LinearLayout layout;
        public PhotoView photoView;

        int amountofpics;
        int index;

        CancellationTokenSource source;
        string[] separatedString;




        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.album_pic_view_act);
            source = new CancellationTokenSource();
            amountofpics = 0;
            // Indexes start at 1; separatedString[0] is not used as a picture.
            index = 1;


            layout = FindViewById<LinearLayout>(Resource.Id.blkArts);
            photoView = FindViewById<PhotoView>(Resource.Id.imageViewPic);

            string albumid = Intent.GetStringExtra("albumid");

            try
            {
                using (WebClient wbclient = new WebClient())
                {
                    wbclient.DownloadStringAsync(new Uri("http://news-portal.example/news/picture_data.php?aid=" + albumid));
                    wbclient.DownloadStringCompleted += new DownloadStringCompletedEventHandler((object senderr, DownloadStringCompletedEventArgs ee) =>
                    {
                        if (ee.Error == null)
                        {
                            separatedString = ee.Result.Split(new string[] { "<br/>" }, StringSplitOptions.None);

                            // The reply has three entries that are not pictures, so for example 8
                            // pieces give pictures 1 to 5.
                            amountofpics = separatedString.Length - 3;
                            Loadimage(index, source.Token);
                        }
                        else
                        {
                            Finish();
                            Toast.MakeText(this, "Error 40123 : Error loading album", ToastLength.Short).Show();
                        }
                    });
                }
            }
            catch
            {
                Finish();
                Toast.MakeText(this, "Error 40123 : Error loading album", ToastLength.Short).Show();
            }


        }





        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down)
            {

                layoutWidth = layout.Width;
                startX = ev.GetX();
            }

            if (ev.Action == MotionEventActions.Up)
            {
                float deltaX = ev.GetX() - startX;
                float threshold = layoutWidth / 2;
                // A single & evaluates both sides; photoView is a field, so checking amountofpics
                // is harmless.
                if (photoView != null & amountofpics > 0)
                {
                    // A swipe while zoomed in pans the picture instead of changing it.
                    if (photoView.Scale <= 1)
                    {
                        if (Math.Abs(deltaX) > threshold)
                        {
                            if (deltaX < 0)
                            {

                                if (source != null)
                                {
                                    // Cancels the download still in flight so a slow earlier
                                    // picture cannot overwrite the new one.
                                    source.Cancel();
                                    source.Dispose();
                                }
                                source = new CancellationTokenSource();
                                index = index + 1;
                                if (index > amountofpics)
                                {
                                    index = 1;
                                }
                                Loadimage(index, source.Token);
                            }
                            else
                            {
                                if (source != null)
                                {
                                    source.Cancel();
                                    source.Dispose();
                                }
                                source = new CancellationTokenSource();
                                index = index - 1;
                                if (index <= 0)
                                {
                                    index = amountofpics;
                                }
                                Loadimage(index, source.Token);
                            }
                        }
                    }
                }

            }

            return base.DispatchTouchEvent(ev);

        }

        public async void Loadimage(int ind, CancellationToken ct)
        {
            try
            {
                photoView.SetImageResource(Resource.Drawable.Loading_I_T);
                Bitmap picture = await GetImageBitmapFromUrl(new Uri("http://news-portal.example/news/" + separatedString[ind]), ct);
                // Checked after the await because the inner helper swallows cancellation and
                // returns null.
                ct.ThrowIfCancellationRequested();
                photoView.SetImageBitmap(picture);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns null on a failed status, a network error or a cancel, and never throws.
        /// </summary>
        public async System.Threading.Tasks.Task<Bitmap> GetImageBitmapFromUrl(Uri url, CancellationToken ct)
        {

            try
            {
                using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                using var response = await httpClient.GetAsync(url, ct).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    using (var data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        Bitmap imageBitmap = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return imageBitmap;
                    }
                }
            }
            catch
            {

            }
            return null;
        }

    }
}
