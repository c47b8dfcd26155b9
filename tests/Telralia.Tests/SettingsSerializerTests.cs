/*
 * Checks the settings serializer directly, without the app or a container. One shared instance
 * turns values of a given type into strings and back, and reads dates written in more than one
 * form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Telrotec.Settings.Core;
using Xunit;

namespace Telralia.Tests
{
    public class SettingsSerializerTests
    {
        private readonly SettingsSerializer _serializer = new SettingsSerializer();

        // Strings as is, numbers invariant under any culture, other types as JSON.
        [Fact]
        public void Values_RoundTrip_UnderAnotherCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so the expected "1.5" shows that numbers are formatted
            // without the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.5", _serializer.Serialize(typeof(double), 1.5));
                Assert.Equal(1.5, _serializer.Deserialize(typeof(double), "1.5"));
                Assert.Equal(true, _serializer.Deserialize(typeof(bool), _serializer.Serialize(typeof(bool), true)));
                // Quotes inside the string survive the round trip unchanged.
                Assert.Equal("a \"b\"", _serializer.Deserialize(typeof(string), _serializer.Serialize(typeof(string), "a \"b\"")));

                var list = new List<int> { 1, 2 };
                var json = _serializer.Serialize(typeof(List<int>), list);
                Assert.Equal("[1,2]", json);
                Assert.Equal(list, _serializer.Deserialize(typeof(List<int>), json));
            }
            finally
            {
                // The culture is restored in finally, so the change does not leak into later tests
                // in the same process.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Dates_AreReadTolerantly()
        {
            var date = new DateTime(2024, 3, 1, 10, 0, 0);
            Assert.Equal(date, _serializer.Deserialize(typeof(DateTime), date.ToString(CultureInfo.CurrentCulture)));
            // A quoted ISO string, as JSON writes a DateTime, reads back as well as the culture's
            // own format does.
            Assert.Equal(date, _serializer.Deserialize(typeof(DateTime), "\"2024-03-01T10:00:00\""));
            // An unreadable date gives null rather than an exception.
            Assert.Null(_serializer.Deserialize(typeof(DateTime), "not a date"));
        }
    }
}
