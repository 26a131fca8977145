using Android.Graphics;
namespace BelveDex
{
    /// <summary>
    /// Row model; Bitmap stays null until the picture at plink has downloaded.
    /// </summary>
    public class comments_base
    {
        public string Text { get; set; }
        public string name { get; set; }
        public string date { get; set; }
        public string plink { get; set; }
        public Bitmap Bitmap { get; set; }
    }
}
