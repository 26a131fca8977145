using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using ModernHttpClient;

using Felipecsl.GifImageViewLibrary;

namespace BelveDex
{

    /// <summary>
    /// Album grid that pages albums from the server in blocks of gap entries while the user
    /// scrolls.
    /// </summary>
    public class photo_frag : Android.Support.V4.App.Fragment, AbsListView.IOnScrollListener
    {

        

        List<news_ih_class> mitems;

        public List<Bitmap> bitys;
        public int max;
        public int min;
        public int gap;

        public photo_grid_adapter adapter;

        /// <summary>
        /// wait blocks a second page request until the current one has been parsed; full stops
        /// paging once the server returns an empty slot.
        /// </summary>
        public bool wait;
        public bool full;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }


        public void setanim(GifImageView gif)
        {
            AssetManager assets = this.Context.Assets;
            byte[] lbytes;
            using (var streamReader = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (var memstream = new MemoryStream())
                {
                    streamReader.BaseStream.CopyTo(memstream);
                    lbytes = memstream.ToArray();
                }
            }
            gif.SetBytes(lbytes);
            gif.StartAnimation();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.photo_frag, container, false);
            // Starts true so OnScroll cannot ask for a page before the first response arrives.
            wait = true;
            full = false;
            GifImageView GifHolder = view.FindViewById<GifImageView>(Resource.Id.gifView_loading);
            setanim(GifHolder);

            mitems = new List<news_ih_class>();
            bitys = new List<Bitmap>();


            min = 0;
            gap = 10;
            // max of -1 means no total has been read yet; OnScroll uses it to keep min at 0 until
            // the first page is in.
            max = -1;

            adapter = new photo_grid_adapter(this.Context, mitems);

            GridView gridView = view.FindViewById<GridView>(Resource.Id.gridView);
            gridView.Adapter = adapter;
            gridView.SetOnScrollListener(this);
            try
            {
                using (WebClient wbclient = new WebClient())
                {
                    wbclient.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    wbclient.DownloadStringAsync(new Uri("http://news-portal.example/news/picture_load_new.php?load_count=" + min.ToString() + "&load_num=" + gap.ToString()));
                    // The handler is attached after the async call starts; the response comes back
                    // on a later callback, so it still gets caught.
                    wbclient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(AlbumPicsDownload);
                }
            }
            catch
            {
            }
            gridView.ItemClick += (sender, args) =>
            {
                if (Activity != null)
                {
                    MainActivity me = (MainActivity)Activity;
                    me.OpenPictureAlbumActivity(Convert.ToString(mitems[args.Position].id));
                }
            };
            return view;
        }



        /// <summary>
        /// Loads thumbnails from index st on; entries that already have a bitmap or have no link
        /// are skipped.
        /// </summary>
        public async Task loadimages(int st)
        {
            try
            {
                for (int i = st; i < mitems.Count; i++)
                {
                    if (mitems[i].Image == null)
                    {
                        if (mitems[i].img_link != "" && mitems[i].img_link != null)
                        {
                            Uri link = new Uri(mitems[i].img_link);
                            Bitmap picture = await GetImageBitmapFromUrl(link);
                            // bitys has the same indexes as mitems because every added item also
                            // adds a null slot.
                            bitys[i] = picture;
                            mitems[i].Image = bitys[i];
                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() => {
                                    adapter.NotifyDataSetChanged();
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "Error 701" + Convert.ToString(e), ToastLength.Short).Show();
            }
        }

        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {

            try
            {
                using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                using var response = await httpClient.GetAsync(url).ConfigureAwait(false);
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




        /// <summary>
        /// Fires when the last visible cell reaches the end of the grid; totalItemCount &gt; 0
        /// keeps an empty grid from paging.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {

            if (!full)
            {
                int lastInScreen = firstVisibleItem + visibleItemCount;

                if ((lastInScreen >= totalItemCount) && (totalItemCount > 0))
                {
                    if (!wait)
                    {
                        wait = true;
                        if (max != -1)
                        {
                            // For example, with gap 10 the second page asks for load_count=10, the
                            // third for 20.
                            min = min + gap;
                        }
                        try
                        {
                            using (WebClient wbclient = new WebClient())
                            {
                                wbclient.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                                wbclient.DownloadStringAsync(new Uri("http://news-portal.example/news/picture_load_new.php?load_count=" + min.ToString() + "&load_num=" + gap.ToString()));
                                wbclient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(AlbumPicsDownloadNext);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }




        public async void AlbumPicsDownload(object senderr, DownloadStringCompletedEventArgs ee)
        {
            if (View == null)
            {
                return;
            }
            if (ee.Error == null)
            {
                // Reply is fields split by "||||", five per album: id, image path, name, text,
                // date; newmems[0] is the first album's id.
                string[] newmems = ee.Result.Split(new string[] { "||||" }, StringSplitOptions.None);
                // A reply starting with "0" means no albums, so the loading panel stays up.
                if (newmems[0] != "0")
                {
                    if (max == -1)
                    {
                        max = Convert.ToInt32(newmems[0]);
                    }
                    // Reads exactly gap records; a shorter reply throws IndexOutOfRange when the
                    // index runs past the end of the array.
                    for (int alspic = 0; alspic < gap; alspic++)
                    {

                        // An id of 0 or less in a slot marks the end of the albums.
                        if (Convert.ToInt32(newmems[alspic * 5]) > 0)
                        {
                            mitems.Add(new news_ih_class()
                            {
                                id = Convert.ToInt32(newmems[alspic * 5]),
                                name = newmems[alspic * 5 + 2],
                                date = newmems[alspic * 5 + 4],
                                txt = newmems[alspic * 5 + 3],
                                img_link = "http://news-portal.example/news/" + newmems[alspic * 5 + 1]
                            });
                            bitys.Add(null);
                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() => {
                                    adapter.NotifyDataSetChanged();
                                });
                            }
                        }
                        else
                        {
                            full = true;
                        }

                    }

                    RelativeLayout loadingPanel = View.FindViewById<RelativeLayout>(Resource.Id.loadingPanel);
                    loadingPanel.Visibility = ViewStates.Gone;

                    GridView gridView = View.FindViewById<GridView>(Resource.Id.gridView);
                    gridView.Visibility = ViewStates.Visible;

                    // Cleared before loading the images so scrolling can ask for the next page
                    // while thumbnails download.
                    wait = false;
                    await this.loadimages(min);
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() => {
                            adapter.NotifyDataSetChanged();
                        });
                    }
                }
            }
            else
            {
                ((MainActivity)Activity).addfragment(new nointa(), "noint");
            }
        }


        public async void AlbumPicsDownloadNext(object senderr, DownloadStringCompletedEventArgs ee)
        {
            try
            {
                // Stays true if parsing throws, so after an error no further pages are requested.
                wait = true;
                if (ee.Error == null)
                {
                    string[] newmems = ee.Result.Split(new string[] { "||||" }, StringSplitOptions.None);
                    if (newmems[0] != "0")
                    {

                        for (int alspic = 0; alspic < gap; alspic++)
                        {

                            if (Convert.ToInt32(newmems[alspic * 5]) > 0)
                            {
                                mitems.Add(new news_ih_class()
                                {
                                    id = Convert.ToInt32(newmems[alspic * 5]),
                                    name = newmems[alspic * 5 + 2],
                                    date = newmems[alspic * 5 + 4],
                                    txt = newmems[alspic * 5 + 3],
                                    img_link = "http://news-portal.example/news/" + newmems[alspic * 5 + 1]
                                });
                                bitys.Add(null);
                                if (Activity != null)
                                {
                                    Activity.RunOnUiThread(() => {
                                        adapter.NotifyDataSetChanged();
                                    });
                                }
                            }
                            else
                            {
                                full = true;
                            }

                        }

                        wait = false;

                        await this.loadimages(min);
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() => {
                                adapter.NotifyDataSetChanged();
                            });
                        }
                    }
                }
            }
            catch
            {
                ((MainActivity)Activity).addfragment(new nointa(), "noint");
            }

        }

        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {

        }
    }


    /// <summary>
    /// Grid adapter for album thumbnails; it shares the mitems list with the fragment, so adds show
    /// up after NotifyDataSetChanged.
    /// </summary>
    public class photo_grid_adapter : BaseAdapter
    {
        Context context;
        public List<news_ih_class> mItems;

        public photo_grid_adapter(Context c, List<news_ih_class> items)
        {
            context = c;
            mItems = items;
        }

        public override int Count
        {
            get
            {
                return mItems.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // Views are reused here because all cells have the same layout.
            if (row == null)
            {
                row = LayoutInflater.From(context).Inflate(Resource.Layout.photo_grid_list_item, null, false);
            }

            squareimageview image = row.FindViewById<squareimageview>(Resource.Id.imaB);
            image.SetImageBitmap(mItems[position].Image);

            TextView title = row.FindViewById<TextView>(Resource.Id.tepatitlo);
            title.Text = mItems[position].name;

            return row;
        }


    }

}
