using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Java.Lang;
using System.Net.Http;
using Felipecsl.GifImageViewLibrary;
using Android.Graphics.Drawables;

namespace BelveDex
{
    /// <summary>
    /// Fragment that shows one video article. Loading is a chain of callbacks: OnCreateView
    /// requests the article, download_pic_news stores its fields and requests the ad banner, and
    /// ads_download binds the views, loads comments and pictures, then requests the attachment
    /// list.
    /// </summary>
    public class video_article_view : Android.Support.V4.App.Fragment
    {
        public Android.Webkit.WebView main;
        public Button presstoget;
        public string name;
        public string piclink;
        public string text;
        public string date;
        public string category;
        public string vidl;
        public string topicName;
        public string headhead;
        public Bitmap bit;
        public ImageView img;
        public ImageView imgcaps;
        public ImageView localads;
        public int id;
        public int picCount;
        public int numcomments;
        public LinearLayout commentLayout1;
        public LinearLayout commentLayout2;
        public LinearLayout commentLayout3;
        public TextView comment_txt;
        public TextView comment2_txt;
        public TextView comment3_txt;
        public ImageView com_image;
        public ImageView com_image2;
        public ImageView com_image3;
        public TextView date_txt;
        public TextView date2_txt;
        public TextView date3_txt;
        public TextView text_text;
        public TextView text_name;
        public TextView nam_txt;
        public TextView nam2_txt;
        public TextView nam3_txt;
        public TextView text_ex;
        public TextView follow;
        public TextView viewmore;
        public TextView share;
        public TextView abheader;
        public TextView comment;
        public View view;
        public string[] realpic;
        public string[] separatedStrings;
        public string[] compic;
        public string[] adsstrings;
        public bool risenobo;
        public string type;
        public bool follornah;
        public int retries;
        /// <summary>
        /// i is the article id used in every request. risenobo false lets OnCreateView start the
        /// article download.
        /// </summary>
        public video_article_view(int i , string t)
        {
            id = i;
            risenobo = false;
            type = t;
        }

        /// <summary>
        /// Without an article id there is nothing to load, so risenobo is set and OnCreateView
        /// shows the no-internet fragment. A freshly constructed fragment is not attached yet, so
        /// Activity is normally null here and the redirect happens in OnCreateView.
        /// </summary>
        public video_article_view()
        {
            risenobo = true;
            if (Activity != null)
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Reads the whole GIF asset into memory because SetBytes takes a byte array. Open throws
        /// if the asset name does not exist.
        /// </summary>
        public void setanim(GifImageView pic)
        {
            Android.Content.Res.AssetManager assets = this.Context.Assets;

            byte[] bytes;
            using (StreamReader streamReader = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    streamReader.BaseStream.CopyTo(memoryStream);
                    bytes = memoryStream.ToArray();
                }
            }
            pic.SetBytes(bytes);
            pic.StartAnimation();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            view = inflater.Inflate(Resource.Layout.fragment_video_article_view, container, false);
            GifImageView pic = view.FindViewById<GifImageView>(Resource.Id.loadinggg);
            setanim(pic);
            using (var client = new WebClient())
            {
                if (risenobo == false)
                {
                    // The handler is attached before the download starts so the completion event
                    // cannot be missed.
                    client.DownloadStringCompleted += download_pic_news;
                    client.DownloadStringAsync(new Uri("http://news-backend.example/pais/app2_get_picture.php?id=" + id));
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }

            return view;
        }


        /// <summary>
        /// Converts dp to whole pixels for the current screen density; the cast truncates. For
        /// example, 175 dp at density 2.0 gives 350 px. A null context returns 0.
        /// </summary>
        public int ConvertDpIntoPx(Context mcontext, float ourdpmeasure)
        {
            if (mcontext == null)
            {
                return 0;
            }
            else
            {
                Android.Content.Res.Resources r = mcontext.Resources;
                int px = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ourdpmeasure, r.DisplayMetrics);
                return px;
            }
        }



        /// <summary>
        /// Handler for the ad banner response, whose fields are split on "&lt;br&gt;". Field 3 is
        /// the click link and field 5 == "1" selects the taller banner. It is async void because it
        /// is an event handler. The outer catch keeps any exception from leaving the event.
        /// </summary>
        public async void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    adsstrings = e.Result.Split(new[] { "<br>" }, StringSplitOptions.None);
                    localads = view.FindViewById<ImageView>(Resource.Id.localads);
                    localads.Click += delegate
                    {
                        // The link is read when the user taps, not when the handler is attached,
                        // and an empty link does nothing.
                        if (adsstrings.Length > 3 && adsstrings[3] != "")
                            ((MainActivity)Activity).openlink(adsstrings[3]);
                    };
                    if (adsstrings.Length > 5 && adsstrings[5] == "1")
                    {
                        var parms = localads.LayoutParameters;
                        // Only the existing layout params object is edited. At density 3.0, 175 dp
                        // becomes 525 px.
                        parms.Height = ConvertDpIntoPx(Context, 175);
                    }

                    text_name = view.FindViewById<TextView>(Resource.Id.textname);
                    text_text = view.FindViewById<TextView>(Resource.Id.texttext);
                    text_ex = view.FindViewById<TextView>(Resource.Id.textex);
                    img = view.FindViewById<ImageView>(Resource.Id.picture);
                    abheader = view.FindViewById<TextView>(Resource.Id.abheader);
                    comment = view.FindViewById<TextView>(Resource.Id.comment);
                    commentLayout1 = view.FindViewById<LinearLayout>(Resource.Id.com1);
                    // The three comment slots start hidden and are shown one by one as the comment
                    // response fills them.
                    commentLayout1.Visibility = ViewStates.Gone;
                    comment_txt = view.FindViewById<TextView>(Resource.Id.commenttext1);
                    date_txt = view.FindViewById<TextView>(Resource.Id.datetext1);
                    nam_txt = view.FindViewById<TextView>(Resource.Id.name1);
                    com_image = view.FindViewById<ImageView>(Resource.Id.userpicturecommenttext1);
                    commentLayout2 = view.FindViewById<LinearLayout>(Resource.Id.com2);
                    commentLayout2.Visibility = ViewStates.Gone;
                    comment2_txt = view.FindViewById<TextView>(Resource.Id.commenttext2);
                    date2_txt = view.FindViewById<TextView>(Resource.Id.datetext2);
                    nam2_txt = view.FindViewById<TextView>(Resource.Id.name2);
                    com_image2 = view.FindViewById<ImageView>(Resource.Id.userpicturecommenttext2);
                    commentLayout3 = view.FindViewById<LinearLayout>(Resource.Id.com3);
                    commentLayout3.Visibility = ViewStates.Gone;
                    comment3_txt = view.FindViewById<TextView>(Resource.Id.commenttext3);
                    date3_txt = view.FindViewById<TextView>(Resource.Id.datetext3);
                    nam3_txt = view.FindViewById<TextView>(Resource.Id.name3);
                    com_image3 = view.FindViewById<ImageView>(Resource.Id.userpicturecommenttext3);
                    viewmore = view.FindViewById<TextView>(Resource.Id.viewmore);
                    // "View more" stays hidden unless the response has at least three comments.
                    viewmore.Visibility = ViewStates.Gone;
                    LinearLayout commentSection = View.FindViewById<LinearLayout>(Resource.Id.commentLL);
                    
                    commentSection.Click += delegate
                    {
                        ((MainActivity)Activity).OpenCommentFullscreen(this, id.ToString());
                    };

                    imgcaps = view.FindViewById<ImageView>(Resource.Id.imageView1);
                    imgcaps.SetImageResource(Resource.Drawable.descarga);

                    img.Click += delegate
                    {
                        // An empty or blank video link means there is no video, so tapping the
                        // picture does nothing.
                        if (vidl.Trim().Length != 0)
                            ((MainActivity)Activity).openplayer(vidl);
                    };

                    text_name.Text = name;
                    // The article text may carry the literal two characters "/n" as line breaks.
                    // They are turned into real line breaks here.
                    text_text.Text = text.Replace("/n", "\r\n");
                    text_text.Text = text_text.Text.Replace("\n", "\r\n");
                    // Removes one fixed sentence from the body. It only matches an exact copy,
                    // including the parentheses and spacing.
                    text_text.Text = text_text.Text.Replace("(Kòrda si bo mira kualke akshon polisial, bisa nos!( 5550123 ), si nos usé! bo ta risibí karchi Cinemark pa wak kualke pelíkula ku bo ke)", "");

                    abheader.Text = headhead;

                    ImageView shareButton = view.FindViewById<ImageView>(Resource.Id.share);
                    shareButton.Click += delegate
                    {
                        Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        ShareArticle_dialog dialog = new ShareArticle_dialog(text_text.Text, name);
                        
                        dialog.Show(transaction, "dialogshare");
                        
                    };

                    follow = view.FindViewById<TextView>(Resource.Id.follow);
                    // Topic path for the article, for example id 42 gives "/topics/42". The check
                    // takes this full path, while SubscribeToArticle and UnSubscribeArticle take
                    // the bare id.
                    topicName = "/topics/" + id.ToString();
                    follornah = ((MainActivity)Activity).CheckForSubscription(topicName);
                    if (follornah == true)
                    {
                        follow.Text = "Stop Di Risibi notifikashon ora hende komenta";
                    }
                    // The flag and label flip right away, without waiting for the subscription
                    // call to report success.
                    follow.Click += delegate
                    {
                        if (follornah == true)
                        {
                            ((MainActivity)Activity).UnSubscribeArticle(id.ToString());
                            follornah = false;
                            follow.Text = "Risibi Notifikashon ora hende komenta";
                        }
                        else
                        {
                            ((MainActivity)Activity).SubscribeToArticle(id.ToString());
                            follornah = true;
                            follow.Text = "Stop Di Risibi notifikashon ora hende komenta";
                        }
                    };

                    // Display names for a few categories. Any other category is shown exactly as
                    // received.
                    string categoryName = category;
                    if (category == "Botika")
                        categoryName = "Botika Na Warda";
                    if (category == "Number")
                        categoryName = "Wega di number";
                    if (category == "Karnaval")
                        categoryName = "Karnaval 2019";

                    // Produces "<date> | <category name>", for example "<date> | Botika Na Warda".
                    text_ex.Text = date + " | " + categoryName;

                    // Comments are requested first because sakapicnan reads numcomments and
                    // compic, which the comment handler fills.
                    await loadcomments();
                    await sakapicnan();

                    // The loading overlay is swapped for the article body only after comments and
                    // pictures have been attempted.
                    RelativeLayout loading = View.FindViewById<RelativeLayout>(Resource.Id.loadingpic);
                    loading.Visibility = ViewStates.Gone;
                    ScrollView body = View.FindViewById<ScrollView>(Resource.Id.bodydisplay);
                    body.Visibility = ViewStates.Visible;

                    try
                    {
                        using (var client = new WebClient())
                        {
                            client.DownloadStringAsync(new Uri("http://www.news-backend.example/pais/download_getfiles_fromnews.php?idd=" + id));
                            client.DownloadStringCompleted += (senderr, ee) =>
                            {
                                if (ee.Error == null)
                                {
                                    // Attachment response: field 0 is the count, followed by
                                    // name/id pairs. For example,
                                    // "2<br>a.pdf<br>17<br>b.doc<br>18" yields two items.
                                    string[] separatedString = ee.Result.Split(new[] { "<br>" }, StringSplitOptions.None);

                                    if (separatedString[0] != "0")
                                    {

                                        int c = Convert.ToInt32(separatedString[0]);

                                        var mitems = new List<attachment_class>();

                                        for (int i = 0; i < c; i++)
                                        {

                                            // Attachment i takes its name from field 2i+1 and its
                                            // id from field 2i+2, so i = 1 reads fields 3 and 4.
                                            mitems.Add(new attachment_class() { id = separatedString[i * 2 + 2], name = separatedString[i * 2 + 1] });

                                        }


                                        LinearLayout attachments = view.FindViewById<LinearLayout>(Resource.Id.attach);
                                        // The attachment row is shown only when the count is not
                                        // "0".
                                        attachments.Visibility = ViewStates.Visible;
                                        attachments.Click += delegate
                                        {
                                            Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                            attachment_download_dialog dialog = new attachment_download_dialog(mitems);
                                            dialog.Show(transaction, "attachdialog");
                                        };
                                    }

                                }

                            };
                        }
                    }
                    catch
                    {

                    }


                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }

            }
            catch
            {

            }
        }


       


        /// <summary>
        /// Loads the article picture, then the ad picture, then up to three commenter avatars, one
        /// after another. A single try covers all of them, so an exception such as a malformed URL
        /// stops the remaining loads silently.
        /// </summary>
        public async Task sakapicnan()
        {
            try
            {

                bit = await GetImageBitmapFromUrl(new Uri(piclink));
                img.SetImageBitmap(bit);

                // Ad field 0 being "0" or empty means there is no banner image to load. Field 2
                // holds its URL.
                if (adsstrings[0] != "0" && adsstrings[0] != "" && adsstrings != null)
                {
                    Bitmap picture = await GetImageBitmapFromUrl(new Uri(adsstrings[2]));
                    localads.SetImageBitmap(picture);
                }

                // Avatars are loaded only for filled comment slots. An empty URL means that
                // commenter has no picture.
                if (numcomments >= 1 && compic[0] != "")
                {
                    Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[0]));
                    com_image.SetImageBitmap(picture);
                }

                if (numcomments >= 2 && compic[1] != "")
                {
                    Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[1]));
                    com_image2.SetImageBitmap(picture);

                }
                if (numcomments >= 3 && compic[2] != "")
                {
                    Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[2]));
                    com_image3.SetImageBitmap(picture);
                }
            }
            catch
            {

            }
        }



        /// <summary>
        /// Comment response: field 0 is the total count, then four fields per comment: text, date,
        /// name and picture URL. Comment k, counting from 0, uses fields 4k+1 to 4k+4, so the
        /// second comment reads fields 5 to 8. Only the first three are displayed.
        /// </summary>
        public async Task loadcomments()
        {
            try
            {
                using (var client = new WebClient())
                {

                    client.DownloadStringCompleted += (sender, e) =>
                    {

                        if (e.Error == null)
                        {
                            string[] separatedString = e.Result.Split(new[] { "<br>" }, StringSplitOptions.None);

                            // numcomments is set even when it is zero, so later avatar loads are
                            // skipped.
                            numcomments = Convert.ToInt32(separatedString[0]);
                            if (separatedString[0] != "0")
                            {

                                int c = Convert.ToInt32(separatedString[0]);
                                if (c >= 1)
                                {
                                    // Tabs and line breaks are stripped from the name so it stays
                                    // on one line.
                                    nam_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[3], @"\t|\n|\r", "");
                                    comment_txt.Text = separatedString[1];
                                    date_txt.Text = separatedString[2];
                                    compic[0] = separatedString[4];


                                    commentLayout1.Visibility = ViewStates.Visible;
                                    com_image.Click += delegate
                                      {
                                          if (compic[0] != "")
                                          {
                                              Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                              Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[0]);
                                              dialog.Show(transaction, "picture_dialog");
                                          }
                                      };
                                }
                                if (c >= 2)
                                {
                                    nam2_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[7], @"\t|\n|\r", "");
                                    comment2_txt.Text = separatedString[5];
                                    date2_txt.Text = separatedString[6];
                                    compic[1] = separatedString[8];

                                    commentLayout2.Visibility = ViewStates.Visible;
                                    com_image2.Click += delegate
                                      {
                                          if (compic[1] != "")
                                          {
                                              Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                              Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[1]);
                                              dialog.Show(transaction, "picture_dialog");
                                          }
                                      };
                                }
                                if (c >= 3)
                                {
                                    nam3_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[11], @"\t|\n|\r", "");
                                    comment3_txt.Text = separatedString[9];
                                    date3_txt.Text = separatedString[10];
                                    compic[2] = separatedString[12];

                                    commentLayout3.Visibility = ViewStates.Visible;
                                    com_image3.Click += delegate
                                      {
                                          if (compic[2] != "")
                                          {
                                              Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                              Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[2]);
                                              dialog.Show(transaction, "picture_dialog");
                                          }
                                      };

                                    viewmore.Visibility = ViewStates.Visible;
                                    viewmore.Click += delegate
                                     {
                                         Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                         Android.Support.V4.App.DialogFragment dialog = new comments_dialog(id);
                                         dialog.Show(transaction, "dialog");
                                     };
                                }

                            }
                        }
                        else if (retries++ < 3)
                        {
                            // The retry is not awaited. It starts a new request and the current
                            // call returns.
                            loadcomments();
                        }
                    };
                    // The completion handler is attached before the download is awaited, so it
                    // runs for this request.
                    await client.DownloadStringTaskAsync(new Uri("http://www.news-backend.example/pais/app2_get_article_comments.php?idd=" + id));
                }
            }
            catch
            {
                // Any failure to fetch or parse comments ends here with a short toast.
                Toast.MakeText(this.Context, "Error retrieving comments...", ToastLength.Short).Show();
            }
        }



        /// <summary>
        /// Clears the comment input and hides all three slots, then fetches comments again. The
        /// report drawable stays as a placeholder until an avatar loads.
        /// </summary>
        public void reloadcomments()
        {
            comment.Text = "";
            commentLayout1.Visibility = ViewStates.Gone;
            commentLayout2.Visibility = ViewStates.Gone;
            commentLayout3.Visibility = ViewStates.Gone;
            com_image.SetImageResource(Resource.Drawable.report);
            com_image2.SetImageResource(Resource.Drawable.report);
            com_image3.SetImageResource(Resource.Drawable.report);

            using (var client = new WebClient())
            {

                client.DownloadStringAsync(new Uri("http://www.news-backend.example/pais/app2_get_article_comments.php?idd=" + id));
                client.DownloadStringCompleted += reload_download_complete;
            }
        }




        /// <summary>
        /// Parses the same comment format as loadcomments. Names are shown without stripping tabs
        /// or line breaks.
        /// </summary>
        public async void reload_download_complete(object sender, DownloadStringCompletedEventArgs e)
        {

            if (e.Error == null)
            {



                string[] separatedString = e.Result.Split(new[] { "<br>" }, StringSplitOptions.None);

                numcomments = Convert.ToInt32(separatedString[0]);
                if (separatedString[0] != "0")
                {

                    int c = Convert.ToInt32(separatedString[0]);
                    if (c >= 1)
                    {
                        nam_txt.Text = separatedString[3];
                        comment_txt.Text = separatedString[1];
                        date_txt.Text = separatedString[2];
                        compic[0] = separatedString[4];


                        commentLayout1.Visibility = ViewStates.Visible;
                        com_image.Click += delegate
                        {
                            if (compic[0] != "")
                            {
                                Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[0]);
                                dialog.Show(transaction, "picture_dialog");
                            }
                        };
                    }
                    if (c >= 2)
                    {
                        nam2_txt.Text = separatedString[7];
                        comment2_txt.Text = separatedString[5];
                        date2_txt.Text = separatedString[6];
                        compic[1] = separatedString[8];

                        commentLayout2.Visibility = ViewStates.Visible;
                        com_image2.Click += delegate
                       {
                           if (compic[1] != "")
                           {
                               Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                               Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[1]);
                               dialog.Show(transaction, "picture_dialog");
                           }
                       };
                    }
                    if (c >= 3)
                    {
                        nam3_txt.Text = separatedString[11];
                        comment3_txt.Text = separatedString[9];
                        date3_txt.Text = separatedString[10];
                        compic[2] = separatedString[12];

                        commentLayout3.Visibility = ViewStates.Visible;
                        com_image3.Click += delegate
                          {
                              if (compic[2] != "")
                              {
                                  Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                  Android.Support.V4.App.DialogFragment dialog = new comment_photo_dialog(compic[2]);
                                  dialog.Show(transaction, "picture_dialog");
                              }
                          };

                        viewmore.Visibility = ViewStates.Visible;
                        viewmore.Click += delegate
                        {
                            Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            Android.Support.V4.App.DialogFragment dialog = new comments_dialog(id);
                            dialog.Show(transaction, "dialog");
                        };
                    }


                    // Avatars are loaded here because a reload does not go through sakapicnan.
                    try
                    {
                        if (numcomments >= 1 && compic[0] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[0]));
                            com_image.SetImageBitmap(picture);
                        }

                        if (numcomments >= 2 && compic[1] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[1]));
                            com_image2.SetImageBitmap(picture);

                        }
                        if (numcomments >= 3 && compic[2] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new Uri(compic[2]));
                            com_image3.SetImageBitmap(picture);
                        }
                    }
                    catch
                    {

                    }


                }
            }
            else if (retries++ < 3)
            {
                // Uses the same shared retries counter as loadcomments.
                reloadcomments();
            }

        }

        /// <summary>
        /// Article response fields, split on "&lt;br&gt;": 0 name, 1 text, 2 picture URL, 3 video
        /// link, 4 date, 5 category, and the last field is the header.
        /// </summary>
        public void download_pic_news(object sender, DownloadStringCompletedEventArgs e)
        {

            try
            {

                if (e.Error == null)
                {
                    separatedStrings = e.Result.Split(new[] { "<br>" }, StringSplitOptions.None);

                    picCount = 1;
                    // Both arrays are created here, before any comment handler writes compic[0] to
                    // compic[2].
                    realpic = new string[3];
                    compic = new string[3];

                    name = separatedStrings[0];
                    piclink = separatedStrings[2];
                    text = separatedStrings[1];
                    date = separatedStrings[4];
                    category = separatedStrings[5];
                    vidl = separatedStrings[3];
                    // The header is taken from the last field, so it is found however many fields
                    // come before it.
                    realpic[0] = "";                    realpic[1] = "";                    headhead = separatedStrings[(separatedStrings.Length - 1)];


                    // The ad request starts only after the article fields are stored, because
                    // ads_download writes them into the views.
                    using (var client = new WebClient())
                    {
                        client.DownloadStringCompleted += ads_download;
                        client.DownloadStringAsync(new Uri("http://news-backend.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
                    }
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }

            }
            catch
            {

            }


        }







        /// <summary>
        /// Returns null on a non-success status or on any exception, so callers get no bitmap
        /// rather than an error. After ConfigureAwait(false) the code may not be on the UI thread,
        /// so the toast is posted to it. The toast is skipped when the fragment is detached.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {
            try
            {
                using var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                using var response = await httpClient.GetAsync(url).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    using (System.IO.Stream data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        var imageBitmap = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return imageBitmap;
                    }
                }
            }
            catch
            {
                Activity?.RunOnUiThread(() => Toast.MakeText(this.Context, "Error loading picture...", ToastLength.Short).Show());
            }

            return null;
        }


    }
}
