using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
namespace BelveDex
{
    /// <summary>
    /// Shows only the txt of each Action_Bar_list in the title view; the position serves as the
    /// item id.
    /// </summary>
    public class edited_simple_list_row_adapter : BaseAdapter<Action_Bar_list>
    {

        public List<Action_Bar_list> mItems;
        private Context mContext;
        public edited_simple_list_row_adapter(Context context, List<Action_Bar_list> items)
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

        public override Action_Bar_list this[int index]
        {
            get { return mItems[index]; }
        }

       
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are safe because the title is reassigned on every call.
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.listview_simple_list_item_with_title, null, false);
            }

            TextView txtTitle = row.FindViewById<TextView>(Resource.Id.title);


            txtTitle.Text = mItems[position].txt;

            return row;
        }

    }
}
