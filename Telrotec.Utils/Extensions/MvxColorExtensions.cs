using System;
using MvvmCross.Platform.UI;


namespace Telrotec.Utils.Extensions
{
	public static class MvxColorExtensions
	{
		/// <summary>
		/// Convert a Hex string to a color value
		/// </summary>
		/// <param name="hexValue"></param>
		/// <returns></returns>
		public static MvxColor ToMvxColor(this string hexValue)
		{
			string hex = hexValue.Replace("#", string.Empty);

			byte a;
			byte r;
			byte g;
			byte b;

			switch (hex.Length)
			{
				case 3:
					r = Convert.ToByte(new string(hex[0], 2), 16);
					g = Convert.ToByte(new string(hex[1], 2), 16);
					b = Convert.ToByte(new string(hex[2], 2), 16);
					return new MvxColor(r, g, b, 255);

				case 6:
					r = Convert.ToByte(hex.Substring(0, 2), 16);
					g = Convert.ToByte(hex.Substring(2, 2), 16);
					b = Convert.ToByte(hex.Substring(4, 2), 16);
					return new MvxColor(r, g, b, 255);

				case 8:
					a = Convert.ToByte(hex.Substring(0, 2), 16);
					r = Convert.ToByte(hex.Substring(2, 2), 16);
					g = Convert.ToByte(hex.Substring(4, 2), 16);
					b = Convert.ToByte(hex.Substring(6, 2), 16);
					return new MvxColor(r, g, b, a);

				default:
					throw new ArgumentOutOfRangeException(string.Format(
						"Invalid color value {0} is invalid. It should be a hex value of the form #RBG, #RRGGBB, or #AARRGGBB", hexValue));
			}
		}

		/// <summary>
		/// Convert a color value to a Hex string
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		public static string ToHexString(this MvxColor color)
		{
			return string.Format("#{0}{1}{2}", color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2"));
		}


		/// <summary>
		/// Invert any color to its completement
		/// </summary>
		public static MvxColor Invert(this MvxColor color)
		{
			return new MvxColor(0xFFFFFF ^ color.ARGB);
		}

		/// <summary>
		/// Makes Color Blend into blendToColor by the percentage provided
		/// </summary>
		public static MvxColor Blend(this MvxColor thisColor, MvxColor blendToColor, float blendToPercent)
		{
			blendToPercent = Math.Min(Math.Max(blendToPercent, 0f), 1f);


			var r = (int)(thisColor.R * (1f - blendToPercent) + blendToColor.R * blendToPercent);
			var g = (int)(thisColor.G * (1f - blendToPercent) + blendToColor.G * blendToPercent);
			var b = (int)(thisColor.B * (1f - blendToPercent) + blendToColor.B * blendToPercent);

			return new MvxColor(r, g, b, 255);
		}
      		
		/// <summary>
		/// Turns visible colors to transparent
		/// </summary>
		public static MvxColor MakeTransparent(this MvxColor color, int alpha)
		{
			alpha = Math.Min(Math.Max(alpha, 0), 255);

			return new MvxColor(color.R, color.G, color.B, alpha);
		}
	}
}
