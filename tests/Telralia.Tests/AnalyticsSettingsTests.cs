/*
 * MemorySettings is an in-memory AnalyticsAbstractSettings whose Native hooks read and write one
 * dictionary. Values whose type code is Object pass through the base class's Serialize and
 * Deserialize as text; any other value is stored as it is. The two tests drive the base class
 * through it: one covers defaults, events, removal and Clear, and the other covers Bind and
 * UnBind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Telrotec.MvvmCross.Plugins.Analytics;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using Xunit;

namespace Telralia.Tests
{
    /// <summary>In-memory store: primitives kept as they are, other types as their serialized text.</summary>
    public class MemorySettings : AnalyticsAbstractSettings
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public override bool Contains(string key) => _values.ContainsKey(key);

        /// <summary>
        /// Type.GetTypeCode gives Object for types such as TelrotecExceptionObject or int?, so
        /// these are deserialized from the stored string, while an int stays a boxed int; a missing
        /// key throws KeyNotFoundException from the indexer.
        /// </summary>
        protected override object NativeGet(Type type, string key)
            => Type.GetTypeCode(type) == TypeCode.Object ? Deserialize(type, (string)_values[key]) : _values[key];

        protected override void NativeSet(Type type, string key, object value)
            => _values[key] = Type.GetTypeCode(type) == TypeCode.Object ? Serialize(type, value) : value;

        protected override void NativeRemove(string[] keys)
        {
            foreach (var key in keys)
                _values.Remove(key);
        }

        /// <summary>
        /// Each value is turned into text with ToString, for example 2 becomes "2", and a null
        /// value becomes null.
        /// </summary>
        protected override IDictionary<string, string> NativeValues() => _values.ToDictionary(x => x.Key, x => x.Value?.ToString());
    }

    public class AnalyticsSettingsTests
    {
        public class Prefs : MvxNotifyPropertyChanged
        {
            public string Name { get; set; }
            public int Count { get; set; }
            [Ignore] public string Skipped { get; set; }
        }

        // Missing keys give the default, objects round-trip serialized, every change is announced.
        [Fact]
        public void Settings_GetSetRemoveClear_FollowTheContract()
        {
            var settings = new MemorySettings();
            var changes = new List<string>();
            // Each event is recorded as "Action:Key", so Clear, which has no key, shows as
            // "Clear:".
            settings.Changed += (s, e) => changes.Add(e.Action + ":" + e.Key);

            Assert.Equal(5, settings.Get("n", 5));
            Assert.Throws<KeyNotFoundException>(() => settings.GetRequired<int>("n"));
            settings.Set("n", 1);
            settings.Set("n", 2);
            Assert.Equal(2, settings.GetRequired<int>("n"));
            // The key already holds 2, so SetDefault stores nothing and returns false.
            Assert.False(settings.SetDefault("n", 3));
            Assert.True(settings.SetDefault("crash", new TelrotecExceptionObject { GUID = "g" }));
            Assert.Equal("g", settings.Get<TelrotecExceptionObject>("crash").GUID);
            Assert.True(settings.Remove("crash"));
            Assert.False(settings.Remove("crash"));

            settings.SetValue("keep", "k");
            settings.KeysNotToClear.Add("keep");
            // After Clear, copy still has both keys, so List gives a separate snapshot.
            var copy = settings.List;
            settings.Clear();
            Assert.Equal(new[] { "keep", "n" }, copy.Keys.OrderBy(x => x));
            Assert.Equal(new[] { "keep" }, settings.List.Keys);
            // SetDefault on an existing key, the failed Remove and KeysNotToClear.Add raise no
            // event.
            Assert.Equal(new[] { "Add:n", "Update:n", "Add:crash", "Remove:crash", "Add:keep", "Clear:" }, changes);
        }

        // Bind loads the stored properties (not [Ignore]) and writes changes back until UnBind.
        [Fact]
        public void Settings_Bind_LoadsAndWritesBackUntilUnBind()
        {
            var settings = new MemorySettings();
            settings.Set("Prefs.Name", "stored");
            // Skipped is marked [Ignore], so Bind leaves it null even though a stored value
            // exists.
            settings.Set("Prefs.Skipped", "stored");

            var prefs = settings.Bind<Prefs>();
            Assert.Equal("stored", prefs.Name);
            Assert.Null(prefs.Skipped);

            prefs.Count = 4;
            // The auto-properties raise nothing on their own, so the write-back only happens on
            // this explicit RaisePropertyChanged.
            prefs.RaisePropertyChanged(nameof(Prefs.Count));
            Assert.Equal(4, settings.Get<int>("Prefs.Count"));

            settings.UnBind(prefs);
            prefs.Count = 9;
            prefs.RaisePropertyChanged(nameof(Prefs.Count));
            Assert.Equal(4, settings.Get<int>("Prefs.Count"));
        }
    }
}
