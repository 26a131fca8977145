using System;
using System.Collections.Generic;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace BelveDex
{
    /// <summary>
    /// Adapter for the home list: position 0 gets the featured header with two video tiles, entries
    /// typed "Ads" get the sponsored layout, all others get the plain article row.
    /// </summary>
    public class news_home_listview_adapter : BaseAdapter<news_ih_class>
    {
        public List<news_ih_class> mItems;
        Context mContext;
        Android.Support.V4.App.Fragment frag;
        public news_home_listview_adapter(Context context, List<news_ih_class> items, Android.Support.V4.App.Fragment frg)
        {
            mItems = items;
            mContext = context;
            frag = frg;
        }
        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override news_ih_class this[int index]
        {
            get { return mItems[index]; }
        }

        /// <summary>
        /// Replaces the list reference only; the caller must call NotifyDataSetChanged for the view
        /// to refresh.
        /// </summary>
        public void update(List<news_ih_class> m)
        {
            mItems = m;
        }

        /// <summary>
        /// Returns 0 for a null context; for example 175dp at density 2.0 gives 350px.
        /// </summary>
        public int ConvertDpIntoPx(Context mcontext, float ourdpmeasure)
        {
            if (mcontext == null)
            {
                return 0;
            }
            Resources rr = mcontext.Resources;
            int ourpxmeasure = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ourdpmeasure, rr.DisplayMetrics);
            return ourpxmeasure;
        }

        /// <summary>
        /// A new row is inflated on every call and convertView is never reused, because the three
        /// layouts differ and a recycled view could belong to another kind.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            if (mItems[position].type != "Ads")
            {
                // Only the first non-ad entry at position 0 uses the header layout; if position 0
                // is an ad, no header is shown.
                if (position == 0)
                {
                    row = LayoutInflater.From(mContext).Inflate(Resource.Layout.news_home_listview_item_holder, null, false);

                    ImageView image = row.FindViewById<ImageView>(Resource.Id.imaA);
                    image.SetImageBitmap(mItems[position].Image);


                    ImageView plsbg = row.FindViewById<ImageView>(Resource.Id.plsitbg);
                    plsbg.SetImageBitmap(mItems[position].Image);

                    ImageView vidup = row.FindViewById<ImageView>(Resource.Id.videoupbg);
                    vidup.SetImageBitmap(mItems[position].vid_up);


                    // The click handlers read mItems[position] when tapped, not when bound, so the
                    // id comes from the list that is current at tap time.
                    vidup.Click += (object a, EventArgs b) =>
                    {
                        if (frag != null && frag.Activity != null)
                        {
                            MainActivity me = (MainActivity)frag.Activity;
                            // id_vidup is a string, and Convert.ToInt32 throws on non-numeric
                            // text; a null string gives 0.
                            me.addfragment(new video_article_view(Convert.ToInt32(mItems[position].id_vidup), mItems[position].type), "videofrag");
                        }
                    };

                    ImageView viddown = row.FindViewById<ImageView>(Resource.Id.videodownbg);
                    viddown.SetImageBitmap(mItems[position].vid_down);


                    viddown.Click += (object a, EventArgs b) =>
                    {
                        if (frag != null && frag.Activity != null)
                        {
                            MainActivity me = (MainActivity)frag.Activity;
                            me.addfragment(new video_article_view(Convert.ToInt32(mItems[position].id_viddown), mItems[position].type), "videofrag");
                        }
                    };




                    TextView title = row.FindViewById<TextView>(Resource.Id.tepatitlo);
                    title.Text = mItems[position].name;

                    ImageView videoup = row.FindViewById<ImageView>(Resource.Id.videoup);
                    videoup.SetImageBitmap(mItems[position].vid_up);


                    ImageView videodown = row.FindViewById<ImageView>(Resource.Id.videodown);
                    videodown.SetImageBitmap(mItems[position].vid_down);
                }
                else
                {
                    row = LayoutInflater.From(mContext).Inflate(Resource.Layout.news_home_listview_item, null, false);

                    ImageView image = row.FindViewById<ImageView>(Resource.Id.imaB);
                    image.SetImageBitmap(mItems[position].Image);

                    TextView title = row.FindViewById<TextView>(Resource.Id.tepatitlo);
                    title.Text = mItems[position].name;

                    TextView date = row.FindViewById<TextView>(Resource.Id.dayee);
                    date.Text = mItems[position].date;

                    TextView views = row.FindViewById<TextView>(Resource.Id.nArtictha);
                    views.Text = mItems[position].viewsum;

                    TextView comments = row.FindViewById<TextView>(Resource.Id.duvaCometyJud);
                    comments.Text = mItems[position].commsnum;


                    ImageView showtype = row.FindViewById<ImageView>(Resource.Id.showtype);
                    // Hidden by default so types other than "normal", "audio" and "video" show no
                    // badge.
                    showtype.Visibility = ViewStates.Gone;
                    switch (mItems[position].type)
                    {
                        case "normal":
                            showtype.Visibility = ViewStates.Gone;
                            break;
                        case "audio":
                            showtype.Visibility = ViewStates.Visible;
                            showtype.SetImageResource(Resource.Drawable.htn_audio);
                            break;
                        case "video":
                            showtype.Visibility = ViewStates.Visible;
                            showtype.SetImageResource(Resource.Drawable.htn_video);
                            break;
                    }
                }
            }
            else
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.list_item_ad, null, false);
                ImageView image = row.FindViewById<ImageView>(Resource.Id.imaB);
                image.SetImageBitmap(mItems[position].Image);

                TextView caption = row.FindViewById<TextView>(Resource.Id.tepatitlo);
                caption.Text = mItems[position].txt;


                // An empty ad caption collapses the text view so the image takes the whole row.
                if (caption.Text == "")
                {
                    caption.Visibility = ViewStates.Gone;
                }
                else
                {
                    caption.Visibility = ViewStates.Visible;
                }

                // adsize "1" sets the ad image to a fixed 175dp height; any other value keeps the
                // layout height.
                if (mItems[position].adsize == "1")
                {
                    var layoutparams = image.LayoutParameters;
                    layoutparams.Height = ConvertDpIntoPx(mContext, 175);
                }

            }

            return row;
        }
    }
}
