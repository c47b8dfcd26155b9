/*
 * Tints an ImageView through a colour filter, either at once through Color or by a 100 ms ARGB
 * animation through ColorAnimated. The class derives from Java.Lang.Object so that it can itself
 * act as the animator's Java update listener, and each animation frame hands the blended colour to
 * OnAnimationUpdate.
 */
using System;
using System.Drawing;

using Android.Animation;
using Android.Graphics;
using Android.Widget;
using Java.Lang;
using MvvmCross.Plugins.Color.Droid;
using Color = Android.Graphics.Color;

namespace Telrotec.Utils.Droid.Bindables
{

    public class BindableRelpaceImageColor : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        private readonly Func<ImageView> _imageView;

        private System.Drawing.Color _color;
        private System.Drawing.Color _colorAnimated;

        private int _oldColorInt;

        public BindableRelpaceImageColor(Func<ImageView> imageView)
        {
            _imageView = imageView;
        }

        public System.Drawing.Color Color
        {
            get => _color;
            set
            {
                // There is no equality check, so every assignment reapplies the filter and
                // invalidates the image.
                SetState(value);
            }
        }

        public System.Drawing.Color ColorAnimated
        {
            get => _colorAnimated;
            set
            {
                if (_colorAnimated != value)
                {
                    // The previous animated colour is saved as an ARGB int before it is
                    // overwritten, so the animation starts from that colour.
                    _oldColorInt = _colorAnimated.ToNativeColor().ToArgb();
                    _colorAnimated = value;
                    AnimateColor();
                }
            }
        }

        private void SetState(System.Drawing.Color value)
        {
            _color = value;

            var element = _imageView.Invoke();
            element.SetColorFilter(_color.ToNativeColor());
            element.Invalidate();
        }

        public void OnAnimationUpdate(ValueAnimator animator)
        {
            // The evaluator produces a boxed ARGB integer for each frame.
            var newColor = (int)animator.AnimatedValue;

            var element = _imageView.Invoke();
            element.SetColorFilter(new Color(newColor));
            element.Invalidate();
        }


        private void AnimateColor()
        {
            // The values are boxed as Java Integers because OfObject takes Java objects.
            // ArgbEvaluator blends each channel separately.
            var colorAnimation = ValueAnimator.OfObject(new ArgbEvaluator(),
                new Integer(_oldColorInt),
                new Integer(_colorAnimated.ToNativeColor().ToArgb()));

            colorAnimation.SetDuration(100);
            colorAnimation.AddUpdateListener(this);
            colorAnimation.Start();
        }

     
    }
}
