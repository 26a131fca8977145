using Android.Content;
using Android.Util;
using Android.Widget;

namespace BelveDex
{
    /// <summary>
    /// An ImageView whose height always equals its width, for the album grid cells.
    /// </summary>
    public class squareimageview : ImageView
    {
        public squareimageview(Context context) : base(context)
        {
        }

        public squareimageview(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
