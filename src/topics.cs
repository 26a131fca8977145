using System;
using System.IO;
using Android.App;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using ModernHttpClient;
using Felipecsl.GifImageViewLibrary;
using System.Net.Http;
using Android.Support.V4.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Graphics.Drawables.Shapes;

namespace BelveDex
{
    public class TopicListViewAdapter : BaseAdapter<TopicClass>
    {
        public List<TopicClass> mItems;
        private Context mContext;
        public TopicListViewAdapter(Context context, List<TopicClass> items)
        {
            mItems = items;
            mContext = context;
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row position doubles as the item id.
            return position;
        }

        public override TopicClass this[int index]
        {
            get { return mItems[index]; }
        }
        /// <summary>
        /// This replaces the list reference only. The caller must call NotifyDataSetChanged for the
        /// change to show.
        /// </summary>
        public void update(List<TopicClass> m)
        {
            mItems = new List<TopicClass>();
            mItems = m;
        }

        /// <summary>
        /// This returns 0 when no context is given. Otherwise it converts dp to pixels using the
        /// screen density.
        /// </summary>
        public int ConvertDpIntoPx(Context mcontext, float ourdpmeasure)
        {
            if (mcontext == null)
            {
                return 0;
            }
            else
            {
                Resources r = mcontext.Resources;
                int px = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ourdpmeasure, r.DisplayMetrics);
                return px;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is never reused, because each branch inflates a fresh layout.
            View view = convertView;
            // A row whose type is "Ads" always uses the ad layout. Otherwise, position 0 is always
            // the write-new header, and every other position is a normal topic row.
            if (mItems[position].type != "Ads")
            {
                if (position == 0)
                {
                    view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_write_new, null, false);
                    // The header shows the profile picture only when one is set, and always shows
                    // the name.
                    if(mItems[position].ProfilePic != null)
                    {
                        ImageView image1 = view.FindViewById<ImageView>(Resource.Id.imageView1);
                        image1.SetImageBitmap(mItems[position].ProfilePic);
                    }
                    
                    TextView name = view.FindViewById<TextView>(Resource.Id.textView1);
                    name.Text = mItems[position].name;
                }
                else
                {
                    view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_list, null, false);
                    // The topic picture is shown only when imageString is non-empty. The bitmap
                    // comes from Image, not from the string.
                    if (mItems[position].imageString != "")
                    {
                        ImageView image1 = view.FindViewById<ImageView>(Resource.Id.imageView1);
                        image1.SetImageBitmap(mItems[position].Image);
                    }
                    TextView name = view.FindViewById<TextView>(Resource.Id.textView1);
                    name.Text = mItems[position].name;
                    // The name is shown with its first character upper-cased and the rest
                    // lower-cased, so "hELLO" becomes "Hello".
                    name.Text = name.Text.First().ToString().ToUpper() + name.Text.Substring(1).ToLower();
                    TextView date = view.FindViewById<TextView>(Resource.Id.textView5);
                    date.Text = mItems[position].date;
                    TextView txt = view.FindViewById<TextView>(Resource.Id.textView3);
                    txt.Text = mItems[position].txt;
                    // Text longer than 70 characters is cut to 70 and followed by "...", so at
                    // most 73 characters are shown.
                    if(txt.Text != "" && txt.Text.Length> 70)
                    {
                        txt.Text = txt.Text.Substring(0, 70);
                        txt.Text = txt.Text + "...";
                    }

                    TextView commsnum = view.FindViewById<TextView>(Resource.Id.textView22);
                    commsnum.Text = mItems[position].commsnum;

                    TextView viewsum = view.FindViewById<TextView>(Resource.Id.textView23);
                    viewsum.Text = mItems[position].viewsum;
                }
            }
            else
            {
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_list_ad, null, false);
                ImageView image = view.FindViewById<ImageView>(Resource.Id.imageView1);
                image.SetImageBitmap(mItems[position].Image);
                TextView txts = view.FindViewById<TextView>(Resource.Id.textView1);
                txts.Text = mItems[position].txt;
                // Ad text is hidden completely when empty, so an image-only ad takes no space for
                // text.
                if(txts.Text == "")
                {
                    txts.Visibility = ViewStates.Gone;
                }
                else
                {
                    txts.Visibility = ViewStates.Visible;
                }
                // An ad with size "1" gets a 175 dp tall image. Other ads keep the height from the
                // layout.
                if (mItems[position].adsize == "1")
                {
                    var lp = image.LayoutParameters;
                    lp.Height = ConvertDpIntoPx(mContext, 175);
                }
            }
            return view;
        }

    }
    /// <summary>
    /// This is one row of the topic list. type, adsize and imageString decide which layout and
    /// which optional parts the adapter shows.
    /// </summary>
    public class TopicClass
    {
        public Android.Graphics.Bitmap ProfilePic { get; set; }
        public Android.Graphics.Bitmap Image { get; set; }
        public string name { get; set; }
        public string id { get; set; }
        public string txt { get; set; }
        public string date { get; set; }
        public string type { get; set; }
        public string viewsum { get; set; }
        public string commsnum { get; set; }
        public string imageString { get; set; }
        public string topicStartName { get; set; }
        public string adsize { get; set; }
        public string img_link { get; set; }
        public string cat { get; set; }
    }

    class topic_comments_dialog : Android.Support.V4.App.DialogFragment
    {
        public List<comments_base> comments;
        public int id;
        public int full;
        public string[] pplink;
        public comments_adapter adapter;
        public bool risenobo;
        public topic_comments_dialog(int y)
        {
            id = y;
            risenobo = false;
        }
        /// <summary>
        /// The parameterless constructor is the one Android uses when it recreates the fragment. It
        /// sets risenobo so the dialog closes itself again in OnActivityCreated, since no topic id
        /// is known in that case.
        /// </summary>
        public topic_comments_dialog()
        {
            risenobo = true;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (risenobo)
            {
                topic_comments_dialog dialog = (topic_comments_dialog)FragmentManager.FindFragmentByTag("dialog");
                if (dialog != null)
                {
                    dialog.Dismiss();
                }
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// This reads the loading GIF from the app assets into a byte array and starts it on the
        /// given view.
        /// </summary>
        public void setanim(GifImageView imag)
        {
            var assets = this.Context.Assets;
            byte[] gifbytearray;
            using (var thestream = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (var s = new MemoryStream())
                {
                    thestream.BaseStream.CopyTo(s);
                    gifbytearray = s.ToArray();
                }
            }
            imag.SetBytes(gifbytearray);
            imag.StartAnimation();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The no-title feature must be requested before the dialog's content is created.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.topic_comments, container, false);
            var list = view.FindViewById<ListView>(Resource.Id.listView1);
            var gif = view.FindViewById<GifImageView>(Resource.Id.gif);
            setanim(gif);
            comments = new List<comments_base>();
            try
            {
                string[] spl;
                using (WebClient wc = new WebClient())
                {
                    string json = wc.DownloadString("http://www.forum-host.example/pais/app3_topics_get_all_comments.php?idd=" + id);
                    // The reply is one string split on "<br>". Field 0 holds the count, followed
                    // by repeating groups of text, date, name and picture link.
                    spl = json.Split(new string[] { "<br>" }, StringSplitOptions.None);
                }
                // A header of "0" leaves the list empty, but the adapter is still attached and the
                // list is still shown.
                if (spl[0] != "0")
                {
                    int count;
                    // A header that is not a number, or is negative, is treated as zero comments.
                    if (!int.TryParse(spl[0], out count) || count < 0)
                    {
                        count = 0;
                    }
                    // Each comment takes four consecutive fields after the leading count, so the
                    // count is capped by how many full groups actually arrived. For example, a
                    // header of "3" with 9 fields after it gives (10 - 1) / 4 = 2, so only two
                    // comments are built and no index past the end is read.
                    full = Math.Min(count, (spl.Length - 1) / 4);
                    // This is sized one larger than the number of comments built.
                    pplink = new string[full + 1];
                    for (int s = 0; s < full; s++)
                    {
                        comments.Add(new comments_base
                        {
                            Text = spl[s * 4 + 1],
                            date = spl[s * 4 + 2],
                            name = spl[s * 4 + 3],
                            plink = spl[s * 4 + 4]
                        });
                    }
                }
                adapter = new comments_adapter(this.Context, comments);
                list.Adapter = adapter;
                var loading = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
                loading.Visibility = ViewStates.Gone;
                var listlayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutg);
                listlayout.Visibility = ViewStates.Visible;

            }
            catch (Exception e) when (e is InvalidCastException || e is WebException)
            {
                Toast.MakeText(this.Context, "There is no internet connection available", ToastLength.Short).Show();
                topic_comments_dialog dialog = (topic_comments_dialog)FragmentManager.FindFragmentByTag("dialog");
                if (dialog != null)
                {
                    dialog.Dismiss();
                }
            }
            return view;
        }
        public override async void OnResume()
        {
            base.OnResume();
            // This only walks the comments that were parsed. If the download failed, full stays 0
            // and no pictures are fetched.
            for (int i = 0; i < full; i++)
            {
                // A comment with an empty picture link keeps no bitmap and is skipped.
                if (comments[i].plink != "")
                {
                    // Pictures are fetched one at a time, in list order. The list is refreshed
                    // after each one, so rows fill in as they arrive.
                    Bitmap image = await GetImageBitmapFromUrl(new System.Uri(comments[i].plink));
                    comments[i].Bitmap = image;
                    this.Activity?.RunOnUiThread(new Java.Lang.Runnable(() =>
                    {
                        adapter.NotifyDataSetChanged();
                    }));
                }
            }
        }
        /// <summary>
        /// This returns null for a non-success status or for any exception, so callers get null
        /// instead of an error.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(System.Uri url)
        {
            try
            {
                using var httpClient = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler());
                // ConfigureAwait(false) lets the download and decode continue off the UI thread.
                // That is why the caller posts NotifyDataSetChanged back through RunOnUiThread.
                using var response = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    using (Stream data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        Bitmap picture = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return picture;
                    }
                }
            }
            catch
            {

            }
            return null;
        }
    }
    public class topic_create_post : Android.Support.V4.App.Fragment
    {

        View view;
        public static readonly int PickImageId = 1000;
        private bool risenobo;
        public ImageView theimage;
        public bool imageloaded;
        private EditText nomber;
        private EditText description;
        private Button post;
        public topic_create_post()
        {
        }

        public Bitmap bitmap;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.topic_create_post, container, false);
            nomber = view.FindViewById<EditText>(Resource.Id.editText1);
            description = view.FindViewById<EditText>(Resource.Id.dev_hib_txt_box);
            post = view.FindViewById<Button>(Resource.Id.button3);
            Button selectpic = view.FindViewById<Button>(Resource.Id.button4);
            imageloaded = false;

            theimage = view.FindViewById<ImageView>(Resource.Id.imageView2);
            // The fragment registers itself on MainActivity before opening the picker. The picker
            // result is returned under request code PickImageId.
            selectpic.Click += delegate
            {
                ((MainActivity)Activity).topiccreatepost = this;
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), PickImageId);
            };
            post.Click += butsend;
            return view;
        }
        private void butsend(object sender, EventArgs eventArgs)
        {

            // The title must have at least 4 characters. Empty and too-short input get separate
            // messages, and the handler stops at the first check that fails.
            if (nomber.Text == "" || nomber.Text.Length < 4)
            {
                if (nomber.Text == "")
                {
                    Toast.MakeText(Context, "Bo mester hinka un nomber pa e topiko", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(Context, "Bo topiko su nomber ta muchu kortiku", ToastLength.Long).Show();
                }
                return;
            }
            // The description must have at least 15 characters, with the same split between the
            // empty and too-short messages.
            if (description.Text == "" || description.Text.Length < 15)
            {
                if (description.Text == "")
                {
                    Toast.MakeText(Context, "Bo mester hinka un diskripshon pa e topiko", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(Context, "Bo topiko su diskripshon ta muchu kortiku", ToastLength.Long).Show();
                }
                return;
            }
            // imageloaded is set back to false every time the view is created. Posting is refused
            // until a picture has been loaded into the view.
            if (imageloaded == false)
            {
                Toast.MakeText(Context, "Bo mester buta un potret pa e topiko", ToastLength.Long).Show();
                return;
            }
            try
            {
                // The button is disabled and hidden while the upload runs. The finally block
                // restores it whether the upload succeeds or throws.
                post.Enabled = false;
                post.Visibility = ViewStates.Invisible;
                ISharedPreferences prefs = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                // If no name was ever saved, "Anonimo" is used. If no picture link was saved, an
                // empty string is sent.
                String name = prefs.GetString("name", "Anonimo");
                String deviceid = ((MainActivity)Activity).GetDeviceId();
                String url = prefs.GetString("image_url", "");
                // These are the measured size of the ImageView on screen, not the size of the
                // picked bitmap.
                int width = theimage.MeasuredWidth;
                int height = theimage.MeasuredHeight;
                // This fits the larger side to 800 while keeping the aspect ratio. For example,
                // 1200x600 gives x = 1.5, so the result is 800x400. A square larger than 800
                // becomes 800x800, and sizes of 800 or less are left unchanged.
                if (width > 800 || height > 800)
                {
                    if (width > height)
                    {
                        float x = width / 800f;
                        width = 800;
                        height = Convert.ToInt32(height / x);
                    }
                    else if (height > width)
                    {
                        float x = height / 800f;
                        height = 800;
                        width = Convert.ToInt32(width / x);
                    }
                    else
                    {
                        height = 800;
                        width = 800;
                    }
                }
                // The last digit of each side is replaced with 0, so 533 becomes 530 and 400 stays
                // 400.
                string size = width.ToString();
                size = size.Substring(0, size.Length - 1);
                size += "0";
                width = Convert.ToInt32(size);
                size = height.ToString();
                size = size.Substring(0, size.Length - 1);
                size += "0";
                height = Convert.ToInt32(size);
                string links = "";
                // The picture shown in the ImageView is what gets uploaded, scaled to the rounded
                // size and saved as JPEG at quality 100.
                BitmapDrawable drawable = (BitmapDrawable)theimage.Drawable;
                bitmap = drawable.Bitmap;
                bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
                MemoryStream stream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                byte[] image = stream.ToArray();
                // The image bytes travel base64-encoded in the POST body under "myImageData". The
                // title, description and other fields go in the query string.
                links = Convert.ToBase64String(image);
                var link = "http://www.forum-host.example/pais/app3_create_topic.php?title=" + Uri.EscapeDataString(nomber.Text) + "&textdesc=" + Uri.EscapeDataString(description.Text) + "&urlpic=" + Uri.EscapeDataString(url) + "&deviceid=" + deviceid + "&topicstartname=" + Uri.EscapeDataString(name);
                using (var twc = new WebClient())
                {
                    byte[] bytes = twc.UploadValues(link, new NameValueCollection()
                         {
                            { "myImageData", links }
                         });

                    string response = twc.Encoding.GetString(bytes);
                    ((MainActivity)Activity).addfragment(new Topic_Frag(), "topiko");
                }
            }
            catch (Exception e)
            {
                string ee = e.ToString();
                Toast.MakeText(Context, "Bo topiko no a ser krea... purba atrobe", ToastLength.Long).Show();
            }
            finally
            {
                post.Enabled = true;
                post.Visibility = ViewStates.Visible;
            }

        }
    }
}
