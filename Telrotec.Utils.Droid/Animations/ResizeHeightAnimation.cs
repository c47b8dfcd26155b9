/*
 * Animates a view's height by writing an interpolated value into its layout parameters on each
 * frame and requesting a new layout. The start height is read from the view at construction, and
 * ChangeDirection lets the same instance run back toward it.
 */
using Android.Views.Animations;
using Android.Views;

namespace Telrotec.Utils.Droid.Animations
{
    public class ResizeHeightAnimation : Animation
    {
        private int _startHeight;
        private int _targetHeight;
        private View _view;

        public ResizeHeightAnimation(View view, int targetHeight)
        {
            _view = view;
            _startHeight = _view.LayoutParameters.Height;
            _targetHeight = targetHeight;
        }

        /// <summary>
        /// Reverses from wherever the view is now: the old start becomes the target, and the
        /// current height becomes the start.
        /// </summary>
        public void ChangeDirection()
        {
            _targetHeight = _startHeight;
            _startHeight = _view.LayoutParameters.Height;
        }

        public (int,int) GetTargetHeights()
        {
            return (_startHeight, _targetHeight);
        }
 

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // A linear blend by interpolated time, truncated to int: start 100, target 300 and
            // time 0.5 give 200.
            int newHeight = (int) (_startHeight + (_targetHeight - _startHeight) * interpolatedTime);
            _view.LayoutParameters.Height = newHeight;
            _view.RequestLayout();
        }

        public override void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
            base.Initialize(width, height, parentWidth, parentHeight);
        }

        /// <summary>
        /// Returns true because every frame changes the view's size.
        /// </summary>
        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
