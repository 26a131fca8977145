using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using System.Threading.Tasks;
using ModernHttpClient;
using System.Net.Http;

namespace BelveDex
{
    /// <summary>
    /// Shows one picture from the link passed to the constructor.
    /// </summary>
    class comment_photo_dialog : Android.Support.V4.App.DialogFragment
    {

        public string pplink;
        public bool risenobo;
        public ImageView img;
        public comment_photo_dialog(string link)
        {
            pplink = link;
            risenobo = false;
        }
        /// <summary>
        /// The system re-creates fragments with this constructor, which loses the link, so such an
        /// instance flags itself and closes.
        /// </summary>
        public comment_photo_dialog()
        {
            risenobo = true;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (risenobo)
            {
                Toast.MakeText(this.Context, "Problem loading picture", ToastLength.Short).Show();
                // Only finds the dialog if the caller showed it with the "dialogphoto" tag.
                comment_photo_dialog shown = FragmentManager.FindFragmentByTag("dialogphoto") as comment_photo_dialog;
                if (shown != null)
                {
                    shown.Dismiss();
                }
            }

        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must run before the view is attached, which is why it happens here and not later.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            View v = inflater.Inflate(Resource.Layout.commentphoto, container, false);
            img = v.FindViewById<ImageView>(Resource.Id.imageView3);
            
            return v;
        }

        public override async void OnResume()
        {
            base.OnResume();
            if (risenobo)
            {
                return;
            }
            // This await returns on the UI context, so setting the image is allowed; a failed load
            // passes null, which leaves it empty.
            Bitmap picture = await GetImageBitmapFromUrl(new Uri(pplink));
            img.SetImageBitmap(picture);

        }
        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {

            try
            {
                var httpClient = new HttpClient(new NativeMessageHandler());

                var response = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    using (var data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        var image = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return image;
                    }

                }
            }
            catch
            {Activity?.RunOnUiThread(() => Toast.MakeText(this.Context, "Error loading picture...", ToastLength.Short).Show()); }

            // A non-success status also ends here and returns null, without the error toast.
            return null;
        }
    }
}
