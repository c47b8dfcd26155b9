/*
 * Parses and renders URL query strings as an ordered list of key/value pairs. ParseQueryString
 * strips a leading question mark and hands the rest to HttpValueCollection. That class splits it
 * on ampersands and on the first equals sign of each part, then unescapes both halves. Keys match
 * without regard to case, and duplicates are kept in order.
 */
using System;
using System.Collections;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Telralia.Core
{
    public sealed class HttpUtility
    {
        public static HttpValueCollection ParseQueryString(string query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            // Only one leading question mark is removed, and an empty string gives an empty
            // collection.
            if (query.Length > 0 && query[0] == '?')
                query = query.Substring(1);

            return new HttpValueCollection(query, true);
        }
    }

    public sealed class HttpValue
    {
        public HttpValue()
        {
        }

        public HttpValue(string key, string value)
        {
            Key   = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
  

    public class HttpValueCollection : System.Collections.ObjectModel.Collection<HttpValue>
    {
        // Construction

        public HttpValueCollection() { }

        public HttpValueCollection(string query)
            : this(query, true) { }

        public HttpValueCollection(string query, bool urlencoded)
        {
            if (!string.IsNullOrEmpty(query))
                FillFromString(query, urlencoded);
        }

        // Accessors

        public string this[string key]
        {
            // First throws InvalidOperationException when no pair has the key. With duplicates,
            // the getter reads and the setter changes only the first match.
            get { return this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value; }

            set { this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value; }
        }

        public void Add(string key, string value)
        {
            base.Add(new HttpValue(key, value));
        }

        public bool ContainsKey(string key)
        {
            return this.Any(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public string[] GetValues(string key)
        {
            // When the key is absent this returns an empty array, not null, so callers can safely
            // use FirstOrDefault.
            return this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Value).ToArray();
        }

        public void Remove(string key)
        {
            // ToList copies the matches first, because removing from the collection while
            // enumerating it would throw.
            foreach (var val in this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).ToList())
                base.Remove(val);
        }
        


        // Render string

        public override string ToString()
        {
            return this.ToString(true);
        }

        public virtual string ToString(bool urlencoded)
        {
            return this.ToString(urlencoded, null);
        }

        public virtual string ToString(bool urlencoded, IDictionary excludeKeys)
        {
            if (this.Count == 0)
                return string.Empty;

            var sb = new StringBuilder();

            foreach (var pair in this)
            {
                var key = pair.Key;
                var value = pair.Value;

                // Exclusion is checked against the key before it is escaped.
                if (excludeKeys != null && excludeKeys.Contains(key))
                    continue;

                // Escaped as the values are, so parsing reads the key back; a null key stays null.
                if (urlencoded && key != null)
                    key = Uri.EscapeDataString(key);

                if (sb.Length > 0)
                    sb.Append('&');

                // A null key, such as the one parsing adds for a trailing ampersand, writes
                // neither a key nor an equals sign, so parsing a=1& and rendering it gives a=1&
                // again.
                sb.Append(key != null ? (key + "=") : string.Empty);

                // A null or empty value leaves only key= in the output.
                if (value != null && value.Length > 0)
                {
                    if (urlencoded)
                        value = Uri.EscapeDataString(value);

                    sb.Append(value);
                }
            }

            return sb.ToString();
        }

        // Parsing

        private void FillFromString(string query, bool urlencoded)
        {
            int length = (query != null) ? query.Length : 0;
            for (int i = 0; i < length; i++)
            {
                // Each pass reads one segment up to the next ampersand. i ends on that ampersand
                // or at the end of the string, and the loop's i++ then steps past it.
                int startIndex = i;
                int equalsIndex = -1;
                while (i < length)
                {
                    char ch = query[i];
                    if (ch == '=')
                    {
                        // Only the first equals sign splits the pair, so a=b=c gives key a and
                        // value b=c.
                        if (equalsIndex < 0)
                        {
                            equalsIndex = i;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }
                    i++;
                }

                string key = "";
                string value = "";
                if (equalsIndex >= 0)
                {
                    key = query.Substring(startIndex, equalsIndex - startIndex);
                    // For a=1&b, startIndex 0, equalsIndex 1 and i 3 give key a and a value of
                    // length 3-1-1, which is 1.
                    value = query.Substring(equalsIndex + 1, (i - equalsIndex) - 1);
                }
                else
                {
                    // A segment without an equals sign becomes a value with an empty key, and an
                    // empty segment, as in a&&b, adds a pair with an empty key and an empty value.
                    value = query.Substring(startIndex, i - startIndex);
                }

                if (urlencoded)
                    this.Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
                else
                    this.Add(key, value);

                // A final ampersand has no segment after it, so an extra pair with a null key
                // records it.
                if ((i == (length - 1)) && (query[i] == '&'))
                    this.Add(null, string.Empty);
            }
        }

    }
}
