using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ModernHttpClient;
using System.Net.Http;
using Android.Support.V4.App;
using Felipecsl.GifImageViewLibrary;
using Android.Graphics;
namespace BelveDex
{
    /// <summary>
    /// Binds comments to listitem_comments rows; the position also serves as the item id.
    /// </summary>
    public class comments_adapter : BaseAdapter<comments_base>
    {

        public List<comments_base> mItems;
        private Context mContext;
        public comments_adapter(Context context, List<comments_base> items)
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
            return position;
        }

        public override comments_base this[int index]
        {
            get { return mItems[index]; }
        }

       

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // Rows are recycled, so every field below is reassigned to avoid showing a previous
            // comment's data.
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.listitem_comments, null, false);
            }

            TextView txtComment = row.FindViewById<TextView>(Resource.Id.textView1h);
            TextView txtName = row.FindViewById<TextView>(Resource.Id.textView2h);
            TextView txtDate = row.FindViewById<TextView>(Resource.Id.textView3h);
            ImageView img = row.FindViewById<ImageView>(Resource.Id.imageView1h);

            txtComment.Text = mItems[position].Text;
            txtDate.Text = mItems[position].date;
            txtName.Text = mItems[position].name;
            // A linked picture shows nothing until its bitmap has loaded, or if the download
            // fails; an empty link shows the default drawable.
            if (mItems[position].plink != "")
            {
                img.SetImageBitmap(mItems[position].Bitmap);
            }
            else
            {
                img.SetImageResource(Resource.Drawable.unreadred);
            }
            
            return row;
        }

    }
}
