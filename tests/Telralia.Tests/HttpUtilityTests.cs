/*
 * Tests the query-string helpers: parsing, formatting and removal in HttpValueCollection.
 */
using System;
using System.Collections;
using Telralia.Core;
using Xunit;

namespace Telralia.Tests
{
    public class HttpUtilityTests
    {
        // '?' stripped, %xx decoded, keys case-insensitive and repeatable, trailing '&' entry.
        [Fact]
        public void ParseQueryString_DecodesAndKeepsRepeatedKeys()
        {
            // Tracing the input: the '?' is dropped, giving a=1, b="x y", A=2, a bare "plain" read
            // back under the empty key, and a null-key entry from the trailing '&', five in all.
            var values = HttpUtility.ParseQueryString("?a=1&b=x%20y&A=2&plain&");

            Assert.Equal(new[] { "1", "2" }, values.GetValues("a"));
            Assert.Equal("x y", values["B"]);
            Assert.True(values.ContainsKey("b"));
            Assert.Equal("plain", values[""]);
            Assert.Equal(5, values.Count);
            Assert.Null(values[4].Key);
            Assert.Throws<ArgumentNullException>(() => HttpUtility.ParseQueryString(null));
        }

        [Fact]
        public void ToString_EscapesValues_AndSkipsExcludedKeys()
        {
            var values = new HttpValueCollection();
            values.Add("a", "x y");
            values.Add("b", "");
            values.Add("c", "1");

            // Values are escaped by default (a space becomes %20), false leaves them as they are,
            // keys in the Hashtable are skipped, and an empty collection gives an empty string.
            Assert.Equal("a=x%20y&b=&c=1", values.ToString());
            Assert.Equal("a=x y&b=&c=1", values.ToString(false));
            Assert.Equal("b=", values.ToString(true, new Hashtable { { "a", null }, { "c", null } }));
            Assert.Equal(string.Empty, new HttpValueCollection().ToString());
        }

        [Fact]
        public void Remove_RemovesAllMatches_AndIndexerThrowsOnMissingKey()
        {
            // Remove is case-insensitive, so it drops both "k" and "K"; after that the indexer
            // throws for the missing key.
            var values = new HttpValueCollection("k=1&K=2&o=3");
            values.Remove("k");

            Assert.Single(values);
            values["o"] = "4";
            Assert.Equal("4", values["O"]);
            Assert.Throws<InvalidOperationException>(() => values["k"]);
        }
    }
}
