using System;
using System.Drawing;
using System.Globalization;

namespace Telralia.Core.Utils
{
    /// <summary>
    /// The right button a page shows, named by a link's link_right_button.
    /// </summary>
    public enum ButtonType
    {
        None
    }

    public static class Utils
    {
        /// <summary>
        /// Matches the name case-insensitively; an empty or unknown name gives None.
        /// </summary>
        public static ButtonType ButtonTypeFromString(string value)
        {
            ButtonType type;
            return Enum.TryParse(value, true, out type) && Enum.IsDefined(typeof(ButtonType), type) ? type : ButtonType.None;
        }
    }

    public static class ColorUtils
    {
        /// <summary>
        /// Reads #RGB, #RRGGBB or #AARRGGBB; other lengths throw ArgumentException.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var value = hex.TrimStart('#');
            if (value.Length == 3)
            {
                value = string.Concat(value[0], value[0], value[1], value[1], value[2], value[2]);
            }
            if (value.Length == 6)
            {
                value = "FF" + value;
            }
            if (value.Length != 8)
            {
                throw new ArgumentException("Invalid color value " + hex);
            }
            return Color.FromArgb(int.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
    }
}
