// Stand-in for Mono.Android's Android.Content.Res (Resources, themes, TypedArray, ColorStateList,
// Configuration), the platform ids of Android.Resource, and AndroidX.Core.Content.ContextCompat.
// Resource values are read at run time from the files each assembly embeds under Resources/
// (values/*.xml, drawable/*.xml), found by the ids of the Resource class that the assembly names
// in its ResourceDesignerAttribute. Not the real binding: plain code written from the callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Util;

[assembly: Android.Runtime.ResourceDesigner("Android.Resource")]

namespace Android
{
    /// <summary>The platform's own resource ids (android.R), those the project names.</summary>
    public class Resource
    {
        public class Attribute
        {
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
        }

        public class Color
        {
            public const int White = 17170443;
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; }
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Each read builds a new DisplayMetrics from the device density, so changing the returned
        /// object has no effect on later reads, unlike Android, which returns the resources' one
        /// shared instance.
        /// </summary>
        public DisplayMetrics DisplayMetrics => new DisplayMetrics { Density = Device.Density };

        public Configuration Configuration => new Configuration { Locale = new Java.Util.Locale(Device.Language) };

        /// <summary>A dimension resource in pixels.</summary>
        public float GetDimension(int id) => ResourceTable.Dimension(ResourceTable.Value("dimen", id), DisplayMetrics);

        public int GetColor(int id, Theme theme) => ResourceTable.Color(ResourceTable.Value("color", id));

        /// <summary>A new drawable built from the drawable resource's file.</summary>
        public Drawable GetDrawable(int id, Theme theme) => ResourceTable.CreateDrawable(ResourceTable.Name("drawable", id), DisplayMetrics);

        public Theme NewTheme() => new Theme(this);

        public class Theme : Java.Lang.Object
        {
            private readonly Resources _resources;

            internal Theme(Resources resources)
            {
                _resources = resources;
            }

            /// <summary>
            /// The values the attribute set gives for the attributes listed (a styleable), in that
            /// order; an attribute not in the set has no value. Styles are not applied.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                var values = attrs.Select(id =>
                {
                    var name = ResourceTable.Name("attr", id);
                    for (var i = 0; set != null && i < set.AttributeCount; i++)
                    {
                        var attributeName = set.GetAttributeName(i);
                        // The namespace prefix is cut off before comparing, so "android:foo",
                        // "app:foo" and a bare "foo" all match the same attribute, unlike Android,
                        // which matches attributes by namespace.
                        if (string.Equals(attributeName.Substring(attributeName.IndexOf(':') + 1), name, StringComparison.Ordinal))
                            return set.GetAttributeValue(i);
                    }
                    return null;
                }).ToArray();
                return new TypedArray(values, _resources.DisplayMetrics);
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        private readonly string[] _values;
        private readonly DisplayMetrics _metrics;
        /// <summary>
        /// Recycle only sets this flag, so a second Recycle call passes silently, unlike Android,
        /// which throws when an array is recycled twice.
        /// </summary>
        private bool _recycled;

        internal TypedArray(string[] values, DisplayMetrics metrics)
        {
            _values = values;
            _metrics = metrics;
        }

        public float GetDimension(int index, float defValue)
        {
            var value = Raw(index);
            return value == null ? defValue : ResourceTable.Dimension(ResourceTable.Resolve(value), _metrics);
        }

        public Android.Graphics.Color GetColor(int index, int defValue)
        {
            var value = Raw(index);
            return new Android.Graphics.Color(value == null ? defValue : ResourceTable.Color(ResourceTable.Resolve(value)));
        }

        /// <summary>Gives the array back; reading it afterwards throws.</summary>
        public void Recycle() => _recycled = true;

        private string Raw(int index)
        {
            if (_recycled)
                throw new InvalidOperationException("TypedArray was recycled");
            return _values[index];
        }
    }

    /// <summary>
    /// Colours for view states. A state set matches when each positive state in it is present
    /// and each negated one is absent; the first matching set gives the colour.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _states;
        private readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        public static ColorStateList ValueOf(int color) => new ColorStateList(new[] { new int[0] }, new[] { color });

        /// <summary>The colour for a view in no particular state.</summary>
        public int DefaultColor => GetColorForState(new int[0], _colors[0]);

        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < _states.Length; i++)
            {
                if (Drawable.Matches(_states[i], stateSet))
                    return _colors[i];
            }
            return defaultColor;
        }
    }

    /// <summary>Ids, values and drawable files of the resource-carrying assemblies loaded.</summary>
    internal static class ResourceTable
    {
        private static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Attribute"] = "attr", ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable",
            ["Id"] = "id", ["Integer"] = "integer", ["Layout"] = "layout", ["String"] = "string", ["Style"] = "style",
        };

        private static readonly object _lock = new object();
        private static readonly HashSet<Assembly> _indexed = new HashSet<Assembly>();
        // "kind/id" -> name, "kind/name" -> value text or drawable element.
        private static readonly Dictionary<string, string> _names = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, XElement> _drawables = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        public static string Name(string kind, int id)
        {
            lock (_lock)
            {
                IndexLoadedAssemblies();
                if (_names.TryGetValue(kind + "/" + id, out var name))
                    return name;
            }
            throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x8") + " (" + kind + ")");
        }

        public static string Value(string kind, int id) => ValueOf(kind, Name(kind, id));

        /// <summary>A value as written, or, for "@kind/name", the value it refers to.</summary>
        public static string Resolve(string value)
        {
            if (!value.StartsWith("@", StringComparison.Ordinal))
                return value;
            var parts = value.Substring(1).Split('/');
            return ValueOf(parts[0], parts[1]);
        }

        public static int Color(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "ff" + hex;
            if (hex.Length != 8)
                throw new FormatException("Not a colour: " + text);
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        /// <summary>A dimension ("2dp", "12sp", "3px", "1.5") in pixels.</summary>
        public static float Dimension(string text, DisplayMetrics metrics)
        {
            var match = Regex.Match(text.Trim(), @"^(-?[0-9.]+)\s*(dp|dip|sp|px)?$");
            if (!match.Success)
                throw new FormatException("Not a dimension: " + text);
            var number = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            // "sp" is scaled by density alone, exactly like "dp", whereas Android also applies the
            // user's font scale; other Android units such as pt, in and mm fail the match above
            // and throw FormatException.
            return match.Groups[2].Value == "px" || match.Groups[2].Value == ""
                ? number
                : TypedValue.ApplyDimension(ComplexUnitType.Dip, number, metrics);
        }

        /// <summary>Builds a shape drawable (solid, stroke, corners) from its file.</summary>
        public static Drawable CreateDrawable(string name, DisplayMetrics metrics)
        {
            XElement root;
            lock (_lock)
            {
                if (!_drawables.TryGetValue(name, out root))
                    throw new Resources.NotFoundException("Drawable file of " + name);
            }
            if (root.Name.LocalName != "shape")
                throw new NotSupportedException("Only shape drawables are read: " + name);
            string Attr(string element, string attribute)
            {
                var value = root.Element(element)?.Attributes().FirstOrDefault(a => a.Name.LocalName == attribute)?.Value;
                return value == null ? null : Resolve(value);
            }
            var drawable = new GradientDrawable();
            if (Attr("solid", "color") is string solid)
                drawable.SetColor(Color(solid));
            if (Attr("stroke", "width") is string width)
                drawable.SetStroke((int)Dimension(width, metrics), Color(Attr("stroke", "color") ?? "#00000000"));
            if (Attr("corners", "radius") is string radius)
                drawable.SetCornerRadius(Dimension(radius, metrics));
            return drawable;
        }

        private static string ValueOf(string kind, string name)
        {
            lock (_lock)
            {
                IndexLoadedAssemblies();
                if (_values.TryGetValue(kind + "/" + name, out var value))
                    return value;
            }
            throw new Resources.NotFoundException("No value for " + kind + "/" + name);
        }

        private static void IndexLoadedAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (_indexed.Add(assembly) && !assembly.IsDynamic)
                    Index(assembly);
            }
        }

        private static void Index(Assembly assembly)
        {
            var designers = assembly.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>().ToList();
            foreach (var designer in designers)
            {
                foreach (var nested in assembly.GetType(designer.FullName, true).GetNestedTypes())
                {
                    if (!Kinds.TryGetValue(nested.Name, out var kind))
                        continue;
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        _names.TryAdd(kind + "/" + (int)field.GetValue(null), field.Name);
                }
            }
            if (designers.Count == 0)
                return;
            foreach (var resourceName in assembly.GetManifestResourceNames())
            {
                var path = resourceName.Replace('\\', '/');
                if (!path.StartsWith("Resources/", StringComparison.Ordinal) || !path.EndsWith(".xml", StringComparison.Ordinal))
                    continue;
                XElement root;
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                    root = XDocument.Load(stream).Root;
                // Any folder starting "Resources/values" is read, such as values-night or
                // values-fr, and merged into one table where the first name seen wins, unlike
                // Android, which picks among qualified folders by the current configuration.
                if (path.StartsWith("Resources/values", StringComparison.Ordinal))
                {
                    foreach (var element in root.Elements())
                        _values.TryAdd(element.Name.LocalName + "/" + (string)element.Attribute("name"), element.Value.Trim());
                }
                else if (path.StartsWith("Resources/drawable", StringComparison.Ordinal))
                {
                    _drawables.TryAdd(Path.GetFileNameWithoutExtension(path), root);
                }
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);
    }
}
