using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using System.Net;

namespace BelveDex
{
    /// <summary>
    /// Edits a comment and posts it to the article endpoint, or to the topic endpoint when the
    /// "istopic" extra is "yes".
    /// </summary>
    [Activity( Label = "Fullscreen_comment_activity")]
    public class Fullscreen_comment_activity : AppCompatActivity
    {
        private EditText maincomment;
        private string send;
        private string istopic;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.edit_comment);
            send = "";
            maincomment = FindViewById<EditText>(Resource.Id.editText1);
            Button mainbut = FindViewById<Button>(Resource.Id.button1);
            // Intent.Extras must be present; "MyData", "id" and "istopic" are all read from it
            // without checks.
            maincomment.Text = Intent.Extras.GetString("MyData");
            // Strips that prompt phrase wherever it appears, so it is never posted as part of the
            // comment.
            maincomment.Text = maincomment.Text.Replace("Hinka bo komentario akinan", "");
            string id = Intent.Extras.GetString("id");
            istopic = Intent.Extras.GetString("istopic");

            mainbut.Click += (object a, EventArgs b) =>{
                // An empty box makes the click do nothing; whitespace-only text still gets posted.
                if (maincomment.Text != "")
                {
                    // Any value other than exactly "yes", including a missing extra, takes the
                    // article path.
                    if (istopic != "yes")
                    {
                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                string name = "";
                                string image_url = "";
                                string dev_id = "";
                                // Missing profile values fall back to "Anonimo", "0" and an empty
                                // picture link.
                                Android.Content.ISharedPreferences prefz = Android.App.Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                                name = prefz.GetString("name", "Anonimo");
                                dev_id = prefz.GetString("deviceid", "0");
                                image_url = prefz.GetString("image_url", "");

                                // Comment, name and picture link are percent-escaped because they
                                // are free text; id and deviceid are appended as they are.
                                wc.DownloadStringAsync(new System.Uri("http://www.app-backend.example/pais/app2_send_comment.php?id=" + id + "&comment=" + System.Uri.EscapeDataString(maincomment.Text) + "&name=" + System.Uri.EscapeDataString(name ?? "") + "&piclink=" + System.Uri.EscapeDataString(image_url ?? "") + "&deviceid=" + dev_id));
                                // Disabled while the request runs so one tap cannot post twice;
                                // each failure path turns it back on, and success closes the
                                // screen.
                                mainbut.Enabled = false;
                                wc.DownloadStringCompleted += (ss, ee) =>
                                {

                                    if (ee.Error == null)
                                    {
                                        Toast.MakeText(this, "Comment has been posted", ToastLength.Short).Show();
                                        // "send" = "1" in the result tells the caller the comment
                                        // was posted.
                                        send = "1";
                                        Intent result = new Intent();
                                        result.PutExtra("send", send);
                                        this.SetResult(Android.App.Result.Ok, result);
                                        this.Finish();
                                    }
                                    else
                                    {
                                        Toast.MakeText(this, "Error posting comment, please try again", ToastLength.Short).Show();
                                        mainbut.Enabled = true;

                                    }

                                };

                                return;

                            }
                        }
                        catch
                        {
                            Toast.MakeText(this, "Error posting comment, please try again in a moment...", ToastLength.Short).Show();
                            mainbut.Enabled = true;

                        }
                    }
                    else
                    {

                        // Always true here, since the outer check already required non-empty text.
                        if (maincomment.Text != "")
                        {
                            try
                            {
                                using (WebClient wc = new WebClient())
                                {
                                    string name = "";
                                    string image_url = "";
                                    string dev_id = "";
                                    Android.Content.ISharedPreferences prefz = Android.App.Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                                    name = prefz.GetString("name", "Anonimo");

                                    dev_id = prefz.GetString("deviceid", "0");
                                    image_url = prefz.GetString("image_url", "");

                                    // Same request as the article path but sent to the topic
                                    // script.
                                    wc.DownloadStringAsync(new System.Uri("http://www.app-backend.example/pais/app3_topic_send_commend.php?id=" + Convert.ToString(id) + "&comment=" + System.Uri.EscapeDataString(maincomment.Text) + "&name=" + System.Uri.EscapeDataString(name ?? "") + "&piclink=" + System.Uri.EscapeDataString(image_url ?? "") + "&deviceid=" + dev_id));
                                    mainbut.Enabled = false;
                                    wc.DownloadStringCompleted += (ss, ee) =>
                                    {

                                        if (ee.Error == null)
                                        {
                                            Toast.MakeText(this, "Comment has been posted", ToastLength.Short).Show();
                                            send = "1";
                                            Intent result = new Intent();
                                            result.PutExtra("send", send);
                                            this.SetResult(Android.App.Result.Ok, result);
                                            this.Finish();
                                        }
                                        else
                                        {
                                            Toast.MakeText(this, "Error posting comment, please try again", ToastLength.Short).Show();
                                            mainbut.Enabled = true;

                                        }

                                    };

                                    return;
                                }
                            }
                            catch
                            {
                                Toast.MakeText(this, "Error posting comment, please try again in a moment...", ToastLength.Short).Show();
                                mainbut.Enabled = true;

                            }
                        }

                    }
                }
            } ;

        }

        /// <summary>
        /// Back returns the unsent text under "comment" with no "send" extra, so the caller can
        /// tell a kept draft from a posted comment.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent result = new Intent();
            result.PutExtra("comment", maincomment.Text);
            this.SetResult(Android.App.Result.Ok, result);
            this.Finish();
        }
    }
}
