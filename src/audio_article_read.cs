using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Telephony;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Media;
using Android.Animation;
using Android.Support.V4.App;
using System.Collections.Generic;
using Android.Content.Res;
using System.Linq;
using YouTube.Player;
using Android.Text.Method;
using Java.IO;
using System.Threading.Tasks;
using ModernHttpClient;
using Java.Lang;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Graphics;
using Felipecsl.GifImageViewLibrary;
using Java.Nio;

namespace BelveDex
{
    /// <summary>
    /// Article screen for audio news; it also acts as the prepared listener for its own
    /// MediaPlayer, so OnPrepared below starts playback.
    /// </summary>
    public class audio_article_read : Android.Support.V4.App.Fragment, MediaPlayer.IOnPreparedListener
    {
        public WebView main;
        public Button presstoget;
        public string name;
        public string piclink;
        public string text;
        public string date;
        public string cat;
        public string vidl;
        public string eko;
        public string headhead;
        public Bitmap bit;
        public ImageView img;
        public ImageView imgcaps;
        public ImageView localads;
        public int id;
        public int piccount;
        public int numcomments;
        public LinearLayout com1, com2, com3;
        public TextView comment_txt, comment2_txt, comment3_txt;
        public ImageView com_image, com_image2, com_image3;
        public TextView date_txt, date2_txt, date3_txt;
        public TextView text_text;
        public TextView text_name;
        public TextView nam_txt, nam2_txt, nam3_txt;
        public TextView text_ex;
        public TextView follow, viewmore;
        public TextView share;
        public TextView abheader;
        public TextView comment;
        public MediaPlayer mp;
        public View view;
        public string[] realpic;
        public string[] separatedStrings;
        public string[] compic;
        public string[] adsstrings;
        public bool risenobo;
        public string type;
        public bool follornah;
        public bool loaded;
        public int retries;
        private System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// Takes the article id sent to every server request; risenobo starts false so OnCreateView
        /// goes on to fetch the article.
        /// </summary>
        public audio_article_read(int i, string t)
        {
            id = i;
            risenobo = false;
            type = t;
        }
        /// <summary>
        /// Android recreates the fragment through this constructor with no article id, so risenobo
        /// makes OnCreateView show the no-internet screen instead of asking for article 0.
        /// </summary>
        public audio_article_read()
        {
            risenobo = true;
            if(Activity != null)
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// Reads the loading GIF from assets into one byte array, since the view takes bytes, not a
        /// stream; StreamReader is only used for its BaseStream.
        /// </summary>
        public void setanim(Felipecsl.GifImageViewLibrary.GifImageView imageView)
        {
            AssetManager assets = Context.Assets;
            byte[] gifBytes;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(assets.Open("loadinggg.gif")))
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    gifBytes = ms.ToArray();
                }
            }

            imageView.SetBytes(gifBytes);
            imageView.StartAnimation();
        }
        /// <summary>
        /// Starts the load chain: article text, then the ad banner, then the comments, pictures and
        /// attachments, each started from the previous completion handler.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.artio3, container, false);

            Felipecsl.GifImageViewLibrary.GifImageView imageView = view.FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.gpeniDya);
            setanim(imageView);
            // Disposing the WebClient when the using block ends does not stop the async download
            // already started; the completion handler still fires.
            using (WebClient client_x = new WebClient())
            {
                if (!risenobo)
                {
                    client_x.DownloadStringCompleted += new DownloadStringCompletedEventHandler(download_pic_news);
                    client_x.DownloadStringAsync(new Uri("https://newsapp.example/pais/app2_get_picture.php?id=" + id.ToString()));
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
            return view;
        }
        /// <summary>
        /// Returns 0 when there is no context, so a detached fragment gets a zero size rather than
        /// an exception. For example, 175 dp at density 2.0 gives 350 px.
        /// </summary>
        public int ConvertDpIntoPx(Context mcontext, float ourdpmeasure)
        {
            if (mcontext == null)
                return 0;

            var resources = mcontext.Resources;
            var Convertedpx = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ourdpmeasure, resources.DisplayMetrics);
            return Convertedpx;
        }
        /// <summary>
        /// Runs after the article fields are filled in download_pic_news, so vidl, name and text
        /// are set by the time it runs. The ad reply is split on "&lt;br&gt;": index 0 is a count
        /// or flag, 2 the image URL, 3 the click link and 5 a size flag.
        /// </summary>
        public async void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {

                    adsstrings = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    localads = view.FindViewById<ImageView>(Resource.Id.localads);
                    // A blank link, or a reply with no ad, leaves the tap with no effect.
                    localads.Click += delegate
                    {
                        if (adsstrings.Length > 3 && adsstrings[3] != "")
                        {
                            ((MainActivity)Activity).openlink(adsstrings[3]);
                        }
                    };
                    // Only the value "1" enlarges the banner; the change is made on the existing
                    // LayoutParams object without a new request for layout.
                    if(adsstrings.Length > 5 && adsstrings[5] == "1")
                    {
                        ViewGroup.LayoutParams layoutParams = localads.LayoutParameters;
                        layoutParams.Height = ConvertDpIntoPx(Context, 175);
                    }
                    text_name = view.FindViewById<TextView>(Resource.Id.text_name);
                    text_text = view.FindViewById<TextView>(Resource.Id.textt);
                    text_ex = view.FindViewById<TextView>(Resource.Id.text_ex);
                    img = view.FindViewById<ImageView>(Resource.Id.imgd);
                    abheader = view.FindViewById<TextView>(Resource.Id.text_ab_header);
                    comment = view.FindViewById<TextView>(Resource.Id.comment);
                    com1 = view.FindViewById<LinearLayout>(Resource.Id.comment1);
                    // All three comment rows and "view more" start hidden; loadcomments
                    // shows only as many as the server reports.
                    com1.Visibility = Android.Views.ViewStates.Gone;
                    comment_txt = view.FindViewById<TextView>(Resource.Id.comment_txt);
                    date_txt = view.FindViewById<TextView>(Resource.Id.comment_date_txt);
                    nam_txt = view.FindViewById<TextView>(Resource.Id.comment_name_txt);
                    com_image = view.FindViewById<ImageView>(Resource.Id.comment_image);

                    com2 = view.FindViewById<LinearLayout>(Resource.Id.comment2);
                    com2.Visibility = Android.Views.ViewStates.Gone;
                    comment2_txt = view.FindViewById<TextView>(Resource.Id.comment2_txt);
                    date2_txt = view.FindViewById<TextView>(Resource.Id.comment2_date_txt);
                    nam2_txt = view.FindViewById<TextView>(Resource.Id.comment2_name_txt);
                    com_image2 = view.FindViewById<ImageView>(Resource.Id.comment2_image);

                    com3 = view.FindViewById<LinearLayout>(Resource.Id.comment3);
                    com3.Visibility = Android.Views.ViewStates.Gone;
                    comment3_txt = view.FindViewById<TextView>(Resource.Id.comment3_txt);
                    date3_txt = view.FindViewById<TextView>(Resource.Id.comment3_date_txt);
                    nam3_txt = view.FindViewById<TextView>(Resource.Id.comment3_name_txt);
                    com_image3 = view.FindViewById<ImageView>(Resource.Id.comment3_image);

                    viewmore = view.FindViewById<TextView>(Resource.Id.viewmore);
                    viewmore.Visibility = Android.Views.ViewStates.Gone;


                    imgcaps = view.FindViewById<ImageView>(Resource.Id.imageViewcaptions);
                    imgcaps.SetImageResource(Resource.Drawable.placeholder);



                    // The listener is set after PrepareAsync; loaded stays false until OnPrepared,
                    // so taps on the picture do nothing before the audio is ready.
                    mp = new MediaPlayer();
                    mp.SetDataSource(vidl);
                    mp.PrepareAsync();
                    mp.SetOnPreparedListener(this);
                    loaded = false;
                    img.Click += delegate
                    {
                        if (loaded)
                        {
                            if (mp.IsPlaying)
                            {
                                mp.Pause();
                                imgcaps.SetImageResource(Resource.Drawable.play_btn);
                            }
                            else
                            {
                                mp.Start();
                                imgcaps.SetImageResource(Resource.Drawable.pause_btn);
                            }
                        }
                    };

                    LinearLayout comment_piece = View.FindViewById<LinearLayout>(Resource.Id.comments3);
                    comment_piece.Click += delegate
                    {
                        ((MainActivity)Activity).OpenCommentFullscreen(this, id.ToString());
                    };

                    text_name.Text = name;
                    // Turns the literal text "/n" and real line feeds into CRLF. A "\r\n" already
                    // present in the text becomes "\r\r\n".
                    text_text.Text = text.Replace("/n", "\r\n");
                    text_text.Text = text_text.Text.Replace("\n", "\r\n");
                    // Removes one fixed promotional sentence word for word; any change in its
                    // wording on the server leaves it in place.
                    text_text.Text = text_text.Text.Replace("(Kòrda si bo mira kualke akshon polisial, bisa nos!( 5550100 ), si nos usé! bo ta risibí karchi Cinemark pa wak kualke pelíkula ku bo ke)", "");
                    abheader.Text = headhead;
                    ImageView sharebutton = view.FindViewById<ImageView>(Resource.Id.imgs);
                    sharebutton.Click += delegate
                    {
                        FragmentTransaction tx = FragmentManager.BeginTransaction();
                        DialogFragment dialog = new ShareArticle_dialog(text_text.Text, name);
                        dialog.Show(tx, "dialogshare");
                    };
                    follow = view.FindViewById<TextView>(Resource.Id.mas);
                    // The topic key has the form "/topics/<id>", for example "/topics/42", and is
                    // used only for the subscription check; subscribe and unsubscribe get the bare
                    // id.
                    eko = "/topics/" + id.ToString();
                    
                    follornah = ((MainActivity)Activity).CheckForSubscription(eko);
                    // The label is set here only when the reader is already subscribed; otherwise
                    // the layout's default text stays.
                    if (follornah)
                    {
                        follow.Text = "Stop Di Risibi notifikashon ora hende komenta";
                    }
                    follow.Click += delegate
                    {
                        if (!follornah)
                        {
                            ((MainActivity)Activity).SubscribeToArticle(id.ToString());
                            follornah = true;
                            follow.Text = "Stop Di Risibi notifikashon ora hende komenta";
                        }
                        else
                        {
                            ((MainActivity)Activity).UnSubscribeArticle(id.ToString());
                            follornah = false;
                            follow.Text = "Risibi Notifikashon ora hende komenta";
                        }
                    };

                    // Maps some category keys to longer display names; any other value is shown
                    // unchanged.
                    string categoryName = cat;
                    if(cat == "Botika")
                    {
                        categoryName = "Botika Na Warda";
                    }

                    if (cat == "Number")
                    {
                        categoryName = "Wega di number";
                    }
                    if (cat == "Karnaval")
                    {
                        categoryName = "Karnaval 2019";
                    }
                    text_ex.Text = date + " | " + categoryName;

                    // loadcomments only starts the request, so the await returns before the
                    // comments arrive. sakapicnan can then see numcomments at 0 and skip the
                    // comment pictures, which the comment handler loads itself.
                    await loadcomments();
                    await sakapicnan();
                    // The loading panel is hidden only after the main picture and the ad picture
                    // have been awaited.
                    RelativeLayout loading = View.FindViewById<RelativeLayout>(Resource.Id.loadingaccfadepanel);
                    loading.Visibility = Android.Views.ViewStates.Gone;
                    ScrollView body = View.FindViewById<ScrollView>(Resource.Id.articlemain);
                    body.Visibility = Android.Views.ViewStates.Visible;


                    try
                    {
                        using (WebClient client_B = new WebClient())
                        {
                            // The handler is attached after the download starts; this works
                            // because the completion event is raised later, not during this call.
                            client_B.DownloadStringAsync(new Uri("https://www.newsapp.example/pais/download_getfiles_fromnews.php?idd=" + id.ToString()));
                            // Attach a method that will be called when the download is completed.  
                            client_B.DownloadStringCompleted += (senderr, ee) =>
                            {
                                if (ee.Error == null)
                                {
                                    string[] separatedString = ee.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                                    // The reply is the count followed by name/id pairs:
                                    // "2<br>a.pdf<br>7<br>b.pdf<br>9" gives two items. A count
                                    // larger than the pairs present throws inside the handler,
                                    // outside any try.
                                    if (separatedString[0] != "0")
                                    {
                                        int count = Convert.ToInt32(separatedString[0]);
                                        List<attachment_class> mitems = new List<attachment_class>();
                                        for (int t = 0; t < count; t++)
                                        {
                                            attachment_class info = new attachment_class();
                                            info.id = separatedString[t * 2 + 2];
                                            info.name = separatedString[t * 2 + 1];
                                            mitems.Add(info);
                                        }

                                        LinearLayout attachmentslin = view.FindViewById<LinearLayout>(Resource.Id.attachments);
                                        attachmentslin.Visibility = Android.Views.ViewStates.Visible;
                                        // Each new reply adds another click handler, so repeated
                                        // loads open the dialog more than once.
                                        attachmentslin.Click += delegate
                                        {
                                            FragmentTransaction tx = FragmentManager.BeginTransaction();
                                            DialogFragment dialog = new attachment_download_dialog(mitems);
                                            dialog.Show(tx, "attachdialog");
                                        };
                                    }
                                }
                            };
                        }
                    }
                    catch { }

                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the article picture, then the ad, then any comment pictures already known. Any
        /// failure stops the steps that follow, because they share one try.
        /// </summary>
        public async System.Threading.Tasks.Task sakapicnan()
        {
            try
            {
                bit = await GetImageBitmapFromUrl(new Uri(piclink));
                img.SetImageBitmap(bit);

                // The null check comes last, so a null adsstrings throws at the first test and is
                // caught below.
                if (adsstrings[0] != "0" && adsstrings[0] != "" && adsstrings != null)
                {
                    Bitmap bit2 = await GetImageBitmapFromUrl(new Uri(adsstrings[2]));
                    localads.SetImageBitmap(bit2);
                }
                if (numcomments >= 1 && compic[0] != "")
                {
                    Bitmap bit_comment = await GetImageBitmapFromUrl(new Uri(compic[0]));
                    com_image.SetImageBitmap(bit_comment);
                }
                if (numcomments >= 2 && compic[1] != "")
                {
                    Bitmap bit_comment2 = await GetImageBitmapFromUrl(new Uri(compic[1]));
                    com_image2.SetImageBitmap(bit_comment2);
                }
                if (numcomments >= 3 && compic[2] != "")
                {
                    Bitmap bit_comment3 = await GetImageBitmapFromUrl(new Uri(compic[2]));
                    com_image3.SetImageBitmap(bit_comment3);
                }
            }
            catch { }
        }


        /// <summary>
        /// Fetches the first three comments. The reply is the count followed by four fields per
        /// comment, in the order text, date, name and picture, at indices 1 to 4, 5 to 8 and 9 to
        /// 12.
        /// </summary>
        public async System.Threading.Tasks.Task loadcomments()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadStringAsync(new Uri("https://www.newsapp.example/pais/app2_get_article_comments.php?idd=" + id.ToString()));
                    // Attach a method that will be called when the download is completed.  
                    client.DownloadStringCompleted += async delegate (object sender, DownloadStringCompletedEventArgs e)
                    {
                        if (e.Error == null)
                        {
                            string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                            // A count that is not a number throws here, inside the event handler,
                            // where the outer catch does not reach.
                            numcomments = Convert.ToInt32(separatedString[0]);

                            if (separatedString[0] != "0")
                            {
                                int number = Convert.ToInt32(separatedString[0]);

                                if (number >= 1)
                                {
                                    // Tabs and line breaks are removed from names only on this
                                    // path; reload_download_complete shows the names unchanged.
                                    nam_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[3], @"\t|\n|\r", "");
                                    comment_txt.Text = separatedString[1];
                                    date_txt.Text = separatedString[2];
                                    compic[0] = separatedString[4];
                                    com1.Visibility = Android.Views.ViewStates.Visible;
                                    // The handler reads compic[0] when tapped, not when attached,
                                    // so a tap always shows the latest picture URL.
                                    com_image.Click += delegate
                                    {
                                        if (compic[0] != "")
                                        {
                                            FragmentTransaction tx = FragmentManager.BeginTransaction();
                                            DialogFragment dialog = new comment_photo_dialog(compic[0]);
                                            dialog.Show(tx, "picture_dialog");
                                        }
                                    };
                                }
                                if (number >= 2)
                                {
                                    nam2_txt.Text = Regex.Replace(separatedString[7], @"\t|\n|\r", "");
                                    comment2_txt.Text = separatedString[5];
                                    date2_txt.Text = separatedString[6];
                                    compic[1] = separatedString[8];
                                    com2.Visibility = Android.Views.ViewStates.Visible;
                                    com_image2.Click += delegate
                                    {
                                        if (compic[1] != "")
                                        {
                                            FragmentTransaction tx = FragmentManager.BeginTransaction();
                                            DialogFragment dialog = new comment_photo_dialog(compic[1]);
                                            dialog.Show(tx, "picture_dialog");
                                        }
                                    };
                                }
                                if (number >= 3)
                                {
                                    nam3_txt.Text = Regex.Replace(separatedString[11], @"\t|\n|\r", "");
                                    comment3_txt.Text = separatedString[9];
                                    date3_txt.Text = separatedString[10];
                                    compic[2] = separatedString[12];
                                    com3.Visibility = Android.Views.ViewStates.Visible;
                                    com_image3.Click += delegate
                                    {
                                        if (compic[2] != "")
                                        {
                                            FragmentTransaction tx = FragmentManager.BeginTransaction();
                                            DialogFragment dialog = new comment_photo_dialog(compic[2]);
                                            dialog.Show(tx, "picture_dialog");
                                        }
                                    };

                                    // "View more" appears only when at least three comments come
                                    // back, whatever the exact count.
                                    viewmore.Visibility = Android.Views.ViewStates.Visible;
                                    viewmore.Click += delegate
                                    {
                                        FragmentTransaction tx = FragmentManager.BeginTransaction();
                                        DialogFragment dialog = new comments_dialog(id);
                                        dialog.Show(tx, "dialog");
                                    };
                                }

                                try
                                {
                                    if(numcomments >= 1 && compic[0] != "")
                                    {
                                        Bitmap bit_comment = await GetImageBitmapFromUrl(new Uri(compic[0]));
                                        com_image.SetImageBitmap(bit_comment);
                                    }
                                    if (numcomments >= 2 && compic[1] != "")
                                    {
                                        Bitmap bit_comment2 = await GetImageBitmapFromUrl(new Uri(compic[1]));
                                        com_image2.SetImageBitmap(bit_comment2);
                                    }
                                    if (numcomments >= 3 && compic[2] != "")
                                    {
                                        Bitmap bit_comment3 = await GetImageBitmapFromUrl(new Uri(compic[2]));
                                        com_image3.SetImageBitmap(bit_comment3);
                                    }
                                }
                                catch { }
                            }
                        }
                        else if (retries++ < 3)
                        {
                            // A failure retries at once; with the retries of reload_download_complete,
                            // at most three times for this screen.
                            reloadcomments();
                        }
                    };
                }
            }
            catch {
                Toast.MakeText(Context, "Error retrieving comments...", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Clears the comment rows and resets the pictures to the logo before fetching again.
        /// comment.Text is emptied even though it is not refilled here.
        /// </summary>
        public void reloadcomments()
        {

            comment.Text = "";
            com1.Visibility = Android.Views.ViewStates.Gone;
            com2.Visibility = Android.Views.ViewStates.Gone;
            com3.Visibility = Android.Views.ViewStates.Gone;
            com_image.SetImageResource(Resource.Drawable.new_logo);
            com_image2.SetImageResource(Resource.Drawable.new_logo);
            com_image3.SetImageResource(Resource.Drawable.new_logo);


            using (WebClient client = new WebClient())
            {
                client.DownloadStringAsync(new Uri("https://www.newsapp.example/pais/app2_get_article_comments.php?idd=" + id.ToString()));
                // Attach a method that will be called when the download is completed.  
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(reload_download_complete);
            }
        }
        public async void reload_download_complete(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                numcomments = Convert.ToInt32(separatedString[0]);

                if (separatedString[0] != "0")
                {
                    int number = Convert.ToInt32(separatedString[0]);

                    if (number >= 1)
                    {
                        nam_txt.Text = separatedString[3];
                        comment_txt.Text = separatedString[1];
                        date_txt.Text = separatedString[2];
                        compic[0] = separatedString[4];
                        com1.Visibility = Android.Views.ViewStates.Visible;
                        // Each reload adds another click handler, so one tap can open several
                        // picture dialogs.
                        com_image.Click += delegate
                        {
                            if (compic[0] != "")
                            {
                                FragmentTransaction tx = FragmentManager.BeginTransaction();
                                DialogFragment dialog = new comment_photo_dialog(compic[0]);
                                dialog.Show(tx, "picture_dialog");
                            }
                        };
                    }
                    if (number >= 2)
                    {
                        nam2_txt.Text = separatedString[7];
                        comment2_txt.Text = separatedString[5];
                        date2_txt.Text = separatedString[6];
                        compic[1] = separatedString[8];
                        com2.Visibility = Android.Views.ViewStates.Visible;
                        com_image2.Click += delegate
                        {
                            if (compic[1] != "")
                            {
                                FragmentTransaction tx = FragmentManager.BeginTransaction();
                                DialogFragment dialog = new comment_photo_dialog(compic[1]);
                                dialog.Show(tx, "picture_dialog");
                            }
                        };
                    }
                    if (number >= 3)
                    {
                        nam3_txt.Text = separatedString[11];
                        comment3_txt.Text = separatedString[9];
                        date3_txt.Text = separatedString[10];
                        compic[2] = separatedString[12];
                        com3.Visibility = Android.Views.ViewStates.Visible;
                        com_image3.Click += delegate
                        {
                            if (compic[2] != "")
                            {
                                FragmentTransaction tx = FragmentManager.BeginTransaction();
                                DialogFragment dialog = new comment_photo_dialog(compic[2]);
                                dialog.Show(tx, "picture_dialog");
                            }
                        };

                        viewmore.Visibility = Android.Views.ViewStates.Visible;
                        viewmore.Click += delegate
                        {
                            FragmentTransaction tx = FragmentManager.BeginTransaction();
                            DialogFragment dialog = new comments_dialog(id);
                            dialog.Show(tx, "dialog");
                        };
                    }
                    try
                    {
                        if (numcomments >= 1 && compic[0] != "")
                        {
                            Bitmap bit_comment = await GetImageBitmapFromUrl(new Uri(compic[0]));
                            com_image.SetImageBitmap(bit_comment);
                        }
                        if (numcomments >= 2 && compic[1] != "")
                        {
                            Bitmap bit_comment2 = await GetImageBitmapFromUrl(new Uri(compic[1]));
                            com_image2.SetImageBitmap(bit_comment2);
                        }
                        if (numcomments >= 3 && compic[2] != "")
                        {
                            Bitmap bit_comment3 = await GetImageBitmapFromUrl(new Uri(compic[2]));
                            com_image3.SetImageBitmap(bit_comment3);
                        }
                    }
                    catch { }
                }
            }
            else if (retries++ < 3)
            {
                reloadcomments();
            }
        }

        /// <summary>
        /// The article reply is split on "&lt;br&gt;" into name, text, picture URL, audio URL, date
        /// and category at indices 0 to 5; the header text is always the last part.
        /// </summary>
        public void download_pic_news(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    separatedStrings = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    piccount = 1;
                    // compic must exist before the comment handlers write into it; this method
                    // runs before them in the chain.
                    realpic = new string[3];
                    compic = new string[3];
                    name = separatedStrings[0];
                    piclink = separatedStrings[2];
                    text = separatedStrings[1];
                    date = separatedStrings[4];
                    cat = separatedStrings[5];
                    vidl = separatedStrings[3];

                    realpic[0] = "";
                    realpic[1] = "";
                    headhead = separatedStrings[separatedStrings.Length - 1];
                    using (WebClient client_x = new WebClient())
                    {
                        client_x.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ads_download);
                        // The ad request is started only after the article fields are set, because
                        // ads_download reads them.
                        client_x.DownloadStringAsync(new System.Uri("https://newsapp.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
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
        /// Returns null for a non-success status or any error. ConfigureAwait(false) means the
        /// decode can finish off the UI thread, so the callers' SetImageBitmap calls may run on
        /// another thread.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(Uri url)
        {
            try
            {
                using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                using var result = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (result.IsSuccessStatusCode)
                {
                    using (System.IO.Stream data = await result.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        Bitmap bitmap = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return bitmap;
                    }
                }
            }
            catch
            {
                // This can run off the UI thread after ConfigureAwait(false), so the toast is
                // posted to it.
                Activity?.RunOnUiThread(() => Toast.MakeText(Context, "Error loading picture...", ToastLength.Short).Show());
            }
            return null;
        }
        /// <summary>
        /// mp exists only after the ad reply has arrived; if the view is closed sooner, mp is null
        /// and there is nothing to stop.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            mp?.Stop();
            mp?.Dispose();
        }
        /// <summary>
        /// Playback starts on its own once prepared; the parameter hides the field of the same name
        /// but refers to the same player.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {
            mp.Start();
            imgcaps.SetImageResource(Resource.Drawable.pause_btn);
            loaded = true;
        }
    }
}
