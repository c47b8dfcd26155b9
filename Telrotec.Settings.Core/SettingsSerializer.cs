/*
 * Converts setting values to and from strings. Strings pass through unchanged, bool and numeric
 * types use invariant-culture text, DateTime reads try several parses before JSON, and other types
 * go through Json.NET. Both directions consult IsStringifyType, so overriding it changes reading
 * and writing together.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Telrotec.Settings.Core
{
    public class SettingsSerializer : ISettingsSerializer
    {
        public object Deserialize(Type type, string value)
        {
            if (type == typeof(string))
            {
                return value;
            }

            // DateTime is not a plain-text type, so Serialize writes it as JSON; the JSON fallback
            // below reads that form when the three parses fail.
            if (type == typeof(DateTime))
            {
                if (DateTime.TryParse(value, out DateTime date))
                {
                    return date;
                }
                else if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal, out date))
                {
                    return date;
                }
                else if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
                {
                    return date;
                }

                // Unlike other types, a failed DateTime read logs and returns null instead of
                // throwing.
                try
                {
                    return JsonConvert.DeserializeObject(value, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return null;
                }
            }

            if (IsStringifyType(type))
            {
                // Invariant culture matches Serialize, so 1.5 round-trips as "1.5" on any device
                // locale.
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            return JsonConvert.DeserializeObject(value, type);
        }

        public string Serialize(Type type, object value)
        {
            if (type == typeof(string))
            {
                return (string) value;
            }

            if (IsStringifyType(type))
            {
                // Bool is not IFormattable, so it is written as "True" or "False", which
                // Convert.ChangeType parses back.
                if (value is IFormattable vFormattable)
                {
                    return vFormattable.ToString(null, CultureInfo.InvariantCulture);
                }
                else
                {
                    return value.ToString();
                }
            }

            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Any added type must be convertible from a string by Convert.ChangeType.
        /// </summary>
        protected virtual bool IsStringifyType(Type t)
        {
            return t == typeof(bool) ||
                   t == typeof(short) ||
                   t == typeof(int) ||
                   t == typeof(long) ||
                   t == typeof(double) ||
                   t == typeof(float) ||
                   t == typeof(decimal);
        }
    }
}
