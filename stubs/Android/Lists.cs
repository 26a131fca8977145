// Stand-in of Android's list views and adapters: rows come from the adapter on every layout, six to a
// screen, and the scroll listener hears of each layout and scroll.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Platform;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ScrollState { TouchScroll = 1 }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            Phone.LayoutDirty = true;
            if (!Phone.IsUiThread)
            {
                Phone.Post(() => { });
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => null;
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; internal set; }
        }
    }

    public class AbsListView : AdapterView
    {
        /// <summary>
        /// Here six rows always fill a screen, whatever their heights, while Android counts rows by
        /// their measured sizes.
        /// </summary>
        const int RowsOnScreen = 6;
        IOnScrollListener scrollListener;
        List<View> rows = new List<View>();

        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public BaseAdapter Adapter { get; set; }
        public int FirstVisiblePosition { get; private set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public override IEnumerable<View> Children => rows;

        public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;

        internal void LayoutRows()
        {
            int total = Adapter?.Count ?? 0;
            FirstVisiblePosition = Math.Max(0, Math.Min(FirstVisiblePosition, total - RowsOnScreen));
            int visible = Math.Min(RowsOnScreen, total - FirstVisiblePosition);
            var old = rows;
            rows = Enumerable.Range(0, visible).Select(i => Adapter.GetView(FirstVisiblePosition + i, i < old.Count ? old[i] : null, this)).ToList();
            foreach (View row in rows)
            {
                row.Measure(Width, Height);
            }
            scrollListener?.OnScroll(this, FirstVisiblePosition, visible, total);
        }

        /// <summary>The user scrolls to the end of the list.</summary>
        public void ScrollToEnd()
        {
            FirstVisiblePosition = int.MaxValue;
            // Only the touch-scroll state is reported, and no idle state follows, unlike Android
            // when a scroll ends.
            scrollListener?.OnScrollStateChanged(this, ScrollState.TouchScroll);
            LayoutRows();
        }

        /// <summary>The user taps a row.</summary>
        public void ClickItem(int position)
        {
            if (position < 0 || position >= (Adapter?.Count ?? 0))
            {
                throw new InvalidOperationException("no row " + position);
            }
            ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position });
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
