/*
 * Draws a RadioGroup's buttons as one segmented control. Each child gets a state-list background
 * built from two shape drawables and a text colour list, with corner radii chosen by its position.
 * The nested LayoutSelector owns the radius arrays and picks one per child. UpdateBackground walks
 * the children, styles each one and gives every child but the last a negative margin. Colours come
 * from resources and then from optional XML attributes. The colour properties only store values,
 * so UpdateBackground must be called afterwards for a change to show.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Color = Android.Graphics.Color;
using Orientation = Android.Widget.Orientation;


namespace Telrotec.Utils.Droid.Views
{
    /// <summary>
    /// The registered Java name lets layout XML refer to this control.
    /// </summary>
    [Register("telrotec.utils.droid.views.SegmentedGroup")]
    public sealed class SegmentedGroup : RadioGroup
    {
        /// <summary>
        /// Picks corner radii for a child from the number of children and the child's position, so
        /// only the control's outer corners are rounded.
        /// </summary>
        private class LayoutSelector
        {
            private readonly SegmentedGroup _segmentedGroup;
            private readonly int SelectedLayout = Resource.Drawable.radio_checked;
            private readonly int UnselectedLayout = Resource.Drawable.radio_unchecked;
            private int children;
            private int child;
            /// <summary>
            /// r is the outer corner radius. r1 is 0.1 dp in pixels, used for corners that should
            /// look square.
            /// </summary>
            private float r, r1;

            /// <summary>
            /// Each array follows GradientDrawable.SetCornerRadii order: the x and y radii for
            /// top-left, top-right, bottom-right and bottom-left.
            /// </summary>
            private float[] rLeft;
            private float[] rRight;
            private float[] rMiddle;
            private float[] rDefault;
            private float[] rTop;
            private float[] rBot;
            private float[] radii;

            public LayoutSelector(SegmentedGroup segmentedGroup, float cornerRadius)
            {
                _segmentedGroup = segmentedGroup;
                r1 = TypedValue.ApplyDimension(ComplexUnitType.Dip, 0.1f, _segmentedGroup.Resources.DisplayMetrics);
                // Starting both at -1 makes the first SetChildRadii call compute a result instead
                // of returning early.
                children = -1;
                child = -1;

                r = cornerRadius;

                rLeft = new[] {r, r, r1, r1, r1, r1, r, r};
                rRight = new[] {r1, r1, r, r, r, r, r1, r1};
                rMiddle = new[] {r1, r1, r1, r1, r1, r1, r1, r1};
                rDefault = new[] {r, r, r, r, r, r, r, r};
                rTop = new[] {r, r, r, r, r1, r1, r1, r1};
                rBot = new[] {r1, r1, r1, r1, r, r, r, r};
            }

            private int GetChildren()
            {
                return _segmentedGroup.ChildCount;
            }

            private int GetChildIndex(View view)
            {
                return _segmentedGroup.IndexOfChild(view);
            }

            private void SetChildRadii(int newChildren, int newChild)
            {
                // The result is cached per pair of child count and child index; a repeated pair
                // keeps the arrays chosen last time.
                if (children == newChildren && child == newChild) return;
                children = newChildren;
                child = newChild;

                // For example, with three horizontal children, index 0 gets rLeft, 1 gets rMiddle
                // and 2 gets rRight. Vertical groups use rTop and rBot for the ends, and a single
                // child is rounded on all corners.
                if (children == 1)
                {
                    this.radii = this.rDefault;
                }
                else if (child == 0)
                {
                    this.radii = _segmentedGroup.Orientation == Orientation.Horizontal ? rLeft : rTop;
                }
                else if (child == children - 1)
                {
                    this.radii = _segmentedGroup.Orientation == Orientation.Horizontal ? rRight : rBot;
                }
                else
                {
                    this.radii = rMiddle;
                }
            }

            public int GetSelected()
            {
                return this.SelectedLayout;
            }

            public int GetUnselected()
            {
                return this.UnselectedLayout;
            }

            /// <summary>
            /// The returned array is this selector's own field, shared by every child in the same
            /// position.
            /// </summary>
            public float[] GetChildRadii(View view)
            {
                var children = this.GetChildren();
                var child = this.GetChildIndex(view);
                this.SetChildRadii(children, child);
                return this.radii;
            }

            public void Dispose()
            {
                _segmentedGroup?.Dispose();
            }
        }

        /// <summary>
        /// The border width in whole pixels; it sets both the stroke and the overlap between
        /// neighbours.
        /// </summary>
        private int mBorderWidthPx;
        private LayoutSelector mLayoutSelector;
        private Color mCheckedTextColor = Color.White;
        private Color mUncheckedTextColor = Color.LightGray;
        private float mCornerRadius;

        private Color mCheckedColor;
        private Color mUncheckedColor;


        public SegmentedGroup(Context context) : base(context)
        {
            mCheckedColor = new Color(ContextCompat.GetColor(context, Resource.Color.radio_button_selected_color));
            mUncheckedColor = new Color(ContextCompat.GetColor(context, Resource.Color.radio_button_unselected_color));
            mBorderWidthPx = (int) this.Resources.GetDimension(Resource.Dimension.radio_button_stroke_border);
            mCornerRadius = this.Resources.GetDimension(Resource.Dimension.radio_button_conner_radius);
            mLayoutSelector = new LayoutSelector(this, mCornerRadius);
        }

        /// <summary>
        /// Resource defaults load first and XML attributes then override them. LayoutSelector is
        /// built last so that it gets the attribute's corner radius.
        /// </summary>
        public SegmentedGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            mCheckedColor = new Color(ContextCompat.GetColor(this.Context, Resource.Color.radio_button_selected_color));
            mUncheckedColor = new Color(ContextCompat.GetColor(this.Context, Resource.Color.radio_button_unselected_color));
            mBorderWidthPx = (int) this.Resources.GetDimension(Resource.Dimension.radio_button_stroke_border);
            mCornerRadius = this.Resources.GetDimension(Resource.Dimension.radio_button_conner_radius);
            InitAttrs(attrs);
            mLayoutSelector = new LayoutSelector(this, mCornerRadius);
        }

        /// <summary>
        /// These four properties only store a colour; call UpdateBackground to redraw the children
        /// with it.
        /// </summary>
        public Color CheckedColor
        {
            get { return mCheckedColor; }
            set { mCheckedColor = value; }
        }

        public Color UncheckedColor
        {
            get { return mUncheckedColor; }
            set { mUncheckedColor = value; }
        }

        public Color CheckedTextColor
        {
            get { return mCheckedTextColor; }
            set { mCheckedTextColor = value; }
        }

        public Color UncheckedTextColor
        {
            get { return mUncheckedTextColor; }
            set { mUncheckedTextColor = value; }
        }

       

        /// <summary>
        /// Each attribute falls back to the resource the constructor used. The unchecked text
        /// colour is not read here and keeps its field default of light gray.
        /// </summary>
        private void InitAttrs(IAttributeSet attrs)
        {
            var a = this.Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.SegmentedGroup, 0, 0);

            try
            {
                mBorderWidthPx = (int) a.GetDimension(Resource.Styleable.SegmentedGroup_sc_border_width, this.Resources.GetDimension(Resource.Dimension.radio_button_stroke_border));
                mCornerRadius = a.GetDimension(Resource.Styleable.SegmentedGroup_sc_corner_radius, this.Resources.GetDimension(Resource.Dimension.radio_button_conner_radius));
                mCheckedColor = a.GetColor(Resource.Styleable.SegmentedGroup_sc_checked_background_color, ContextCompat.GetColor(this.Context, Resource.Color.radio_button_selected_color));
                mUncheckedColor = a.GetColor(Resource.Styleable.SegmentedGroup_sc_unchecked_background_color, ContextCompat.GetColor(this.Context, Resource.Color.radio_button_unselected_color));
                mCheckedTextColor = a.GetColor(Resource.Styleable.SegmentedGroup_sc_checked_text_color, ContextCompat.GetColor(this.Context, Android.Resource.Color.White));
            }
            finally
            {
                // Recycling in finally returns the TypedArray even if a read throws.
                a.Recycle();
            }
        }


        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // Children declared in XML exist only after inflation, so they are styled here.
            this.UpdateBackground();
        }

        public void UpdateBackground()
        {
            for (var i = 0; i < this.ChildCount; i++)
            {
                var child = this.GetChildAt(i);
                this.UpdateBackground(child);

                // The last child keeps its layout parameters; only the gaps between children get
                // an overlap.
                if (i == this.ChildCount - 1) break;

                var @params = (LayoutParams) child.LayoutParameters;
                // The new parameters keep width, height and weight. Every other margin becomes
                // zero, so repeated calls give the same result.
                var newParams = new LayoutParams(@params.Width, @params.Height, @params.Weight);

                if (this.Orientation == Orientation.Horizontal)
                {
                    // A negative trailing margin of one border width pulls the next child over, so
                    // adjacent strokes overlap into a single line.
                    newParams.SetMargins(0, 0, -mBorderWidthPx, 0);
                }
                else
                {
                    newParams.SetMargins(0, 0, 0, -mBorderWidthPx);
                }

                child.LayoutParameters = newParams;
            }
        }

        private void UpdateBackground(View view)
        {
            var selected = mLayoutSelector.GetSelected();
            var unselected = mLayoutSelector.GetUnselected();

            // A ColorStateList uses the first state set that matches. Pressed wins with gray;
            // unpressed and unchecked maps to the unchecked text colour, and unpressed and checked
            // to the checked text colour.
            var states = new int[3][];
            states[0] = new[]
            {
                Android.Resource.Attribute.StatePressed
            };
            states[1] = new[]
            {
                -Android.Resource.Attribute.StatePressed,
                -Android.Resource.Attribute.StateChecked
            };
            states[2] = new[]
            {
                -Android.Resource.Attribute.StatePressed,
                Android.Resource.Attribute.StateChecked
            };

            var colorStates = new ColorStateList(states, new[]
            {
                (int) Color.Gray,
                (int) mUncheckedTextColor,
                (int) mCheckedTextColor
            });

            ((Button) view).SetTextColor(colorStates);

            // Mutate gives this child its own drawable state, so recolouring it does not change
            // others loaded from the same resource. Both shapes must be GradientDrawables: each
            // gets its own fill colour, but both use the checked colour for their border.
            var drawableChecked = ContextCompat.GetDrawable(this.Context, selected).Mutate();
            var drawableUnchecked = ContextCompat.GetDrawable(this.Context, unselected).Mutate();

            ((GradientDrawable) drawableChecked).SetColor(mCheckedColor);
            ((GradientDrawable) drawableChecked).SetStroke(mBorderWidthPx, mCheckedColor);

            ((GradientDrawable) drawableUnchecked).SetColor(mUncheckedColor);
            ((GradientDrawable) drawableUnchecked).SetStroke(mBorderWidthPx, mCheckedColor);

            ((GradientDrawable) drawableChecked).SetCornerRadii(this.mLayoutSelector.GetChildRadii(view));
            ((GradientDrawable) drawableUnchecked).SetCornerRadii(this.mLayoutSelector.GetChildRadii(view));

            var sld = new StateListDrawable();
            sld.AddState(new[]
            {
                -Android.Resource.Attribute.StateChecked
            }, drawableUnchecked);
            sld.AddState(new[]
            {
                Android.Resource.Attribute.StateChecked
            }, drawableChecked);

            // The Background setter is used from Jelly Bean on; older versions take
            // SetBackgroundDrawable.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                view.Background = sld;
            else
                view.SetBackgroundDrawable(sld);
        }
    }
}
