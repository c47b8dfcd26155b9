// Stand-in for Mono.Android's Android.Graphics (Color, Typeface), Android.Graphics.Drawables
// (GradientDrawable, StateListDrawable) and AndroidX.Core.Graphics.Drawable.DrawableCompat: the
// members the project calls. Drawables keep what is set on them; nothing is drawn.
// Not the real binding: plain code written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public readonly struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public static bool operator ==(Color left, Color right) => left._argb == right._argb;
        public static bool operator !=(Color left, Color right) => left._argb != right._argb;

        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => _argb;
        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
    }

    public class Typeface : Java.Lang.Object
    {
        internal Typeface(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }
}

namespace Android.Graphics.Drawables
{
    using Android.Content.Res;

    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>Stand-in only: the tint colour set, if any.</summary>
        public int? Tint { get; private set; }

        public void SetTint(int tintColor) => Tint = tintColor;

        /// <summary>Each resource load builds a new drawable, so none is shared: this one is already its own.</summary>
        public Drawable Mutate() => this;

        /// <summary>Whether a view state (e.g. {StateChecked}) matches a state spec, where a negated id means "not".</summary>
        internal static bool Matches(int[] spec, int[] state) => spec.All(s => s > 0 ? state.Contains(s) : !state.Contains(-s));
    }

    /// <summary>A shape with a fill colour, a stroke and corner radii.</summary>
    public class GradientDrawable : Drawable
    {
        private float[] _radii;

        public ColorStateList Color { get; private set; }
        /// <summary>Stand-in only: the stroke width in pixels and its colour.</summary>
        public int StrokeWidth { get; private set; }
        public int StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetColor(int argb) => Color = ColorStateList.ValueOf(argb);

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        /// <summary>One radius for all corners; replaces per-corner radii.</summary>
        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
            _radii = null;
        }

        /// <summary>Eight values, an x/y pair per corner: top-left, top-right, bottom-right, bottom-left.</summary>
        public void SetCornerRadii(float[] radii) => _radii = (float[])radii?.Clone();

        public float[] GetCornerRadii() => (float[])_radii?.Clone();
    }

    /// <summary>Picks a drawable by view state: the first added state spec that matches.</summary>
    public class StateListDrawable : Drawable
    {
        private readonly List<(int[] States, Drawable Drawable)> _states = new List<(int[], Drawable)>();

        public void AddState(int[] stateSet, Drawable drawable) => _states.Add((stateSet, drawable));

        public int StateCount => _states.Count;

        public int[] GetStateSet(int index) => _states[index].States;

        public Drawable GetStateDrawable(int index) => _states[index].Drawable;

        /// <summary>The index of the first spec matching the view state, or -1.</summary>
        public int FindStateDrawableIndex(int[] stateSet) => _states.FindIndex(s => Matches(s.States, stateSet));
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
    }
}
