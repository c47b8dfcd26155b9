/*
 * A RelativeLayout kept square by measuring it with its width constraint in both dimensions.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Runtime;

namespace Telrotec.Utils.Droid.Views
{
    [Register("telrotec.utils.droid.views.SquareLayout")]
    public class SquareLayout : RelativeLayout
    {
        public SquareLayout(Context context) : base(context)
        {
        }

        public SquareLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Passing the width spec as the height spec makes the measured height follow the
            // width.
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
        }
    }
}
