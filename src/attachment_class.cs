using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Telephony;
using Android.Media;
using Android.Animation;
using Android.Support.V4.App;
using Android.Content.Res;
using YouTube.Player;
using Android.Text.Method;
using Java.IO;
using ModernHttpClient;
using Java.Lang;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Graphics;

namespace BelveDex
{
    /// <summary>
    /// Holds one downloadable attachment parsed from the server reply; both fields keep the raw
    /// strings, so id is not checked to be numeric.
    /// </summary>
    public class attachment_class
    {
        public string id { get; set; }
        public string name { get; set; }

        public attachment_class()
        {
        }
    }
}
