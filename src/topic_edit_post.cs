using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using Xamarin.Android;
using Xamarin.Android.Net;
using Environment = Android.OS.Environment;
using Fragment = Android.Support.V4.App.Fragment;
using Uri = System.Uri;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Print;

namespace BelveDex
{
    /// <summary>
    /// Edits one topic, identified by id. It loads the topic's name and description. Saving and
    /// deleting are wired up only after the server reports an owner device id equal to this
    /// device's id.
    /// </summary>
    public class topic_edit_post : Fragment
    {
        View view;
        public static readonly int PickImageId = 1000;
        private bool risenobo;
        public ImageView theimage;
        public bool imageloaded;
        private EditText nomber;
        private EditText description;
        private Button post;
        public string id;
        /// <summary>
        /// id is appended to the read, delete and edit query strings without escaping.
        /// </summary>
        public topic_edit_post(string i)
        {
            id = i;
        }
        /// <summary>
        /// Android uses this constructor when it recreates the fragment, and id stays null in that
        /// case.
        /// </summary>
        public topic_edit_post()
        {
            if (Activity != null)
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.topic_create_post, container, false);
            nomber = view.FindViewById<EditText>(Resource.Id.topic_post_create_name_edit_text);
            description = view.FindViewById<EditText>(Resource.Id.topic_post_create_description_edit_text);
            post = view.FindViewById<Button>(Resource.Id.topic_post_create_post_btn);
            Button selectpic = view.FindViewById<Button>(Resource.Id.topic_post_create_select_photo_btn);
            // butsend attaches a picture only while this is true, and it is reset each time the
            // view is built.
            imageloaded = false;
            theimage = view.FindViewById<ImageView>(Resource.Id.imageView24);
            TextView title = view.FindViewById<TextView>(Resource.Id.textView21);
            title.Text = "Modifika post";
            LinearLayout icone = view.FindViewById<LinearLayout>(Resource.Id.icone);
            icone.Visibility = ViewStates.Visible;
            Button delete = view.FindViewById<Button>(Resource.Id.delete);
            // This stays disabled unless download_topic finds that this device owns the topic.
            delete.Enabled = false;
            delete.Click += (object a, EventArgs b) => {
             try
             {
              using (WebClient client = new WebClient())
              {
                  // The server's reply to the delete request is handled in delete_topic.
                  client.DownloadStringCompleted += delete_topic;
                  client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_delete_topic.php?idd="+id));

              }
             }
             catch
             {
                 ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
             }
            };
            selectpic.Click += (object a,EventArgs b) => {
              ((MainActivity) Activity).topiceditpost = this;
              Intent intent = new Intent();
              intent.SetType("image/*");
              intent.SetAction(Android.Content.Intent.ActionGetContent);
              StartActivityForResult(Android.Content.Intent.CreateChooser(intent, "Select Picture"), PickImageId);
            };
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadStringCompleted += download_topic;
                    // The reply is one "<br>"-separated string, and download_topic parses it.
                    client.DownloadStringAsync(new Uri("http://topics-server.example/pais/app3_read_topic.php?id=" + id));

                }
            }
            catch
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
            return view;
         
        }
        /// <summary>
        /// Reply layout used here: token 0 is the name, 2 is the description and 6 is the owner's
        /// device id. Other tokens are ignored. A missing token throws, and the catch shows the
        /// no-internet fragment.
        /// </summary>
        private void download_topic(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    string[] result = e.Result.Split(new string[]
                        { "<br>" }, StringSplitOptions.None);
                    nomber.Text = result[0];
                    description.Text = result[2];
                    string deviceid2 = result[6];
                    // An empty or "0" owner id leaves the topic read-only for every device.
                    if (deviceid2 != "" && deviceid2 != "0")
                    {
                        string deviceid = ((MainActivity) Activity).GetDeviceId();
                        if (deviceid == deviceid2)
                        {
                            // butsend is attached only here, so for non-owners the post button
                            // does nothing.
                            post.Click += butsend;
                            view.FindViewById<Button>(Resource.Id.delete).Enabled = true;
                        }
                    }
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
            catch
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
        }
        /// <summary>
        /// Success is "good" as the first "&lt;br&gt;"-separated token, and then the topic list is
        /// shown again. Any other token keeps the user here with a toast.
        /// </summary>
        private void delete_topic(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    string[] result = e.Result.Split(new string[]
                        { "<br>" }, StringSplitOptions.None);
                    if (result[0] == "good")
                    {
                        ((MainActivity) Activity).addfragment(new Topic_Frag(), "topiko");
                    }
                    else
                    {
                        Toast.MakeText(Context, "Bo topiko no a ser kita, purba atrobe", ToastLength.Long).Show();
                    }
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
                }
            }
            catch
            {
                ((MainActivity)Activity).addfragment(new nointa(), "nointernet");
            }
        }
        /// <summary>
        /// The name needs at least 4 characters and the description at least 15. An empty field
        /// gets its own message, separate from "too short". For example, "Abc" (3 characters) is
        /// too short.
        /// </summary>
        private async void butsend(object sender, EventArgs eventArgs)
        {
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
             
         }
         else if (description.Text == "" || description.Text.Length < 15)
         {
             if (description.Text == "")
             {
                 Toast.MakeText(Context, "Bo mester hinka un diskripshon pa e topiko", ToastLength.Long).Show();
             }
             else
             {
                 Toast.MakeText(Context, "Bo topiko su diskripshon ta muchu kortiku", ToastLength.Long).Show();
             }
         }
         else
         {
             try{ 
             // This blocks double submits while the request is in flight. The finally block
             // re-enables the button after success, failure or exception.
             post.Enabled = false;
             using (WebClient client = new WebClient())
             {
                 ISharedPreferences prefs = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                 using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                 MultipartFormDataContent content = new MultipartFormDataContent();
                 // The picture goes as the multipart part "nmee" named topic_pic.png. The cast
                 // expects the ImageView to hold a BitmapDrawable.
                 if (imageloaded)
                 {
                     Bitmap bitmap = ((BitmapDrawable) theimage.Drawable).Bitmap;
                     var stream = new MemoryStream();
                     // PNG is lossless, so Android ignores the quality value 90 here.
                     bitmap.Compress(Bitmap.CompressFormat.Png, 90, stream);
                     var bytes = stream.ToArray();
                     var imageContent = new ByteArrayContent(bytes);
                     content.Add(imageContent, "nmee", "topic_pic.png");
                 }
                 // Title and description travel in the query string, escaped. The body carries
                 // only the optional picture, so it may be an empty multipart.
                 var result = await httpClient.PostAsync("http://www.topics-server.example/pais/app3_topics_edit.php?title=" + Uri.EscapeDataString(nomber.Text) + "&textdesc=" + Uri.EscapeDataString(description.Text) + "&topicid=" + id , content);
                 // A non-success status throws into the catch and shows the failure toast.
                 result.EnsureSuccessStatusCode();
                 httpClient.Dispose();
                 string resultcontent = result.Content.ReadAsStringAsync().Result;
                 // Only the exact reply "good" counts as success.
                 if (resultcontent == "good" && resultcontent != "")
                 {
                         ((MainActivity)Activity).addfragment(new Topic_Frag(), "Topicfrag");
                 }
                 else
                 {
                     Toast.MakeText(Context, "Bo topiko no a ser krea... purba atrobe", ToastLength.Long).Show();
                 }
             }
             }
             catch
             {
                 Toast.MakeText(Context, "Bo topiko no a ser krea... purba atrobe", ToastLength.Long).Show();
             }
         finally
         {
             post.Enabled = true;
         }
       }
          
              
        }
    }
}
