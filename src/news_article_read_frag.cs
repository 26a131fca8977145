using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using System.Net;
using Android.Graphics;
using System.Net.Http.Headers;
using System.Net.Http;
using Android.Graphics.Drawables;
using Android.Support.V4.Widget;
using System.IO;
using static Android.Renderscripts.Allocation;
using Refractored.Controls;
using System.Text.RegularExpressions;
using ModernHttpClient;
using System.Threading;
using static Android.Support.Design.Widget.NavigationView;
using Android.Webkit;
using Org.Json;
using static Felipecsl.GifImageViewLibrary.GifImageView;
using Felipecsl.GifImageViewLibrary;
using static Android.Net.Wifi.WifiEnterpriseConfig;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace BelveDex
{
    public class news_article_read_frag : Android.Support.V4.App.Fragment 
    {
        CancellationTokenSource _cts = new CancellationTokenSource();

        public WebView main;

        public Button presstoget;

        public string name;
        public string piclink;
        public string text;
        public string date;
        public string cat;
        public string vidl;
        public string p2;
        public string p3;
        public string eko;
        public string headhead;

        public Bitmap bit;
        public Bitmap bit2;
        public Bitmap bit3;
        public ImageView img;
        public ImageView img2;
        public ImageView img3;
        public ImageView localads;

        public int id;
        public int piccount;
        public int numcomments;
        public LinearLayout com1;
        public LinearLayout com2;
        public LinearLayout com3;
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

        public LinearLayout lini1;
        public LinearLayout lini2;

        public news_article_read_frag(int i, string t)
        {
            id = i;
            risenobo = false;
            type = t;
        }

        /// <summary>
        /// The parameterless constructor has no article id to load. risenobo makes OnCreateView
        /// show the no-internet fragment instead of issuing a request.
        /// </summary>
        public news_article_read_frag()
        {
            risenobo = true;
            if(Activity != null)
            {
                ((MainActivity) Activity).addfragment(new nointa(), "nointernet");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// GifImageView takes the whole GIF as a byte array, so the asset is read fully into memory
        /// before the animation starts. The StreamReader is used only for its underlying stream.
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

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated and returned at once. All data arrives later through the
            // download chain that starts here.
            view = inflater.Inflate(Resource.Layout.news_article_fragment, container, false);

            GifImageView gif = view.FindViewById<GifImageView>(Resource.Id.loadingggg);
            setanim(gif);

            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                // risenobo is false only when the fragment was built with an article id and type.
                if (!risenobo)
                {
                    wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(download_pic_news);
                    wc.DownloadStringAsync(new Uri("http://news-backend.example/pais/app2_get_picture.php?id=" + id));
                }
                else
                {
                    ((MainActivity) Activity).addfragment(new nointa(), "nointernet");
                }
            }



            return view;
        }

        public void reloadcomments()
        {
            // Rows and avatars are reset before the new request, so comments from the previous
            // load do not remain when the new response holds fewer.
            com1.Visibility = ViewStates.Gone;
            com2.Visibility = ViewStates.Gone;
            com3.Visibility = ViewStates.Gone;

            com_image.SetImageResource(Resource.Drawable.person);
            com_image2.SetImageResource(Resource.Drawable.person);
            com_image3.SetImageResource(Resource.Drawable.person);

            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                wc.DownloadStringAsync(new Uri("http://www.news-backend.example/pais/app2_get_article_comments.php?idd=" + id.ToString()));
                wc.DownloadStringCompleted += reload_download_complete;
            }
        }

        public async void reload_download_complete(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                // Comments arrive as a count followed by groups of four parts per comment: text,
                // date, name, picture link. Comment k (1-based) sits at indexes 4k-3 to 4k. The
                // count is clamped to the complete groups present. For example, "5" with 13 parts
                // gives min(5, 12/4) = 3, and "3" with 9 parts gives 2, so a third group is never
                // indexed. A non-numeric count gives 0.
                numcomments = ParseCount(separatedString[0], (separatedString.Length - 1) / 4);
                if (separatedString[0] != "0")
                {
                    int ha = numcomments;

                    if (ha >= 1)
                    {
                        this.nam_txt.Text = separatedString[3];
                        this.comment_txt.Text = separatedString[1];
                        this.date_txt.Text = separatedString[2];
                        this.compic[0] = separatedString[4];

                        this.com1.Visibility = ViewStates.Visible;

                        this.com_image.Click += delegate
                        {
                            // An empty picture link leaves the tap without effect. The handler
                            // reads compic when tapped, so it uses the latest value.
                            if (compic[0] != "")
                            {
                                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                DialogFragment newFragment = new comment_photo_dialog(compic[0]);
                                newFragment.Show(ft, "picture_dialog");
                            }
                        };
                    }

                    if (ha >= 2)
                    {
                        this.nam2_txt.Text = separatedString[7];
                        this.comment2_txt.Text = separatedString[5];
                        this.date2_txt.Text = separatedString[6];
                        this.compic[1] = separatedString[8];

                        this.com2.Visibility = ViewStates.Visible;

                        this.com_image2.Click += delegate
                        {
                            if (compic[1] != "")
                            {
                                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                DialogFragment newFragment = new comment_photo_dialog(compic[1]);
                                newFragment.Show(ft, "picture_dialog");
                            }
                        };

                    }

                    if (ha >= 3)
                    {
                        this.nam3_txt.Text = separatedString[11];
                        this.comment3_txt.Text = separatedString[9];
                        this.date3_txt.Text = separatedString[10];
                        this.compic[2] = separatedString[12];

                        this.com3.Visibility = ViewStates.Visible;

                        this.com_image3.Click += delegate
                        {
                            if (compic[2] != "")
                            {
                                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                DialogFragment newFragment = new comment_photo_dialog(compic[2]);
                                newFragment.Show(ft, "picture_dialog");
                            }
                        };

                        // The "view more" link is shown only when at least three comments were
                        // parsed, since only the first three are shown inline.
                        this.viewmore.Visibility = ViewStates.Visible;

                        this.viewmore.Click += delegate
                        {
                            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                            DialogFragment newFragment = new comments_dialog(this.id);
                            newFragment.Show(ft, "dialog");

                        };
                    }
                    // The comment pictures load after all text is set, so a failed picture leaves
                    // the text in place. The empty catch keeps the remaining rows as they are.
                    try
                    {
                        if (numcomments >= 1 && compic[0] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new System.Uri(compic[0]));

                            com_image.SetImageBitmap(picture);
                        }
                        if (numcomments >= 2 && compic[1] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new System.Uri(compic[1]));

                            com_image2.SetImageBitmap(picture);
                        }
                        if (numcomments >= 3 && compic[2] != "")
                        {
                            Bitmap picture = await GetImageBitmapFromUrl(new System.Uri(compic[2]));

                            com_image3.SetImageBitmap(picture);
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

        public async Task loadcomments()
        {
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    // The handler is attached before the request starts, so the completion of the
                    // awaited download reaches it.
                    wc.DownloadStringCompleted += delegate (object sender, DownloadStringCompletedEventArgs e)
                    {
                        if (e.Error == null)
                        {
                            string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                            // Same clamp as the reload path: the header count never exceeds (parts
                            // - 1) / 4, so the index reads below stay inside the split array.
                            this.numcomments = ParseCount(separatedString[0], (separatedString.Length - 1) / 4);

                            if (separatedString[0] != "0")
                            {
                                int ha = this.numcomments;
                                if (ha >= 1)
                                {
                                    // Tabs and line breaks are stripped from names here. The
                                    // reload path shows names unchanged.
                                    this.nam_txt.Text = Regex.Replace(separatedString[3], @"\t|\n|\r", "");
                                    this.comment_txt.Text = separatedString[1];
                                    this.date_txt.Text = separatedString[2];
                                    this.compic[0] = separatedString[4];

                                    this.com1.Visibility = ViewStates.Visible;

                                    this.com_image.Click += delegate
                                    {
                                        if (compic[0] != "")
                                        {
                                            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                            DialogFragment newFragment = new comment_photo_dialog(compic[0]);
                                            newFragment.Show(ft, "picture_dialog");
                                        }
                                    };
                                }

                                if (ha >= 2)
                                {
                                    this.nam2_txt.Text = Regex.Replace(separatedString[7], @"\t|\n|\r", ""); ;
                                    this.comment2_txt.Text = separatedString[5];
                                    this.date2_txt.Text = separatedString[6];
                                    this.compic[1] = separatedString[8];

                                    this.com2.Visibility = ViewStates.Visible;

                                    this.com_image2.Click += delegate
                                    {
                                        if (compic[1] != "")
                                        {
                                            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                            DialogFragment newFragment = new comment_photo_dialog(compic[1]);
                                            newFragment.Show(ft, "picture_dialog");
                                        }
                                    };

                                }

                                if (ha >= 3)
                                {
                                    this.nam3_txt.Text = Regex.Replace(separatedString[11], @"\t|\n|\r", "");
                                    this.comment3_txt.Text = separatedString[9];
                                    this.date3_txt.Text = separatedString[10];
                                    this.compic[2] = separatedString[12];

                                    this.com3.Visibility = ViewStates.Visible;

                                    this.com_image3.Click += delegate
                                    {
                                        if (compic[2] != "")
                                        {
                                            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                            DialogFragment newFragment = new comment_photo_dialog(compic[2]);
                                            newFragment.Show(ft, "picture_dialog");
                                        }
                                    };

                                    this.viewmore.Visibility = ViewStates.Visible;

                                    this.viewmore.Click += delegate
                                    {
                                        FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                        DialogFragment newFragment = new comments_dialog(this.id);
                                        newFragment.Show(ft, "dialog");

                                    };
                                }
                            }
                        }
                        else if (retries++ < 3)
                        {
                            reloadcomments();

                        }
                    };
                    await wc.DownloadStringTaskAsync(new Uri("http://www.news-backend.example/pais/app2_get_article_comments.php?idd=" + id.ToString()));
                }
            }
            catch { Toast.MakeText(Context, "Error retrieving comments...", ToastLength.Short).Show();  }
        }

        public async void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {

                    var delimiter = new[] { "<br>" };

                    adsstrings = e.Result.Split(delimiter, StringSplitOptions.None);

                    localads = view.FindViewById<ImageView>(Resource.Id.localads);

                    localads.Click += delegate
                    {
                        // The length checks guard against an ad response with fewer parts. Index 3
                        // is the link opened on tap, and an empty link does nothing.
                        if (adsstrings.Length > 3 && adsstrings[3] != "")
                        {
                            ((MainActivity)Activity).openlink(adsstrings[3]);
                        }
                        
                    };
                    
                    // A value of "1" at index 5 gives the banner a fixed height of 175 dp.
                    if(adsstrings.Length > 5 && adsstrings[5] == "1")
                    {
                        ViewGroup.LayoutParams lplocalads = localads.LayoutParameters;
                        lplocalads.Height = ConvertDpIntoPx(Context, 175);
                    }
                    this.text_name = view.FindViewById<TextView>(Resource.Id.text_name);
                    this.text_text = view.FindViewById<TextView>(Resource.Id.news_text_text);
                    this.text_ex = view.FindViewById<TextView>(Resource.Id.news_text_ex);
                    this.img = view.FindViewById<ImageView>(Resource.Id.imN1);
                    this.img2 = view.FindViewById<ImageView>(Resource.Id.pin2);
                    this.img3 = view.FindViewById<ImageView>(Resource.Id.pin3);
                    this.abheader = view.FindViewById<TextView>(Resource.Id.article_header_text);

                    this.lini1 = View.FindViewById<LinearLayout>(Resource.Id.lini1);
                    this.lini2 = View.FindViewById<LinearLayout>(Resource.Id.lini2);

                    var comment = View.FindViewById<LinearLayout>(Resource.Id.commentlinear);
                    comment.Click += delegate
                    {
                        ((MainActivity)Activity).OpenCommentFullscreen(this, id.ToString());
                    };

                    this.comment = view.FindViewById<TextView>(Resource.Id.commentl);

                    //Below are for displaying the first comments these are some references
                    this.com1 = view.FindViewById<LinearLayout>(Resource.Id.comment1);
                    this.com1.Visibility = ViewStates.Gone;
                    this.comment_txt = view.FindViewById<TextView>(Resource.Id.comment1_text);
                    this.date_txt = view.FindViewById<TextView>(Resource.Id.date1);
                    this.nam_txt = view.FindViewById<TextView>(Resource.Id.comment1_name);
                    this.com_image = view.FindViewById<ImageView>(Resource.Id.commentsimage1);

                    this.com2 = view.FindViewById<LinearLayout>(Resource.Id.comment2);
                    this.com2.Visibility = ViewStates.Gone;
                    this.comment2_txt = view.FindViewById<TextView>(Resource.Id.comment2_text);
                    this.date2_txt = view.FindViewById<TextView>(Resource.Id.date2);
                    this.nam2_txt = view.FindViewById<TextView>(Resource.Id.comment2_name);
                    this.com_image2 = view.FindViewById<ImageView>(Resource.Id.commentsimage2);

                    this.com3 = view.FindViewById<LinearLayout>(Resource.Id.comment3);
                    this.com3.Visibility = ViewStates.Gone;
                    this.comment3_txt = view.FindViewById<TextView>(Resource.Id.comment3_text);
                    this.date3_txt = view.FindViewById<TextView>(Resource.Id.date3);
                    this.nam3_txt = view.FindViewById<TextView>(Resource.Id.comment3_name);
                    this.com_image3 = view.FindViewById<ImageView>(Resource.Id.commentsimage3);

                    viewmore = view.FindViewById<TextView>(Resource.Id.viewmore);
                    viewmore.Visibility = ViewStates.Gone;

                    text_name.Text = this.name;
                    // Literal "/n" sequences in the stored body become line breaks.
                    text_text.Text = this.text.Replace("/n", "\r\n");
                    text_text.Text = text_text.Text.Replace("\n", "\r\n");
                    // Removes one fixed sentence from the body text. Only an exact,
                    // character-for-character match is removed.
                    text_text.Text = text_text.Text.Replace("(Kòrda si bo mira kualke akshon polisial, bisa nos!( 5550100 ), si nos usé! bo ta risibí karchi Cinemark pa wak kualke pelíkula ku bo ke)", "");
                    abheader.Text = headhead;

                    ImageView fab = view.FindViewById<ImageView>(Resource.Id.fabsharearticle);
                    fab.Click += delegate
                    {
                        FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                        DialogFragment newFragment = new ShareArticle_dialog(text_text.Text, name);
                        newFragment.Show(ft, "dialogshare");
                    };

                    follow = view.FindViewById<TextView>(Resource.Id.follownotifications);

                    // The subscription key is "/topics/" followed by the article id. For example,
                    // id 42 gives "/topics/42".
                    eko = "/topics/" + id.ToString();

                    // follornah mirrors the subscription state locally, so each tap toggles
                    // between subscribe and unsubscribe and relabels the button without asking
                    // again.
                    follornah = ((MainActivity)Activity).CheckForSubscription(eko);

                    if (follornah == true)
                    {
                        follow.Text = "Stop Di Risibi notifikashon ora hende komenta";

                    }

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

                    // Three categories get a longer display label. Any other category is shown as
                    // received.
                    string nat = this.cat;
                    if (this.cat == "Botika")
                    {
                        nat = "Botika Na Warda";
                    }

                    if (this.cat == "Number")
                    {
                        nat = "Wega di number";
                    }

                    if (this.cat == "Karnaval")
                    {
                        nat = "Karnaval 2019";
                    }
                    text_ex.Text = date + " | " + nat;

                    // The second and third pictures start hidden and are shown only when their
                    // link is non-empty. Showing either one also reveals both row containers.
                    img2.Visibility = ViewStates.Gone;
                    img3.Visibility = ViewStates.Gone;

                    if (this.p2 != "" && this.p2 != null)
                    {
                        this.lini1.Visibility = ViewStates.Visible;
                        this.lini2.Visibility = ViewStates.Visible;
                        this.img2.Visibility = ViewStates.Visible;

                    }

                    if (this.p3 != "" && this.p3 != null)
                    {
                        this.lini1.Visibility = ViewStates.Visible;
                        this.lini2.Visibility = ViewStates.Visible;
                        this.img3.Visibility = ViewStates.Visible;
                    }


                    // The comments must be parsed before sakapicnan runs, because sakapicnan reads
                    // numcomments and compic to load the commenter pictures.
                    await loadcomments();




                    // The loading overlay is hidden and the scroll view shown only after every
                    // picture await has finished, so the article appears with its images already
                    // set.
                    await sakapicnan();

                    RelativeLayout totalloading = View.FindViewById<RelativeLayout>(Resource.Id.Totalloading);
                    totalloading.Visibility = ViewStates.Gone;

                    var scroll = View.FindViewById<ScrollView>(Resource.Id.scrollll);
                    scroll.Visibility = ViewStates.Visible;

                    try
                    {
                        using (System.Net.WebClient wcbutton = new System.Net.WebClient())
                        {
                            wcbutton.DownloadStringAsync(new Uri("http://www.news-backend.example/pais/download_getfiles_fromnews.php?idd=" + id.ToString()));
                            wcbutton.DownloadStringCompleted += delegate (object senderr, DownloadStringCompletedEventArgs ee)
                            {
                                if (ee.Error == null)
                                {
                                    string[] separatedString = ee.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);

                                    if (separatedString[0] != "0")
                                    {
                                        // Attachments arrive as a count followed by (name, id)
                                        // pairs: item i has its name at 2i+1 and its id at 2i+2.
                                        // The count is clamped to (parts - 1) / 2. For example,
                                        // five parts with header "4" give min(4, 2) = 2 items.
                                        int valores = ParseCount(separatedString[0], (separatedString.Length - 1) / 2);
                                        List<attachment_class> mitems = new List<attachment_class>();

                                        for (int i = 0; i < valores; i++)
                                        {
                                            mitems.Add(new attachment_class { id = separatedString[(i * 2) + 2], name = separatedString[(i * 2) + 1] });
                                        }

                                        LinearLayout download_attach_holder = view.FindViewById<LinearLayout>(Resource.Id.attachementholder);
                                        download_attach_holder.Visibility = ViewStates.Visible;

                                        download_attach_holder.Click += delegate
                                        {
                                            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                                            DialogFragment newFragment = new attachment_download_dialog(mitems);
                                            newFragment.Show(ft, "attachdialog");
                                        };

                                    }
                                }
                            };
                        }


                    }
                    catch {}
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

        public async Task sakapicnan()
        {
            try
            {
                // The main picture is loaded first and always attempted. The second and third
                // pictures load only when their links are non-empty.
                Bitmap picture = await GetImageBitmapFromUrl(new System.Uri(piclink));
                bit = picture;
                img.SetImageBitmap(picture);

                img.Click += delegate
                {
                    ((MainActivity)Activity).Openfullpicture(piclink);
                };

                if (p2 != null && p2 != "")
                {
                    Bitmap picture2 = await GetImageBitmapFromUrl(new System.Uri(p2));
                    bit2 = picture2;
                    img2.SetImageBitmap(picture2);

                    img2.Click += delegate
                    {
                        ((MainActivity)Activity).Openfullpicture(p2);
                    };
                }

                if (p3 != null && p3 != "")
                {
                    Bitmap picture3 = await GetImageBitmapFromUrl(new System.Uri(p3));
                    bit3 = picture3;
                    img3.SetImageBitmap(picture3);

                    img3.Click += delegate
                    {
                        ((MainActivity)Activity).Openfullpicture(p3);
                    };
                }

                // Index 0 of "0" or empty means there is no ad. Otherwise index 2 holds the banner
                // image link.
                if (adsstrings[0] != "0" && adsstrings[0] != "" && adsstrings != null)
                {
                    Bitmap adpicture = await GetImageBitmapFromUrl(new System.Uri(adsstrings[2]));

                    localads.SetImageBitmap(adpicture);
                }

                // The commenter pictures are loaded in order, and only for comments that were
                // actually parsed and have a picture link.
                if (numcomments >= 1 && compic[0] != "")
                {
                    Bitmap compicture = await GetImageBitmapFromUrl(new System.Uri(compic[0]));

                    com_image.SetImageBitmap(compicture);

                }
                if (numcomments >= 2 && compic[1] != "")
                {
                    Bitmap compicture = await GetImageBitmapFromUrl(new System.Uri(compic[1]));

                    com_image2.SetImageBitmap(compicture);

                }
                if (numcomments >= 3 && compic[2] != "")
                {
                    Bitmap compicture = await GetImageBitmapFromUrl(new System.Uri(compic[2]));

                    com_image3.SetImageBitmap(compicture);

                }
            }
            catch { }
        }

        public void download_pic_news(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {

                    var sep = new[] { "<br>" };

                    separatedStrings = e.Result.Split(sep, StringSplitOptions.None);

                    piccount = 1;
                    realpic = new string[3];
                    // compic must exist before the comment handlers run, since they write
                    // compic[0..2] and the picture loader reads those entries.
                    compic = new string[3];

                    // Article fields are separated by a literal "<br>": 0 name, 1 body, 2 main
                    // picture, 3 vidl, 4 date, 5 category, 6 second picture, 7 third picture. The
                    // response must have at least eight parts. A shorter one throws and is caught
                    // below, and no further request is made.
                    this.name = separatedStrings[0];
                    this.piclink = separatedStrings[2];
                    this.text = separatedStrings[1];
                    this.date = separatedStrings[4];
                    this.cat = separatedStrings[5];
                    this.vidl = separatedStrings[3];
                    this.p2 = separatedStrings[6];
                    this.p3 = separatedStrings[7];

                    realpic[0] = "";
                    realpic[1] = "";

                    adsstrings = new string[10];

                    // The header is always the last part, not a fixed index. With exactly eight
                    // parts this is the same string as p3.
                    headhead = separatedStrings[separatedStrings.Length - 1];

                    presstoget = view.FindViewById<Button>(Resource.Id.presstoget);
                    // Only "audio" and "video" reveal the button. "normal", "Ads" and any other
                    // type leave it as laid out.
                    switch (type)
                    {
                        case "normal":
                            break;
                        case "audio":
                            presstoget.Visibility = ViewStates.Visible;
                            presstoget.Text = "Click Here To Play Audio";

                            presstoget.Click += delegate
                            {
                            };
                            break;
                        case "video":
                            presstoget.Visibility = ViewStates.Visible;
                            presstoget.Text = "Click Here To Watch Video";

                            presstoget.Click += delegate
                            {

                            };

                            break;

                        case "Ads":

                            break;
                    }

                    // The ad request is chained from here, so that ads_download sees name, text,
                    // cat, p2 and p3 already filled. ads_download in turn starts the comments,
                    // pictures and attachments.
                    using (System.Net.WebClient wcads = new System.Net.WebClient())
                    {
                        wcads.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ads_download);
                        wcads.DownloadStringAsync(new Uri("http://news-backend.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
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

        public  int ConvertDpIntoPx(Android.Content.Context mcontext, float ourdpmeasure)
        {
            // Returns 0 when no context is available, for example after detach. At a density of
            // 2.0, 175 dp becomes 350 px.
            if (mcontext == null) { return 0; }

            // Convert the dps to pixels, based on density scale  
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ourdpmeasure, mcontext.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Parses a header count and limits it to the range 0 to available. It returns 0 for a
        /// negative or non-numeric value.
        /// </summary>
        private static int ParseCount(string value, int available)
        {
            int count;
            if (!int.TryParse(value, out count)) { return 0; }
            return Math.Max(0, Math.Min(count, available));
        }

        /// <summary>
        /// Downloads one image and decodes it into a Bitmap. A new client is created and disposed
        /// for each call.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(System.Uri url)
        {
            try
            {
                using var httpClient = new System.Net.Http.HttpClient(new NativeMessageHandler());
                // ConfigureAwait(false) lets the download and decode continue off the UI thread.
                // Callers await this method without ConfigureAwait, so they resume on their own
                // context before touching views.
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
                // This toast goes through RunOnUiThread because, after ConfigureAwait(false), the
                // catch may run on a worker thread. The null-conditional skips the toast once the
                // fragment is detached.
                Activity?.RunOnUiThread(() => Toast.MakeText(Context, "Error loading picture...", ToastLength.Short).Show());
            }
            // Null is returned both on a non-success status and on any exception. Callers pass it
            // straight to SetImageBitmap, which clears the image.
            return null;
        }


    }

}
