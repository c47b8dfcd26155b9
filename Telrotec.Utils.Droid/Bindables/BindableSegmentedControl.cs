/*
 * A horizontal LinearLayout whose segment buttons are created in code, styled so that the selected
 * one stands out. AddSegmentButton wires each button's click to OnSegmentClicked, which turns the
 * button into its list index and sets SelectedSegment. That setter restyles every button through
 * UpdateState and then raises SelectedSegmentChanged. The colour and corner-radius setters also
 * call UpdateState, so they restyle at once. Init creates the button list, so the JNI-handle
 * constructor leaves the control without one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidX.Core.Graphics.Drawable;
using Android.Runtime;


namespace Telrotec.Utils.Droid.Bindables
{
    /// <summary>
    /// Horizontal row of code-created buttons in which the selected one gets a tinted rounded
    /// background and elevation.
    /// </summary>
    [Register("telrotec.utils.droid.bindables.BindableSegmentedControl")]
    public class BindableSegmentedControl : LinearLayout
    {
        /// <summary>
        /// Applies only during restyling: selected buttons become bold, and every button is reset
        /// to normal first.
        /// </summary>
        public bool SetSelectedBold { get; set; }

        private List<Button> _segmentButtons;
        private readonly int _buttonBackgroundUnSelected = (int) Color.Transparent;

        private Context _context;
        private int _selectedSegment;
        private Color _backgroundColor;
        private Color _selectedTextColor;
        private Color _unSelectedTextColor;
        private int _cornerRadius;

        public event EventHandler SelectedSegmentChanged;

        /// <summary>
        /// The stored index must be a valid button position once buttons exist, or restyling
        /// throws.
        /// </summary>
        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                _selectedSegment = value;
                // Restyling happens before the event, so handlers see the new look. There is no
                // equality check: clicking the already selected button restyles it again and
                // raises the event again.
                UpdateState(value);
                SelectedSegmentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public BindableSegmentedControl(Context context) : base(context)
        {
            Init(context);
        }

        public BindableSegmentedControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public BindableSegmentedControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        public BindableSegmentedControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context);
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; Init is not run here.
        /// </summary>
        protected BindableSegmentedControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Weight 1 with wrap-content width spreads the buttons over the row. The 10-unit margins
        /// are in pixels.
        /// </summary>
        public void AddSegmentButton(string title)
        {
            var segmentButton = new Button(_context);
            segmentButton.Text = title;
            segmentButton.SetBackgroundResource(_buttonBackgroundUnSelected);
            var layoutParam = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent, 1f);
            layoutParam.SetMargins(10, 10, 10, 10);
            segmentButton.LayoutParameters = layoutParam;
            segmentButton.Click += OnSegmentClicked;
            _segmentButtons.Add(segmentButton);
            // A button added after a selection was set is not restyled until the next UpdateState
            // call.
            this.AddView(segmentButton);
        }

        private void OnSegmentClicked(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                // The index follows add order: clicking the third button added gives 2.
                SelectedSegment = _segmentButtons.IndexOf(button);
            }
        }

        private void Init(Context context)
        {
            _context = context;
            _segmentButtons = new List<Button>();

            // These setters call UpdateState, which returns early while no buttons exist.
            CornerRadius = 16;
            SelectedTextColor = Color.Black;
            UnSelectedTextColor = Color.Gray;
            SelectedColor = Color.White;

            this.Orientation = Orientation.Horizontal;
            // Lets child drawing extend into the padding area.
            this.SetClipToPadding(false);
            // This replaces the drawable that the CornerRadius setter just created and tinted. The
            // new one stays untinted until BackGroundcolor is set.
            this.Background = GetBackground();
        }

        private GradientDrawable GetBackground()
        {
            var gradientDrawable = new GradientDrawable();
            // The selected button's background is also built here, so it shares the control's
            // corner radius.
            gradientDrawable.SetCornerRadius(CornerRadius);
            return gradientDrawable;
        }


        private void UpdateState(int selectedIndex)
        {
            // A selection stored while the list is empty is applied by the next setter call made
            // once buttons exist.
            if (_segmentButtons.Count == 0)
            {
                return;
            }

            // Clears every button first, so exactly one looks selected. The index must be within
            // the button list.
            SetAllButtonsInActive();
            SetButtonActive(selectedIndex);
        }

        private void SetAllButtonsInActive()
        {
            _segmentButtons.ForEach(x =>
            {
                x.SetBackgroundResource(_buttonBackgroundUnSelected);
                x.SetTextColor(UnSelectedTextColor);
                x.Elevation = 0.0f;
                // The typeface is reset only while bold is on. If bold is turned off after a
                // selection, the bold button stays bold.
                if (SetSelectedBold)
                {
                    x.SetTypeface(null, TypefaceStyle.Normal);
                }
            });
        }

        private void SetButtonActive(int index)
        {
            // An index of -1 or one past the end throws ArgumentOutOfRangeException.
            var button = _segmentButtons[index];
            // A fresh drawable per selection, so tinting it does not tint the control's own
            // background.
            button.Background = GetBackground();
            // SelectedColor is read at this moment, so the tint reflects its value at the last
            // selection.
            DrawableCompat.SetTint(button.Background, (int) SelectedColor);
            button.SetTextColor(SelectedTextColor);
            // View elevation is in pixels, so the lift does not scale with screen density.
            button.Elevation = 10.0f;
            if (SetSelectedBold)
            {
                button.SetTypeface(null, TypefaceStyle.Bold);
            }
        }

        public Color BackGroundcolor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                var drawable = this.Background;
                // Returns early if the control has no background drawable; the colour is still
                // stored and is reapplied by CornerRadius.
                if (drawable is null) return;
                DrawableCompat.SetTint(drawable, (int) value);
            }
        }

        /// <summary>
        /// Plain property: a change shows only at the next selection update.
        /// </summary>
        public Color SelectedColor { get; set; }

        public Color SelectedTextColor
        {
            get => _selectedTextColor;

            set
            {
                _selectedTextColor = value;
                // Restyles right away with the current index, so a changed text colour appears
                // without a new selection.
                UpdateState(_selectedSegment);
            }
        }

        public Color UnSelectedTextColor
        {
            get => _unSelectedTextColor;

            set
            {
                _unSelectedTextColor = value;
                UpdateState(_selectedSegment);
            }
        }

        public int CornerRadius
        {
            get => _cornerRadius;
            set
            {
                _cornerRadius = value;
                this.Background = GetBackground();
                // The new drawable takes the background colour again.
                BackGroundcolor = _backgroundColor;
                UpdateState(_selectedSegment);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaches OnSegmentClicked from every button, so the buttons no longer hold a
            // reference to this control through their click event. The null check covers instances
            // whose Init never ran.
            _segmentButtons?.ForEach(x =>
            {
                x.Click -= OnSegmentClicked;
            });
        }
    }
}
