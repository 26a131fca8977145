using Android.Content;
using Android.OS;

namespace BelveDex
{
    /// <summary>
    /// Hands the article's name and text to the system's share chooser, then closes itself.
    /// </summary>
    class ShareArticle_dialog : Android.Support.V4.App.DialogFragment
    {
        public string text;
        public string name;
        public ShareArticle_dialog(string t, string n)
        {
            text = t;
            name = n;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Intent share = new Intent(Intent.ActionSend);
            share.SetType("text/plain");
            share.PutExtra(Intent.ExtraSubject, name);
            share.PutExtra(Intent.ExtraText, name + "\r\n" + text);
            StartActivity(Intent.CreateChooser(share, "Share"));
            Dismiss();
        }
    }
}
