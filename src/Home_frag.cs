using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using System.Net.Http;
using ModernHttpClient;
using static Android.Provider.ContactsContract.CommonDataKinds;
using Felipecsl.GifImageViewLibrary;

namespace BelveDex
{
    public class Home_frag : global::Android.Support.V4.App.Fragment, global::Android.Widget.AbsListView.IOnScrollListener
    {
        public bool ready;
        List<news_ih_class> mitems;
        ListView mlistview;
        public List<Bitmap> bitys;
        public int min;
        public int max;
        public int times;
        public int gap;
        public int limit;
        public int page;
        public int pagelimit;
        public news_home_listview_adapter adapter;
        public string cat;
        public bool digitsOnly;
        public bool shoote;
        public SwipeRefreshLayout refresher;
        public bool wait;
        public int lasttopicid;
        /// <summary>
        /// A purely numeric category string sets digitsOnly; "12" gives true, "audio" gives false.
        /// </summary>
        public Home_frag(string c)
        {        
            this.cat = c;
            int i;
            digitsOnly = int.TryParse(c, out i);
        }

        public Home_frag()
        {
            this.cat = "";
            digitsOnly = false;
        }
        public void setanim(GifImageView gif)
        {
            AssetManager assets = this.Context.Assets;
            byte[] buffer;
            // GifImageView.SetBytes takes a byte array, so the whole asset is copied into memory
            // first.
            using (StreamReader sr = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    buffer = ms.ToArray();
                }
            }
            gif.SetBytes(buffer);
            gif.StartAnimation();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           
            View view = inflater.Inflate(Resource.Layout.Home_layout,container,false);
            GifImageView gif = view.FindViewById<GifImageView>(Resource.Id.load_gif);
            setanim(gif);
            // Set before any load so OnScroll cannot page while the first batch is still loading.
            wait = true;
            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.replistswiperefresh);
            refresher.Refresh += delegate
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new Home_frag(cat), cat);
                }
            };
            ISharedPreferences data = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
            // The id is stored as a string, and "0" is used when no value has been saved yet.
            lasttopicid = System.Convert.ToInt32(data.GetString("highstid", "0"));
            mitems = new List<news_ih_class>();
            bitys = new List<Bitmap>();
            mlistview = view.FindViewById<ListView>(Resource.Id.lang2_listview_news);
            mlistview.SetOnScrollListener(this);
            adapter = new news_home_listview_adapter(Context, mitems,this);
            mlistview.Adapter = adapter;
            mlistview.ItemClick += (sender, e) =>
            {
                if (ready)
                {
                    switch (mitems[e.Position].type)
                    {
                        // The item type decides which reader fragment opens, and the id is passed
                        // as an int.
                        case "normal":
                            ((MainActivity)Activity).addfragment(new news_article_read_frag(System.Convert.ToInt32(mitems[e.Position].id),mitems[e.Position].type), "newsarticle");
                            break;
                        case "audio":
                            ((MainActivity)Activity).addfragment(new audio_article_read(System.Convert.ToInt32(mitems[e.Position].id), mitems[e.Position].type), "newsarticlesound");
                            break;
                        case "video":
                            ((MainActivity)Activity).addfragment(new video_article_view(System.Convert.ToInt32(mitems[e.Position].id), mitems[e.Position].type), "newsarticlevideo");
                            break;
                        case "Ads":
                            // For ad rows, cat holds the link to open. Ads without one do nothing
                            // when tapped.
                            if(mitems[e.Position].cat != "" && mitems[e.Position].cat != null)
                            {
                                ((MainActivity)Activity).openlink(mitems[e.Position].cat);
                            }
                            break;
                    }
                }
            };
            // The first request asks for gap items starting at min. ready stays false so taps are
            // ignored until items arrive.
            min = 0;
            max = 10;
            gap = 10;
            ready = false;
                using (WebClient download = new WebClient()){
                    try
                    {

                        download.DownloadStringCompleted += new DownloadStringCompletedEventHandler(downloader_amount_news);
                        download.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app_get_amount_news.php?cat=" + cat));
                        limit = 0;
                        page = 0;
                        pagelimit = 0;
                    }
                    catch (Exception ex)
                    {
                        if (Activity != null)
                        {
                            ((MainActivity)Activity).addfragment(new nointa(0,cat), "noint");
                        }
                        else
                        {
                            shoote = true;
                        }
                    }
                }
            
            return view;
        }
        public async Task loadimages(int st)
        {
            
            try
            {


                for (int i = st; i < mitems.Count; i++)
                {
                    // Ad images are loaded separately by LoadAndShowAdsImages, and items that
                    // already have an image are skipped, so calling this again does not refetch
                    // them.
                    if (mitems[i].type != "Ads")
                    {
                        if (mitems[i].Image == null)
                        {
                            Uri link = new Uri(mitems[i].img_link);
                            Bitmap picture = await GetImageBitmapFromUrl(link);
                            bitys[i] = picture;
                            mitems[i].Image = bitys[i];
                           
                            if (Activity != null)
                            {
                                // The Activity check guards against the fragment having been
                                // detached while the image was downloading.
                                Activity.RunOnUiThread(() =>
                                {
                                    adapter.NotifyDataSetChanged();
                                });
                            }
                        }
                    }
                }
            }catch(Exception e)
            {
                Toast.MakeText(Application.Context, "Error 101" + e.ToString(), ToastLength.Short).Show();
            }
        }
        public async void Next_News_Download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    // Each response is "<br>"-separated: sep[0] is the record count, then 8 fields
                    // per record (id, name, type, img_link, date, cat, commsnum, viewsum). Record
                    // i starts at sep[i*8+1], so for i = 1 the id is sep[9] and viewsum is
                    // sep[16].
                    string[] sep = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    times = System.Convert.ToInt32(sep[0]);
                    for (int i = 0; i < times; i++)
                    {
                        mitems.Add(new news_ih_class
                        {
                            img_link = sep[(i * 8) + 4],
                            name = sep[(i * 8) + 2],
                            txt = "",
                            type = sep[(i * 8) + 3],
                            id = System.Convert.ToInt32(sep[(i * 8) + 1]),
                            date = sep[(i * 8) + 5],
                            cat = sep[(i*8) + 6],
                            viewsum = sep[(i * 8) + 8],
                            commsnum = sep[(i * 8) + 7]
                        });

                        // bitys must stay index-aligned with mitems, because loadimages writes
                        // bitys[i] for mitems[i]; add or insert in both lists together.
                        bitys.Add(null);
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                adapter.NotifyDataSetChanged();
                            });
                        }
                    }
                    // Rows become clickable only once the parsed items are in mitems.
                    ready = true;
                    await loadimages(min);
                    // Only a batch of more than five items requests a banner ad.
                    if (times > 5)
                    {
                        using WebClient client = new WebClient();
                        client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ads_download);
                        client.DownloadStringAsync(new Uri("http://newsportal.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));

                    }
                }
            }
            catch
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
        }
        public async void get_news_from_source(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {


                if (e.Error == null)
                {
                    // On the first successful batch, the loading panel is hidden and the content
                    // shown.
                    RelativeLayout loading = View.FindViewById<RelativeLayout>(Resource.Id.lang2_dload);
                    loading.Visibility = ViewStates.Gone;
                    LinearLayout content = View.FindViewById<LinearLayout>(Resource.Id.cont3_1);
                    content.Visibility = ViewStates.Visible;
                    string[] sep = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    times = System.Convert.ToInt32(sep[0]);
                    string headline = "";
                    for (int i = 0; i < times; i++)
                    {
                        mitems.Add(new news_ih_class
                        {
                            
                            img_link = sep[(i * 8)+4],
                            name = sep[(i * 8) + 2],
                            txt = "",
                            type = sep[(i * 8) + 3],
                            id = System.Convert.ToInt32(sep[(i * 8) + 1]),
                            date = sep[(i * 8) + 5],
                            cat = sep[(i * 8) + 6],
                            viewsum = sep[(i * 8) + 8],
                            commsnum = sep[(i * 8) + 7]
                        });

                        bitys.Add(null);
                        // Titles are joined with " :: ", for example "A :: B :: C" for three
                        // items.
                        if (i == 0)
                        {
                            headline += sep[(i * 8) + 2];
                        }else
                        {
                            headline = headline + " :: " + sep[(i * 8) + 2];
                        }
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                adapter.NotifyDataSetChanged();
                            });
                        }
                    }
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            // Asks for two video items, which is the count LoadVideosAriba checks
                            // for.
                            client.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app3_get_news_fromtype.php?min=0&max=2&cat=video"));
                            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(LoadVideosAriba);
                        }
                    }
                    catch { }
                    ready = true;
                    ((MainActivity)Activity).SetHeadline(headline);
                    await loadimages(0);
                    // Same ad rule as Next_News_Download: only a batch of more than five items
                    // requests one.
                    if (times > 5)
                    {
                        using WebClient client = new WebClient();
                        client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ads_download);
                        client.DownloadStringAsync(new Uri("http://newsportal.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));

                    }

                }
                else
                {
                    if (Activity != null)
                    {
                        ((MainActivity)Activity).addfragment(new nointa(),"nointernet");
                    }
                    else
                    {
                        // Marks the failure when no Activity is attached to show the no-connection
                        // screen.
                        shoote = true;
                    }
                }
            }
            catch
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
        }
        public async void LoadVideosAriba(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {


                if (e.Error == null) 
                {
                    String[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    // This only runs for a reply holding exactly two records. The first record's
                    // image is field 4 and its id is field 1; the second record's are fields 12
                    // and 9 (8 + 4, 8 + 1). Both are attached to the first list item.
                    if (separatedString[0] == "2")
                    {
                        mitems[0].img_link_two = separatedString[4];
                        mitems[0].img_link_three = separatedString[12];
                        Bitmap bp = await GetImageBitmapFromUrl(new Uri(mitems[0].img_link_two));
                        mitems[0].vid_up = bp;
                        Bitmap bp2 = await GetImageBitmapFromUrl(new Uri(mitems[0].img_link_three));
                        mitems[0].vid_down = bp2;
                        mitems[0].id_viddown = separatedString[9];
                        mitems[0].id_vidup = separatedString[1];
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                adapter.NotifyDataSetChanged();
                            });
                        }
                    }
                }
            }
            catch { }
        }
        public void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string[] sep = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);

                Random random = new Random();
                // The upper bound of Random.Next is exclusive, so the ad goes at index min + 1 or
                // min + 2; with min = 0 that is row 1 or 2.
                int adposition = random.Next(min + 1, min + 3);
                // A leading "0" means there is no ad. Otherwise a single ad's fields are read from
                // fixed positions 2 to 5.
                if (sep[0] != "0")
                {
                    mitems.Insert(adposition, new news_ih_class
                    {
                        adsize = sep[5],
                        img_link = sep[2],
                        name = "",
                        txt = sep[4],
                        type = "Ads",
                        id = 0,
                        date = "",
                        cat = sep[3]
                    });
                    // Insert a null at the same index so bitys stays aligned with mitems after the
                    // ad shifts later rows down.
                    bitys.Insert(adposition, null);
                    LoadAndShowAdsImages(adposition);
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                    }
                }
            }
            // Cleared whatever the result, so the next scroll to the bottom can request another
            // page.
            wait = false;
        }
        public async void LoadAndShowAdsImages(int st)
        {
            try
            {
                int i = st;
                // This loop runs exactly once, for index st.
                while (i < st + 1)
                {
                    if (mitems[i].type == "Ads")
                    {
                        Bitmap picture = await GetImageBitmapFromUrl(new Uri(mitems[i].img_link));
                        mitems[i].Image = picture;
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                adapter.NotifyDataSetChanged();
                            });
                        }
                    }
                    i++;
                }
            }
            catch (Exception e)
            {

            }
        }
        public void downloader_amount_news(object sender, DownloadStringCompletedEventArgs e)// after getting limit.
        {

            using WebClient downloader = new WebClient();
            if (e.Error == null)
            {
                String[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                int count;
                bool parsed = int.TryParse(separatedString[0], out count);
                if (parsed)
                {
                    if (cat == "audio" || cat == "video")
                    {
                        downloader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(get_news_from_source);
                        // The max parameter carries the page size (gap), not the running max
                        // field. Audio and video categories use the by-type endpoint.
                        downloader.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app3_get_news_fromtype.php?min=" + min.ToString() + "&max=" + gap.ToString() + "&cat=" + cat));
                    } else
                    {
                        downloader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(get_news_from_source);
                        downloader.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app3_get_news.php?min=" + min.ToString() + "&max=" + gap.ToString() + "&cat=" + cat));
                    }
                    // Example: with limit = 25 and gap = 10, pages = 2 and rest = 5, so pagelimit
                    // = 3. With limit <= gap, pagelimit is 1.
                    limit = System.Convert.ToInt32(separatedString[0]);

                    page = 1;
                    if (limit > gap)
                    {
                        int pages = limit / gap;
                        int rest = limit % gap;
                        pagelimit = pages;
                        if (pagelimit == 0)
                        {
                            pagelimit++;
                        }
                        if (rest != 0 && pages != 0)
                        {
                            pagelimit++;
                        }
                    }
                    else
                    {
                        pagelimit = 1;
                    }
                    // Field 1 is compared with the "highstid" value saved in preferences; a larger
                    // value turns on the new-topic indicator.
                    if (System.Convert.ToInt32(separatedString[1]) > lasttopicid)
                    {
                        ((MainActivity)Activity)?.displayNotiTopic(true);
                    }
                } else
                {
                    if (Activity != null)
                    {
                        ((MainActivity)Activity).addfragment(new nointa(),"nointernet");
                    }
                    else
                    {
                        shoote = true;
                    }
                }
            }
            else
            {
                if (Activity != null)
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
                else
                {
                    shoote = true;
                }
            }



        }
        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {
            try
            {
                using HttpClient client = new HttpClient(new NativeMessageHandler());
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    using (var data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        // ConfigureAwait(false) lets the continuation run off the UI thread, so
                        // callers must use RunOnUiThread before touching the adapter.
                        Bitmap picture = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return picture;
                    }
                }
            }
            catch{}

            // Returns null on a non-success status or any exception, so callers may store a null
            // image.
            return null;
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            int lastInScreen = firstVisibleItem + visibleItemCount;
            int lastInTotal = totalItemCount;
            // The last row is on screen when first visible + visible count reaches the total. wait
            // keeps a second page request from starting while one is in flight.
            if (lastInScreen >= lastInTotal && totalItemCount > 0 && !wait)
            {
                wait = true;
                LoadMoreNews();
            }
        }
        private void LoadMoreNews()
        {
                // Advances the window by gap. From the initial 0..10 with gap 10, the first call
                // gives min = 11, max = 20.
                min = max + 1;
                max = max + gap;
            try
            {
                using (WebClient downloader = new WebClient())
                {
                    if (cat == "audio" || cat == "video")
                    {
                        downloader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Next_News_Download);
                        downloader.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app3_get_news_fromtype.php?min=" + min.ToString() + "&max=" + gap.ToString() + "&cat=" + cat));
                    } else
                    {
                        downloader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Next_News_Download);
                        downloader.DownloadStringAsync(new Uri("http://www.newsportal.example/pais/app3_get_news.php?min=" + min.ToString() + "&max=" + gap.ToString() + "&cat=" + cat));
                    }
                }
            }catch
            {
                Toast.MakeText(Application.Context, "Error loading contents...", ToastLength.Short).Show();
            }
        }
    }
}
