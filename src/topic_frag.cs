using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Method;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Security;
using System.Security.Cryptography.X509Certificates;
using Android.Transitions;
using Android.Views.Animations;
using Android.Webkit;
using Android.Graphics;
using Java.Util;
using Orientation = Android.Widget.Orientation;
using Environment = Android.OS.Environment;
using Android.Provider;
using Android.Support.V4.Widget;
using Android.Text.Style;
using Android.Text.Util;
using Android.Util;
using Android.Views.InputMethods;
using Java.IO;
using Java.Lang;
using Xamarin.Android;
using Xamarin.Android.Net;
using Activity = Android.App.Activity;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using File = Java.IO.File;
using TextView = Android.Widget.TextView;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Fragment = Android.Support.V4.App.Fragment;
using Uri = System.Uri;
using JavaObject = Java.Lang.Object;
using ModernHttpClient;
using Android.Support.V4.Content.Res;
using Android.Icu.Util;
using Felipecsl.GifImageViewLibrary;
using Android.Support.V7.Widget;

namespace BelveDex
{
    /// <summary>
    /// Infinite-scroll topic list. mitems and bitys stay index-aligned. Index 0 is the header row
    /// with a null bitmap, and every row added or inserted into mitems gets a null at the same
    /// index in bitys. That lets loadimages write bitys[i] for mitems[i].
    /// </summary>
    public class Topic_Frag : Fragment,AbsListView.IOnScrollListener
    {
        public bool ready;
        private List<TopicClass> mitems;
        private ListView mlistview;
        public List<Bitmap> bitys;
        
        /// <summary>
        /// min is the offset sent to the server, and gap is the page size sent as the "max"
        /// parameter. max itself is only used to compute the next min.
        /// </summary>
        public  int min,max,times,gap,limit,page,pagelimit;
        public TopicListViewAdapter adapter;
        public string cat;
        public bool digitsOnly;
        public bool shoote;
        public bool wait;
        private SwipeRefreshLayout refresher;
        /// <summary>
        /// This is the largest topic id seen so far. It is persisted under the key "highstid", and
        /// reads and writes must use that exact spelling.
        /// </summary>
        public int highestid;
        /// <summary>
        /// GifImageView takes raw bytes, so the bundled GIF is copied fully into memory before the
        /// animation starts.
        /// </summary>
        public void setanim(GifImageView gif)
        {
            Android.Content.Res.AssetManager assets = Context.Assets;
            byte[] bytes;
            using (StreamReader sr = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    bytes = ms.ToArray();
                }
            }

            gif.SetBytes(bytes);
            gif.StartAnimation();
        }
      public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.topic_frag, container, false);
            var imp = view.FindViewById<GifImageView>(Resource.Id.imageView2);
            setanim(imp);
            // This starts true so OnScroll cannot request a second page while the first is
            // loading. ads_download clears it.
            wait = true;
            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            // Pull-to-refresh swaps in a new Topic_Frag, which resets paging, the list and
            // highestid from scratch.
            refresher.Refresh += (object a, EventArgs b) =>
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new Topic_Frag(), "topiko");
                }
            };
         
            ISharedPreferences pref = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
            string name = pref.GetString("name", "Anonimo");
            string deviceid = pref.GetString("deviceid", "0");
            string imageurl = pref.GetString("image_url", "");
            string savedhighest = pref.GetString("highstid", "0");
            // The stored value must be numeric, or Convert.ToInt32 throws. When nothing is stored,
            // the default "0" is used.
            highestid = Convert.ToInt32(savedhighest);
            mitems = new List<TopicClass>();
            // The header row sits at position 0, and tapping it opens post creation.
            mitems.Add(new TopicClass {type = "header",name = name, imageString = imageurl});
            bitys = new List<Bitmap>();
            // This placeholder keeps bitys aligned with the header row.
            bitys.Add(null);
            mlistview = view.FindViewById<ListView>(Resource.Id.list_data_view2);
            mlistview.SetOnScrollListener(this);
            adapter = new TopicListViewAdapter(Context, mitems);
            mlistview.Adapter = adapter;
            mlistview.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                if (e.Position == 0)
                {
                    ((MainActivity)Activity).addfragment(new  topic_create_post(), "topiccreatepost");
                }
                else if (mitems[e.Position].type != "Ads")
                {
                    ((MainActivity)Activity).addfragment(new topic_frag_read(mitems[e.Position].id,Convert.ToInt32(mitems[e.Position].commsnum)), "topicread");
                }
                else
                {
                    // For ad rows, cat holds the link opened on tap. Ads whose cat is null or
                    // empty do nothing.
                    if(mitems[e.Position].cat != "" && mitems[e.Position].cat != null){
                    ((MainActivity)Activity).openlink(mitems[e.Position].cat);
                    }

                }
            };
            // The first page is offset 0, size 10. LoadMoreTopics then moves to min = max + 1.
            min = 0;
            max = 10;
            gap = 10;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_get_amount_topics.php"));
                    client.DownloadStringCompleted += (object senderr, DownloadStringCompletedEventArgs ee) =>
                    {
                        if (ee.Error == null)
                        {
                            string[] separatedString = ee.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                            // A count of "0" leaves limit unchanged.
                            if (separatedString[0] != "0")
                            {
                                int amounttl = Convert.ToInt32(separatedString[0]);
                                limit = amounttl;

                            }
                        }
                        else
                        {
                            ((MainActivity)Activity)?.addfragment(new nointa(0,cat), "noint");
                        }
                    };

                }
            }
            catch
            {
                ((MainActivity)Activity).addfragment(new nointa(0,cat), "noint");
            }
            finally
            {
                // This runs even if the count request failed, so the first page is always
                // requested.
                using (WebClient client = new WebClient())
                {

                    try
                    {
                        client.DownloadStringCompleted += downloader_topic;
                        // The server receives the offset min and the page size gap, not max.
                        client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_get_topics.php?min="+min.ToString()+"&max="+gap.ToString()));
                         limit = 0;
                         page = 0;
                         pagelimit = 0;
                    }
                    catch (System.Exception ex)
                    {
                        if (Activity != null)
                        {
                            ((MainActivity) Activity).addfragment(new nointa(0,cat), "noint");
                        }
                        else
                        {
                            // This records a failed request while no activity was attached to show
                            // the no-internet screen.
                            shoote = true;
                        }
                    }
                }
            }

            return view;
        }
        /// <summary>
        /// Page format: token 0 is the record count n, followed by n records of 8 tokens each.
        /// Record i spans 8i+1 to 8i+8: id, name, image url, text, views, date, comment count,
        /// starter name. For example, with i = 1 the id is at 9 and the starter name at 16. A short
        /// reply throws, and the catch shows the no-internet fragment.
        /// </summary>
        private void downloader_topic(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    times = Convert.ToInt32(separatedString[0]);

                    for (int i = 0; i < times; i++)
                    {
                        // The preference is written whenever a larger id appears. Commit writes
                        // synchronously, once for each new maximum.
                        if (Convert.ToInt32(separatedString[i*8+1]) > highestid)
                        {
                            highestid = Convert.ToInt32(separatedString[i*8+1]);
                            ISharedPreferences pref = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                            ISharedPreferencesEditor edit = pref.Edit();
                            edit.PutString("highstid", highestid.ToString());
                            edit.Commit();
                        }
                          mitems.Add(new TopicClass
                            {
                                type = "topic",
                                name = separatedString[i * 8+2],
                                id = separatedString[i * 8+1],
                                txt = separatedString[i * 8+4],
                                imageString = separatedString[i * 8+3],
                                date = separatedString[i * 8+6],
                                commsnum = separatedString[i * 8+7],
                                viewsum = separatedString[i * 8+5],
                                topicStartName = separatedString[i * 8+8],
                                Image = null
                            });
                            // A null placeholder keeps bitys aligned with the row just added.
                            bitys.Add(null);
                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });

                            }
                    }
                    RelativeLayout loading = View.FindViewById<RelativeLayout>(Resource.Id.relative_for_loading_something);
                    loading.Visibility = ViewStates.Gone;

                    LinearLayout container = View.FindViewById<LinearLayout>(Resource.Id.bot_container_linear);
                    container.Visibility = ViewStates.Visible;
                    // Pages with more than 5 topics first fetch an ad, and ads_download then
                    // starts loadimages. Smaller pages load images straight away.
                    if (times > 5)
                    {
                        using WebClient client = new WebClient();
                        client.DownloadStringCompleted += ads_download;
                        client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
                    }
                    else
                    {
                        loadimages(min);
                    }
                }
                else
                {
                    ((MainActivity)Activity)?.addfragment(new nointa(0,cat), "noint");
                }
            }
            catch
            {
                ((MainActivity)Activity)?.addfragment(new nointa(0,cat), "noint");
            }
        }
        /// <summary>
        /// Loads the picture for the single row st, since the loop runs once. Image is cleared
        /// first so the row redraws without a stale bitmap. Errors are swallowed.
        /// </summary>
        public async  void LoadAndShowAdsImages(int st)
        {
            try
            {
                for (int i = st; i < st + 1; i++)
                {
                    if (mitems[i].type == "Ads")
                    {
                        mitems[i].Image = null;
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });

                        }
                        Bitmap imageBitmap = await GetImageBitmapFromUrl(new System.Uri(mitems[i].img_link));
                        mitems[i].Image = imageBitmap;
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
       /// <summary>
       /// Ad reply tokens: 0 is "0" when there is no ad, 2 is the image url, 3 the tap link, 4 the
       /// text and 5 the size.
       /// </summary>
       private void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            if(e.Error == null)
            {
                string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);

                System.Random rand = new System.Random();
                // The upper bound is exclusive, so the ad lands at min + 1 or min + 2. On the
                // first page (min 0) that is position 1 or 2, always after the header.
                int adposition = rand.Next(min + 1, min + 3);
                if (separatedString[0] != "0")
                {
                    mitems.Insert(adposition, new TopicClass
                    {
                        adsize = separatedString[5],
                        img_link = separatedString[2],
                        name = "",
                        txt = separatedString[4],
                        type = "Ads",
                        id = "0",
                        date = "",
                        cat = separatedString[3],

                    });
                    // Inserting at the same index keeps the two lists aligned, and both shift
                    // later rows down by one.
                    bitys.Insert(adposition, null);
                    LoadAndShowAdsImages(adposition);   
                    loadimages(min);
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });

                    }
                }

            }
            // This clears even when the ad request failed, which re-enables scroll loading.
            wait = false;

        }
       /// <summary>
       /// Walks from index st to the end. It loads every topic picture not yet loaded and the
       /// header's profile picture, one at a time, so rows fill in order. Rows with an empty
       /// imageString are skipped. An exception stops the walk and shows a toast with the exception
       /// text.
       /// </summary>
       public async Task loadimages(int st)
        {
           try
            {
            for (int i = st;i < mitems.Count;i++)
            {
                // Ads and the header are left out here. Ads use LoadAndShowAdsImages, and the
                // header uses ProfilePic instead of Image.
                if (mitems[i].type != "Ads" && mitems[i].Image == null && mitems[i].type != "header" && mitems[i].imageString != "")
                {
                    Uri uri = new Uri(mitems[i].imageString);
                    Bitmap imageBitmap = await GetImageBitmapFromUrl(uri);
                    bitys[i] = imageBitmap;
                    mitems[i].Image = bitys[i];
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });
                    }
                }
                else if (mitems[i].type == "header" && mitems[i].ProfilePic == null && mitems[i].imageString != "")
                {
                    Uri uri = new Uri(mitems[i].imageString);
                    Bitmap imageBitmap = await GetImageBitmapFromUrl(uri);
                    bitys[i] = imageBitmap;
                    mitems[i].ProfilePic = bitys[i];
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });
                    }
                }
                
            }
            
            }
            catch (System.Exception ex)
            {
             Toast.MakeText(Android.App.Application.Context, "Error 101" + ex,ToastLength.Short).Show();
            }
            
            
        }
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {

        }
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            // For example, with firstVisibleItem 5 and 6 visible rows, lastInScreen is 11. With 11
            // items in total, the next page is requested.
            int lastInScreen = firstVisibleItem + visibleItemCount;

            // next line is triggered when you reach last item, if last item visible
            if ((lastInScreen >= totalItemCount) && totalItemCount > 0 && !wait)
            {
                // This is set before the request so that further scroll events don't start
                // duplicate page loads.
                wait = true;
                LoadMoreTopics();

            }

        }
        private void LoadMoreTopics()
        {
            
            // Example: the first window is 0..10, then min becomes 11 and max 20, then 21..30.
            min = max + 1;
            max = max + gap;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadStringCompleted += Next_Topic_Download;
                    client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_get_topics.php?min="+min.ToString()+"&max="+gap.ToString()));
                }
            }
            catch
            {
                Toast.MakeText(Android.App.Application.Context, "Error loading contents...", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Same 8-token record format as downloader_topic, but highestid is not updated here.
        /// </summary>
        private async void Next_Topic_Download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    times = Convert.ToInt32(separatedString[0]);
                    for (int i = 0; i < times; i++)
                    {
                        mitems.Add(new TopicClass
                        {
                            type = "topic",
                            name = separatedString[i * 8 + 2],
                            id = separatedString[i * 8 + 1],
                            txt = separatedString[i * 8 + 4],
                            imageString = separatedString[i * 8 + 3],
                            date = separatedString[i * 8 + 6],
                            commsnum = separatedString[i * 8 + 7],
                            viewsum = separatedString[i * 8 + 5],
                            topicStartName = separatedString[i * 8 + 8],
                           
                        });
                        bitys.Add(null);
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() => { adapter.NotifyDataSetChanged(); });
                        }

                    }
                    ready = true;
                    // Pictures for the new page are awaited before any ad is requested.
                    await loadimages(min);
                    if (times > 5)
                    {
                        using WebClient client = new WebClient();
                        client.DownloadStringCompleted += ads_download;
                        client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
                    }
                    else
                    {
                        loadimages(min);
                    }
                }
            }
            catch
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new nointa(),"nointernet");
                }
            }
        }

        /// <summary>
        /// Returns null on a non-success status or any exception, and callers store that null.
        /// ConfigureAwait(false) keeps the download and decode off the UI context, so callers post
        /// adapter updates with RunOnUiThread.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(System.Uri url)
        {
            try
            {
            Bitmap imageBitmap = null;

            using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());

            using HttpResponseMessage imageResponse = await httpClient.GetAsync(url).ConfigureAwait(false);
            if (imageResponse.IsSuccessStatusCode)
            {
                using (var data = await imageResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                   var picture =  await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                   return picture;
                }
            }
            return imageBitmap;
            }
            catch
            {

            }
            return null;
        }
    }
        
}
