using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Support.V4.App;
using Android.Graphics;
using ModernHttpClient;
using Felipecsl.GifImageViewLibrary;

namespace BelveDex
{
    /// <summary>
    /// Shows one topic with its first three comments, owner controls and a local ad banner. It
    /// fills the layout from several plain-text server replies.
    /// </summary>
    public class topic_frag_read : Android.Support.V4.App.Fragment
    {
        public string id;
        public string name;
        public string txt;
        public string topicStarterName;
        public string UrlTopicStarterPicture;
        public string date;
        public string[] separatedStrings;
        public string[] compic_url;
        public Bitmap[] compic;
		public ImageView profilepic;
		public ImageView localads;
        public ImageView topicpic;


		public int numcomments = 0;
		public bool somethingwrong = false;
		public TextView comment;
        public TextView txtad;
		public TextView CreatedLabel;
        public LinearLayout CommentBlock1, CommentBlock2, CommentBlock3;
        public LinearLayout commentslayout;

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
        private string[] adsstrings;
        public TextView topicname;
        public TextView username;
        public TextView thedate;
        public TextView thetext;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Loads the looping loading GIF from the app assets into memory and starts it playing.
        /// </summary>
        public void setanim(GifImageView imgView)
        {
            var assets = Context.Assets;
            byte[] bytes;

            using (var sr = new StreamReader(assets.Open("loadinggg.gif")))
            using (var m = new MemoryStream())
            {
                sr.BaseStream.CopyTo(m);
                bytes = m.ToArray();
            }

            imgView.SetBytes(bytes);
            imgView.StartAnimation();
        }

        /// <summary>
        /// i is the topic id sent to the server. nm seeds the comment count until loadcomments
        /// replaces it with the server's count.
        /// </summary>
        public topic_frag_read(string i, int nm)
        {
            id = i;
            numcomments = nm;
            somethingwrong = false;
        }

        /// <summary>
        /// Android recreates fragments through the parameterless constructor, which loses the topic
        /// id. This flag makes OnCreateView show the no-internet fragment instead of loading.
        /// </summary>
        public topic_frag_read()
        {
            somethingwrong = true;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.topic_read, container, false);

            GifImageView gif = view.FindViewById<GifImageView>(Resource.Id.loadinggif);
            setanim(gif);
            if (!somethingwrong)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(download_topic);
                        client.DownloadStringAsync(new Uri("http://forum.example/pais/app3_read_topic.php?id=" + id));
                    }
                }
                catch
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
            else
            if (Activity != null)
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
            return view;
        }


        /// <summary>
        /// Any exception while filling the views sends the user to the no-internet fragment. The ?.
        /// skips this if the fragment is already detached.
        /// </summary>
        private void download_topic(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    // The topic reply is one string split on "<br>": 0 title, 1 starter picture
                    // URL, 2 body, 3 date, 4 starter name, 5 topic picture URL, 6 owner device id.
                    // A reply with fewer than seven parts throws here and the catch below shows
                    // the no-internet fragment.
                    separatedStrings = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    compic_url = new string[4];
                    compic = new Bitmap[2];
                    name = separatedStrings[0];
                    txt = separatedStrings[2];
                    date = separatedStrings[3];
                    UrlTopicStarterPicture = separatedStrings[1];
                    topicStarterName = separatedStrings[4];
                    var ownerdeviceid = separatedStrings[6];

                    var ownerpanel = View.FindViewById<LinearLayout>(Resource.Id.closetopicc);
                    var editbutton = View.FindViewById<Button>(Resource.Id.welcome_x4);
                    
                    // The owner panel and edit button appear only when the topic has a real owner
                    // id (not empty, not "0") that matches this device's id, ignoring surrounding
                    // spaces.
                    if (ownerdeviceid != "" && ownerdeviceid != "0")
                    {
                        var deviceid = ((MainActivity)Activity).GetDeviceId();
                        if (deviceid.Trim() == ownerdeviceid.Trim())
                        {
                            ownerpanel.Visibility = ViewStates.Visible;
                            editbutton.Click += delegate 
                            {
                                ((MainActivity)Activity).addfragment(new topic_edit_post(id.ToString()), "topicedit");
                            };
                        }
                    }

                    topicname = View.FindViewById<TextView>(Resource.Id.closedtopicname);
                    username = View.FindViewById<TextView>(Resource.Id.closedtopicusername);
                    thetext = View.FindViewById<TextView>(Resource.Id.divider2_13);
                    comment = View.FindViewById<TextView>(Resource.Id.commentl);
                    topicpic = View.FindViewById<ImageView>(Resource.Id.divider_6);
                    // Kept hidden until loadtopicsupic finds a picture URL.
                    topicpic.Visibility = ViewStates.Gone;

                    CreatedLabel = View.FindViewById<TextView>(Resource.Id.divider_7);
                    CreatedLabel.Text = "This topic created on " + date;

                    
                    var commentprompt = View.FindViewById<LinearLayout>(Resource.Id.divider2_6);
                    commentprompt.Click += delegate
                    {
                        ((MainActivity)Activity).OpenCommentFullscreen(this, id.ToString());
                    };

                    

                    commentslayout = View.FindViewById<LinearLayout>(Resource.Id.divider2_9);
                    // Hidden until the comments reply reports at least one comment.
                    commentslayout.Visibility = ViewStates.Gone;


                    //comment1
                    CommentBlock1 = View.FindViewById<LinearLayout>(Resource.Id.comment_f);
                    CommentBlock1.Visibility = ViewStates.Gone;
                    comment_txt = View.FindViewById<TextView>(Resource.Id.comment_text);
                    date_txt = View.FindViewById<TextView>(Resource.Id.comment_date);
                    nam_txt = View.FindViewById<TextView>(Resource.Id.comment_name);
                    com_image = View.FindViewById<ImageView>(Resource.Id.comment_ff);
                    // comment2
                    CommentBlock2 = View.FindViewById<LinearLayout>(Resource.Id.comment2_f);
                    CommentBlock2.Visibility = ViewStates.Gone;
                    comment2_txt = View.FindViewById<TextView>(Resource.Id.comment2_text);
                    date2_txt = View.FindViewById<TextView>(Resource.Id.comment2_date);
                    nam2_txt = View.FindViewById<TextView>(Resource.Id.comment2_name);
                    com_image2 = View.FindViewById<ImageView>(Resource.Id.comment2_ff);
                    // comment3
                    CommentBlock3 = View.FindViewById<LinearLayout>(Resource.Id.comment3_f);
                    CommentBlock3.Visibility = ViewStates.Gone;
                    comment3_txt = View.FindViewById<TextView>(Resource.Id.comment3_text);
                    date3_txt = View.FindViewById<TextView>(Resource.Id.comment3_date);
                    nam3_txt = View.FindViewById<TextView>(Resource.Id.comment3_name);
                    com_image3 = View.FindViewById<ImageView>(Resource.Id.comment3_ff);

                    // view more
                    viewmore = View.FindViewById<TextView>(Resource.Id.viewmore);
                    viewmore.Visibility = ViewStates.Gone;
                    profilepic = View.FindViewById<ImageView>(Resource.Id.divider2_3);

                    topicname.Text = name;
                    // Capitalises the first letter and lowercases the rest, so "hELLO World"
                    // becomes "Hello world". An empty title throws on First() and falls to the
                    // no-internet catch.
                    topicname.Text = topicname.Text.First().ToString().ToUpper() + topicname.Text.Substring(1).ToLower();
                    thetext.Text = txt;
                    username.Text = topicStarterName;
                    // These two calls are not awaited, so the topic picture, the comments and the
                    // ads request below all run at once.
                    loadtopicsupic();
                    loadcomments();
                    //local ads
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ads_download);
                        client.DownloadStringAsync(new Uri("http://forum.example/pais/app3_get_localads.php?type=Banner&forc=Menu"));
                    }
                }
            }
            catch
            {
                ((MainActivity)Activity)?.addfragment(new nointa(), "nointernet");
            }
        }

        private void ads_download(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    adsstrings = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                    // Ads reply fields: 0 is a flag ("0" or empty means no banner), 2 is the image
                    // URL, 3 is the click link, 4 is the text and 5 is "1" for a tall banner.
                    // Every index is length-checked except where loadpicads reads them.
                    txtad = View.FindViewById<TextView>(Resource.Id.mentalpriv);
                    txtad.Text = adsstrings.Length > 4 ? adsstrings[4] : "";
                    if (txtad.Text.Trim() == "")
                    {
                        txtad.Visibility = ViewStates.Gone;
                    }


                    localads = View.FindViewById<ImageView>(Resource.Id.divider2_8);
                    localads.Click += delegate
                    {
                        if (adsstrings.Length > 3 && adsstrings[3] != "")
                        {
                            ((MainActivity)Activity).openlink(adsstrings[3]);
                        }
                    };
                    

                    if (adsstrings.Length > 5 && adsstrings[5] == "1")
                    {
                        ViewGroup.LayoutParams layoutParams = localads.LayoutParameters;
                        // 175 dp scaled by screen density; at density 2.0 this gives 350 px.
                        layoutParams.Height = ConvertDpIntoPx(Context, 175);
                    }
                    // The spinner is hidden and the content shown only here, so the topic stays
                    // hidden until the ads reply arrives without error.
                    RelativeLayout loading = View.FindViewById<RelativeLayout>(Resource.Id.divider2_7);
                    loading.Visibility = ViewStates.Gone;
                    RelativeLayout content = View.FindViewById<RelativeLayout>(Resource.Id.divider2_lyy);
                    content.Visibility = ViewStates.Visible;
                    loadpicads();
                }
            }
            catch { }
        }

        public int ConvertDpIntoPx(Android.Content.Context mcontext, float ourdpmeasure)
        {
            // Returns 0 when there is no context, for example after the fragment is detached.
            if (mcontext == null)
                return 0;

            Android.Content.Res.Resources resources = mcontext.Resources;
            int result = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ourdpmeasure, resources.DisplayMetrics);
            return result;
        }



        public async Task loadcomments()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadStringCompleted += new DownloadStringCompletedEventHandler((sender, e) =>
                    {
                        try
                        {
                            if (e.Error == null)
                            {
                                string[] separatedString = e.Result.Split(new string[] { "<br>" }, StringSplitOptions.None);
                                // The comments reply starts with the count, then four fields per
                                // comment: text, date, name and picture URL, so comment k uses
                                // indexes 4k-3 to 4k. For example, comment 2 is at 5 to 8. A count
                                // that is not a number throws and shows the error toast.
                                numcomments = Convert.ToInt32(separatedString[0]);
                                if (separatedString[0] != "0")
                                {

                                    var num = System.Convert.ToInt32(separatedString[0]);
                                    if (num >= 1)
                                    {
                                        // Tabs and line breaks are removed so a name stays on one
                                        // line.
                                        nam_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[3], @"\t|\n|\r", "");
                                        comment_txt.Text = separatedString[1];
                                        date_txt.Text = separatedString[2];
                                        compic_url[0] = separatedString[4];
                                        CommentBlock1.Visibility = ViewStates.Visible;
                                        commentslayout.Visibility = ViewStates.Visible;
                                    }
                                    if (num >= 2)
                                    {
                                        nam2_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[7], @"\t|\n|\r", "");
                                        comment2_txt.Text = separatedString[5];
                                        date2_txt.Text = separatedString[6];
                                        compic_url[1] = separatedString[8];
                                        CommentBlock2.Visibility = ViewStates.Visible;
                                    }

                                    if (num >= 3)
                                    {
                                        nam3_txt.Text = System.Text.RegularExpressions.Regex.Replace(separatedString[11], @"\t|\n|\r", "");
                                        comment3_txt.Text = separatedString[9];
                                        date3_txt.Text = separatedString[10];
                                        compic_url[2] = separatedString[12];
                                        CommentBlock3.Visibility = ViewStates.Visible;
                                        // "View more" appears only when there are at least three
                                        // comments, because only three blocks are shown inline.
                                        viewmore.Visibility = ViewStates.Visible;

                                        viewmore.Click += OpenCommentsDialog;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            Toast.MakeText(Context, "Error retrieving comments...", ToastLength.Short).Show();
                        }
                    });
                    // DownloadStringTaskAsync also raises DownloadStringCompleted, so the handler
                    // above parses the reply before this await resumes.
                    await client.DownloadStringTaskAsync(new Uri("http://www.forum.example/pais/app3_topics_get_comments.php?idd=" + id.ToString()));
                }
            }
            catch
            {
                Toast.MakeText(Context, "Error retrieving comments...", ToastLength.Short).Show();
			}
			finally
			{
                // This runs whether or not the comments loaded, so the starter picture is still
                // fetched. The comment picture URLs are only present once the handler above has
                // filled them.
                sakapicnan();
            }
        }

        /// <summary>
        /// Base64 of the UTF-8 bytes; "hi" gives "aGk=".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public async Task loadtopicsupic()
        {
            try
            {
                // The topic picture URL is in field 5. Here "0", "-1" or an empty value means the
                // topic has no picture, and the image stays hidden.
                if (separatedStrings[5] != null && separatedStrings[5] != "0" && separatedStrings[5] != "" && separatedStrings[5] != "-1")
                {
                    topicpic.Visibility = ViewStates.Visible;
                    var imageBitmap = await GetImageBitmapFromUrl(new Uri(separatedStrings[5]));
                    topicpic.SetImageBitmap(imageBitmap);
                    topicpic.PostInvalidate();

                    topicpic.Click += delegate
                    {
                        ((MainActivity)Activity).Openfullpicture(separatedStrings[5]);
                    };

                }
                else
                topicpic.Visibility = ViewStates.Gone;
            }
            catch { }
            
        }

        public async Task sakapicnan()
        {
            try
            {
                // The starter picture is kept in compic[0] as well as being shown.
                if (UrlTopicStarterPicture != null && UrlTopicStarterPicture != "")
                {
                    var imageBitmap = await GetImageBitmapFromUrl(new Uri(UrlTopicStarterPicture));
                    compic[0] = imageBitmap;
                    profilepic.SetImageBitmap(compic[0]);
                }

                if (numcomments >= 1)
                {
                    if (compic_url[0] != "")
                    {
                        var imageBitmap = await GetImageBitmapFromUrl(new Uri(compic_url[0]));
                        com_image.SetImageBitmap(imageBitmap);
                    }
                }

                if (numcomments >= 2)
                {
                    if (compic_url[1] != "")
                    {
                        var imageBitmap = await GetImageBitmapFromUrl(new Uri(compic_url[1]));
                        com_image2.SetImageBitmap(imageBitmap);
                    }
                }

                if (numcomments >= 3)
                {
                    if (compic_url[2] != "")
                    {
                        var imageBitmap = await GetImageBitmapFromUrl(new Uri(compic_url[2]));
                        com_image3.SetImageBitmap(imageBitmap);
                    }
                }
            }
            catch { }

            

        }

        public async Task loadpicads()
        {
            try
            {
                // A flag of "0" or empty in field 0 means there is no banner image to fetch.
                if (adsstrings[0] != "0" && adsstrings[0] != "" && adsstrings != null)
                {  
                    var imageBitmap = await GetImageBitmapFromUrl(new Uri(adsstrings[2]));
                    localads.SetImageBitmap(imageBitmap);
                }
            }
            catch { }
            
        }


        /// <summary>
        /// Returns null on a non-success status or any exception. ConfigureAwait(false) only
        /// affects this method, and callers resume on their own context before touching views.
        /// </summary>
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
                        var imageBitmap = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return imageBitmap;
                    }
                }
            }
            catch { }
		    return null;

		}

		private void OpenCommentsDialog(object sender, EventArgs e)
		{
			FragmentTransaction transaction = this.FragmentManager.BeginTransaction();
			// The topic id must parse as an integer, or this throws a FormatException.
			DialogFragment dialog = new topic_comments_dialog(Convert.ToInt32(id));
			dialog.Show(transaction, "dialog");
		}
	}
}
