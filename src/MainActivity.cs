using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Firebase.Messaging;
using Fragment = Android.Support.V4.App.Fragment;

namespace BelveDex
{
    /// <summary>
    /// Holds the screens as fragments in one container; without the storage permission it sends the
    /// user to the permission steps first.
    /// </summary>
    [Activity(Label = "ATK News", MainLauncher = true)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// This must differ from topic_create_post.PickImageId (1000), because OnActivityResult
        /// tells the two results apart only by this code.
        /// </summary>
        const int CommentRequestId = 2000;
        public topic_create_post topiccreatepost;
        public topic_edit_post topiceditpost;
        private Fragment commentfragment;
        private TextView headline;
        private ImageView newtopics;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This check runs before SetContentView, so without the permission no layout or
            // handler is set up. Finish closes this activity, so Back does not return to an empty
            // screen.
            if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                StartActivity(new Intent(this, typeof(permit_atkeri_act)));
                Finish();
                return;
            }
            SetContentView(Resource.Layout.Main);
            // This is called here so "deviceid" is stored before any screen is added.
            GetDeviceId();
            headline = FindViewById<TextView>(Resource.Id.headline);
            newtopics = FindViewById<ImageView>(Resource.Id.newtopics);
            FindViewById<Button>(Resource.Id.homebutton).Click += delegate { addfragment(new Home_frag(), "home"); };
            FindViewById<Button>(Resource.Id.audiobutton).Click += delegate { addfragment(new Home_frag("audio"), "audio"); };
            FindViewById<Button>(Resource.Id.videobutton).Click += delegate { addfragment(new Home_frag("video"), "video"); };
            FindViewById<Button>(Resource.Id.photobutton).Click += delegate { addfragment(new photo_frag(), "photo"); };
            FindViewById<Button>(Resource.Id.topicbutton).Click += delegate
            {
                // The new-topics marker is hidden whenever the topic list is opened.
                displayNotiTopic(false);
                addfragment(new Topic_Frag(), "topiko");
            };
            FindViewById<Button>(Resource.Id.termsbutton).Click += delegate { addfragment(new termsandconditions(false), "terms"); };

            ISharedPreferences prefs = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
            // The "MyData" extra carries an article id. A value that is not a number makes
            // Convert.ToInt32 throw a FormatException.
            string articleid = Intent.GetStringExtra("MyData");
            if (articleid != null)
            {
                addfragment(new news_article_read_frag(Convert.ToInt32(articleid), "normal"), "newsarticle");
            }
            else if (prefs.GetString("firstrun", "1") == "1")
            {
                prefs.Edit().PutString("firstrun", "0").Commit();
                addfragment(new termsandconditions(true), "terms");
            }
            else
            {
                addfragment(new Home_frag(), "home");
            }
        }

        public void addfragment(Fragment f, string tag)
        {
            // Every switch adds a back stack entry under its tag, so Back steps through earlier
            // screens. Pressing the same button twice adds two entries.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, f, tag).AddToBackStack(tag).Commit();
        }

        public void openlink(string url)
        {
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

        public void Openfullpicture(string url)
        {
            new comment_photo_dialog(url).Show(SupportFragmentManager.BeginTransaction(), "dialogphoto");
        }

        public void OpenPictureAlbumActivity(string albumid)
        {
            Intent album = new Intent(this, typeof(Photo_view_activity));
            album.PutExtra("albumid", albumid);
            StartActivity(album);
        }

        public void openplayer(string vidl)
        {
            Intent player = new Intent(this, typeof(Youtube_player_activity));
            // This key matches the "videoid" extra read in Youtube_player_activity.OnCreate.
            player.PutExtra("videoid", vidl);
            StartActivity(player);
        }

        /// <summary>
        /// Opens the comment editor with the fragment's prompt text, a kept draft or the prompt itself.
        /// </summary>
        public void OpenCommentFullscreen(Fragment f, string id)
        {
            // Only the latest fragment is kept, and OnActivityResult refreshes whichever one is
            // stored here.
            commentfragment = f;
            Intent editor = new Intent(this, typeof(Fullscreen_comment_activity));
            editor.PutExtra("MyData", CommentPrompt(f).Text);
            editor.PutExtra("id", id);
            editor.PutExtra("istopic", f is topic_frag_read ? "yes" : "no");
            StartActivityForResult(editor, CommentRequestId);
        }

        private static TextView CommentPrompt(Fragment f)
        {
            switch (f)
            {
                case news_article_read_frag news: return news.comment;
                case audio_article_read audio: return audio.comment;
                case video_article_view video: return video.comment;
                // Any fragment not matched above is cast to topic_frag_read, so another type
                // throws an InvalidCastException.
                default: return ((topic_frag_read)f).comment;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The comment result is acted on whenever data is present, whatever the result code.
            // "send" = "1" means the comment went out. Otherwise, a returned "comment" is the
            // unsent draft.
            if (requestCode == CommentRequestId && data != null)
            {
                if (data.GetStringExtra("send") == "1")
                {
                    switch (commentfragment)
                    {
                        case news_article_read_frag news: news.reloadcomments(); break;
                        case audio_article_read audio: audio.reloadcomments(); break;
                        case video_article_view video: video.reloadcomments(); break;
                        case topic_frag_read topic: topic.loadcomments(); break;
                    }
                }
                else if (data.GetStringExtra("comment") != null)
                {
                    // The draft is written back into the prompt, so reopening the editor starts
                    // from it.
                    CommentPrompt(commentfragment).Text = data.GetStringExtra("comment");
                }
            }
            else if (requestCode == topic_create_post.PickImageId && resultCode == Result.Ok)
            {
                // The create form is checked first. Clearing the reference after use means a later
                // pick with no form registered is ignored.
                if (topiccreatepost != null)
                {
                    topiccreatepost.theimage.SetImageURI(data.Data);
                    topiccreatepost.imageloaded = true;
                    topiccreatepost = null;
                }
                else if (topiceditpost != null)
                {
                    topiceditpost.theimage.SetImageURI(data.Data);
                    topiceditpost.imageloaded = true;
                    topiceditpost = null;
                }
            }
        }

        /// <summary>
        /// The phone's device id, also kept as "deviceid" for the comment screens.
        /// </summary>
        public string GetDeviceId()
        {
            TelephonyManager telephony = (TelephonyManager)GetSystemService(TelephonyService);
            // This runs on every launch and before each topic post, so the stored value is
            // rewritten each time.
            string deviceid = telephony.DeviceId;
            Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).Edit().PutString("deviceid", deviceid).Commit();
            return deviceid;
        }

        public void SetHeadline(string text)
        {
            headline.Text = text;
        }

        public void displayNotiTopic(bool show)
        {
            newtopics.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        public bool CheckForSubscription(string topic)
        {
            // A key never written counts as not subscribed. SubscribeToArticle stores under
            // "/topics/" + id, so callers must pass that prefixed form.
            return Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).GetString(topic, "0") == "1";
        }

        public void SubscribeToArticle(string id)
        {
            // The Firebase topic name is the bare id, while the preference key carries the
            // "/topics/" prefix.
            FirebaseMessaging.Instance.SubscribeToTopic(id);
            Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).Edit().PutString("/topics/" + id, "1").Commit();
        }

        public void UnSubscribeArticle(string id)
        {
            FirebaseMessaging.Instance.UnsubscribeFromTopic(id);
            Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).Edit().PutString("/topics/" + id, "0").Commit();
        }
    }
}
