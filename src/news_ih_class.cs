namespace BelveDex
{
    /// <summary>
    /// One list entry, used both for home articles and photo albums; photo albums fill only id,
    /// name, date, txt and img_link.
    /// </summary>
    public class news_ih_class
    {
        public Android.Graphics.Bitmap Image { get; set; }

        public string name { get; set; }
        public int id { get; set; }

        public string id_vidup { get; set; }
        public string id_viddown { get; set; }

        public string txt { get; set; }

        public string img_link { get; set; }
        public string img_link_two { get; set; }
        public string img_link_three { get; set; }
        

        public Android.Graphics.Bitmap vid_up { get; set; }
        public Android.Graphics.Bitmap vid_down { get; set; }


        public string date { get; set; }
        public string cat { get; set; }

        /// <summary>
        /// The home adapter checks for "Ads", "normal", "audio" and "video".
        /// </summary>
        public string type { get; set; }

        public string viewsum { get; set; }
        public string commsnum { get; set; }

        public string adsize { get; set; }
    }
}
