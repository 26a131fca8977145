using System;
using System.Collections.Generic;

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
using System.Net;
using System.IO;
using System.Net.Http;
using Felipecsl.GifImageViewLibrary;

namespace BelveDex
{
    /// <summary>
    /// Lists all comments of one article: text is fetched when the view is created, and pictures
    /// are fetched afterwards.
    /// </summary>
    class comments_dialog : Android.Support.V4.App.DialogFragment
    {

        public List<comments_base> comments;
        public int id,full;
        public bool risenobo;
        public string[] pplink;
        public comments_adapter adapter;
        public comments_dialog(int articleid)
        {
            id = articleid;
            risenobo = false;
        }
        /// <summary>
        /// The system re-creates the fragment with this constructor, which loses the article id, so
        /// the instance dismisses itself.
        /// </summary>
        public comments_dialog()
        {
            risenobo = true;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if(risenobo)
            {
                // Direct cast: the fragment tagged "dialog" must be a comments_dialog or this
                // throws.
                comments_dialog shown = (comments_dialog)FragmentManager.FindFragmentByTag("dialog");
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
        public void setanim(GifImageView gif)
        {
            byte[] gifBytes;
            var assets = this.Context.Assets;
            // GifImageView takes raw bytes, so the asset is read fully into memory.
            using (var stream = new StreamReader(assets.Open("loadinggg.gif")))
            using (var memory = new MemoryStream())
            {
                stream.BaseStream.CopyTo(memory);
                gifBytes = memory.ToArray();
            }
            gif.SetBytes(gifBytes);
            gif.StartAnimation();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            View v = inflater.Inflate(Resource.Layout.dialoglstt, container, false);
            ListView lst = v.FindViewById<ListView>(Resource.Id.listView0);
            GifImageView gif = v.FindViewById<GifImageView>(Resource.Id.gif_anim);
            setanim(gif);
            comments = new List<comments_base>();
            
            try
            {
                string[] s;
                using (WebClient wc = new WebClient())
                {
                    // DownloadString blocks the calling thread, here the UI thread, until the
                    // reply arrives.
                    var json = wc.DownloadString("http://www.app-backend.example/pais/app2_get_article_all_comments.php?idd=" + id.ToString());
                    // Reply is the count followed by text, date, name and picture link for each
                    // comment, all separated by "<br>".
                    s = json.Split(new string[] { "<br>" }, StringSplitOptions.None);
                }
                // "0" means no comments; the empty list is still shown.
                if (s[0] != "0")
                {
                    // Limits the count to complete groups of four; with 10 parts, (10-1)/4 = 2, so
                    // a declared 5 gives 2 and a negative count gives 0.
                    int available = (s.Length - 1) / 4;
                    full = Math.Max(0, Math.Min(Convert.ToInt32(s[0]), available));
                    pplink = new string[full + 1];
                    for (int i = 0; i < full; i++)
                    {
                        comments.Add(new comments_base
                        {
                            Text = s[i * 4 + 1],
                            date = s[i * 4 + 2],
                            name = s[i * 4 + 3],
                            plink = s[i * 4 + 4],
                        });


                    }
                }





                adapter = new comments_adapter(this.Context, comments);
                lst.Adapter = adapter;
                RelativeLayout loading = v.FindViewById<RelativeLayout>(Resource.Id.relrela);
                loading.Visibility = ViewStates.Gone;
                LinearLayout content = v.FindViewById<LinearLayout>(Resource.Id.linearLayout3);
                content.Visibility = ViewStates.Visible;
            }
            catch (Exception)
            {
                // Any failure, including a malformed reply, closes the dialog after the toast.
                Toast.MakeText(this.Context, "There is no internet connection available", ToastLength.Short).Show();

                comments_dialog shown = (comments_dialog)FragmentManager.FindFragmentByTag("dialog");
                if (shown != null)
                {
                    shown.Dismiss();
                }

            }










            return v;
        }

        public override async void OnResume()
        {
            base.OnResume();
            // Pictures load one at a time in list order, and the list refreshes after each one.
            for (int i = 0; i < full; i++)
            {

                if (comments[i].plink != "")
                {
                    Bitmap picture = await GetImageBitmapFromUrl(new Uri(comments[i].plink));
                    comments[i].Bitmap = picture;
                    // Activity can become null while awaiting if the dialog is closed, and then
                    // the refresh is skipped.
                    Activity?.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });
                }
                
            }
        }
        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {
            try
            {
                using var httpClient = new HttpClient(new NativeMessageHandler());

                using var response = await httpClient.GetAsync(url).ConfigureAwait(false);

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
            { }

            // Any failure yields null, which leaves that row's picture blank.
            return null;
        }
    }
}
