// Stand-in for Mono.Android's Android.Views (View, ViewGroup, measure specs),
// Android.Views.Animations, Android.Widget (TextView, Button, RadioButton, RadioGroup,
// LinearLayout, RelativeLayout, ImageView), Android.Text (Html) and Android.Animation
// (ValueAnimator, ArgbEvaluator) and Android.Webkit (WebView): the members the project calls. Views keep their children and
// what is set on them; nothing is drawn. Not the real binding: plain code written from the callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Java.Lang;

namespace Android.Views
{
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000),
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context)
        {
            Context = context;
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; } = NoId;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public float Elevation { get; set; }
        public bool IsLayoutRequested { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public event EventHandler Click;

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        /// <summary>The drawable resource as background; 0 removes it.</summary>
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid, Context.Theme);

        /// <summary>Runs the click handlers; true if there were any.</summary>
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        public void RequestLayout() => IsLayoutRequested = true;

        /// <summary>Asks for a redraw; there is no screen here, so nothing follows.</summary>
        public void Invalidate() { }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>Takes the size each spec offers (0 when unspecified).</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(SpecSize(widthMeasureSpec), SpecSize(heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        /// <summary>Called once the view's children from a layout file are added.</summary>
        protected virtual void OnFinishInflate() { }

        private static int SpecSize(int spec) => MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified ? 0 : MeasureSpec.GetSize(spec);

        /// <summary>A size and a mode packed in one int: the mode in the top two bits.</summary>
        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }
    }

    public abstract class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _children.Count;
        public bool ClipToPadding { get; private set; } = true;

        /// <summary>The child at that index, or null outside the children.</summary>
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        /// <summary>Adds the child last, giving it the group's default layout params if it has none.</summary>
        public void AddView(View child)
        {
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
            _children.Add(child);
        }

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}

namespace Android.Views.Animations
{
    public class Transformation : Java.Lang.Object { }

    /// <summary>Runs linearly over Duration, driven by GetTransformation with the current time.</summary>
    public class Animation : Java.Lang.Object
    {
        private long _startTime = -1;

        public long Duration { get; set; }

        /// <summary>Told the sizes of the view and its parent before the animation runs; nothing here needs them.</summary>
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }

        public virtual bool WillChangeBounds() => false;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        /// <summary>Applies the animation at currentTime (ms; the first call starts it); false once it has ended.</summary>
        public bool GetTransformation(long currentTime, Transformation outTransformation)
        {
            if (_startTime < 0)
                _startTime = currentTime;
            var fraction = Duration <= 0 ? 1f : System.Math.Min(1f, (currentTime - _startTime) / (float)Duration);
            ApplyTransformation(fraction, outTransformation);
            return fraction < 1f;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context) { }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                TextFormatted = null;
            }
        }

        /// <summary>The styled text last set with SetText, else null.</summary>
        public ICharSequence TextFormatted { get; private set; }

        public ColorStateList TextColors { get; private set; }
        public Typeface Typeface { get; private set; }

        public void SetText(ICharSequence text, BufferType type)
        {
            _text = text?.ToString() ?? string.Empty;
            TextFormatted = text;
        }

        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);

        public void SetTextColor(ColorStateList colors) => TextColors = colors;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = new Typeface(style);
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }

        public bool Checked { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        /// <summary>Stand-in only: the colour the image is tinted with by SetColorFilter, if any.</summary>
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color) => ColorFilter = color;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        // A layout file's attributes are read by the subclasses that take them (ObtainStyledAttributes).
        public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context) { }
    }

    /// <summary>A vertical group of radio buttons of which at most one is checked.</summary>
    public class RadioGroup : LinearLayout
    {
        private IOnCheckedChangeListener _listener;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        /// <summary>The id checked last, -1 for none.</summary>
        public int CheckedRadioButtonId { get; private set; } = NoId;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        /// <summary>
        /// Checks the child with that id, unchecks the others, and tells the listener; checking the
        /// id that is checked already changes nothing. -1 clears the check.
        /// </summary>
        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId)
                return;
            CheckedRadioButtonId = id;
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is CompoundButton button)
                    button.Checked = id != NoId && button.Id == id;
            }
            _listener?.OnCheckedChanged(this, id);
        }

        public void ClearCheck() => Check(NoId);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        private readonly string _text;

        public SpannedString(string text)
        {
            _text = text;
        }

        public override string ToString() => _text;
    }

    public class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The text of the markup: tags dropped, entities decoded, a line break for &lt;br&gt;, and
        /// after a paragraph a blank line (legacy mode) or a line break (compact mode).
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</p>\s*", flags == FromHtmlOptions.ModeLegacy ? "\n\n" : "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new SpannedString(WebUtility.HtmlDecode(text).TrimEnd('\n'));
        }
    }
}

namespace Android.Animation
{
    public interface ITypeEvaluator
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    /// <summary>Interpolates ARGB colours (boxed ints) channel by channel.</summary>
    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue)
        {
            int start = (int)startValue, end = (int)endValue, result = 0;
            for (var shift = 0; shift < 32; shift += 8)
            {
                int a = (start >> shift) & 0xFF, b = (end >> shift) & 0xFF;
                result |= ((int)System.Math.Round(a + (b - a) * fraction) & 0xFF) << shift;
            }
            return new Integer(result);
        }
    }

    /// <summary>
    /// Animates between values. Start runs the whole animation at once: one update per 16 ms
    /// frame of Duration, linear in time, the last one at the end value.
    /// </summary>
    public class ValueAnimator : Java.Lang.Object
    {
        private const long FrameMillis = 16;
        private readonly List<IAnimatorUpdateListener> _listeners = new List<IAnimatorUpdateListener>();
        private ITypeEvaluator _evaluator;
        private Java.Lang.Object[] _values;

        public long Duration { get; private set; } = 300;
        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfObject(ITypeEvaluator evaluator, params Java.Lang.Object[] values)
            => new ValueAnimator { _evaluator = evaluator, _values = values };

        public ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _listeners.Add(listener);

        public void Start()
        {
            for (long time = 0; ; time += FrameMillis)
            {
                var fraction = Duration <= 0 ? 1f : System.Math.Min(1f, time / (float)Duration);
                Update(fraction);
                if (fraction >= 1f)
                    break;
            }
        }

        private void Update(float fraction)
        {
            var segments = _values.Length - 1;
            if (segments < 1)
            {
                AnimatedValue = _values[0];
            }
            else
            {
                var position = fraction * segments;
                var index = System.Math.Min((int)position, segments - 1);
                AnimatedValue = _evaluator.Evaluate(position - index, _values[index], _values[index + 1]);
            }
            foreach (var listener in _listeners.ToArray())
                listener.OnAnimationUpdate(this);
        }

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}

namespace Android.Webkit
{
    /// <summary>A web view: keeps the address it loaded; the page cache is the app's, shared by all web views.</summary>
    public class WebView : Android.Views.View
    {
        private static readonly System.Collections.Generic.List<string> _cache = new System.Collections.Generic.List<string>();

        public WebView(Android.Content.Context context) : base(context) { }

        public string Url { get; private set; }

        /// <summary>The addresses whose pages are in the app's cache.</summary>
        public static System.Collections.Generic.IReadOnlyList<string> CachedUrls
        {
            get { lock (_cache) return _cache.ToArray(); }
        }

        public void LoadUrl(string url)
        {
            Url = url;
            lock (_cache)
                if (!_cache.Contains(url))
                    _cache.Add(url);
        }

        public void ClearCache(bool includeDiskFiles)
        {
            lock (_cache)
                _cache.Clear();
        }
    }
}
