/*
 * Exercises the app's settings from start to finish. A fresh MvvmCross container is created, the
 * plugin's Load registers ISettings, and one resolved instance then stores, reads, defaults and
 * removes int, double, string, list and DateTime values.
 */
using System;
using System.Collections.Generic;
using Android.StandIn;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Telralia.Droid.Settings;
using Telrotec.Settings.Core;
using Xunit;

namespace Telralia.Tests
{
    [Collection(AndroidHost.Name)]
    public class SettingsAppTests : AndroidHostTest
    {
        // The app's ISettings (002's plugin: shared preferences and 007's serializer) stores
        // values, reads them back or the default, and removes them.
        [Fact]
        public void AppSettings_StoreReadWithDefaultsAndRemove()
        {
            Device.PackageName = "com.example.settings";
            // The test uses a fresh container, so the ISettings resolved below comes from this
            // Load and not from registrations left by another test.
            Mvx.IoCProvider = new MvxIoCProvider();
            new SettingsPlugin().Load();
            var settings = Mvx.Resolve<ISettings>();
            var when = new DateTime(2024, 3, 1, 10, 0, 0);

            settings.Set("count", 3);
            settings.Set("price", 1.5);
            settings.Set("name", "Ann");
            settings.Set("tags", new List<string> { "a", "b" });
            settings.Set("when", when);

            Assert.Equal((3, 1.5, "Ann", when), (settings.Get<int>("count"), settings.Get<double>("price"), settings.Get<string>("name"), settings.Get<DateTime>("when")));
            Assert.Equal(new[] { "a", "b" }, settings.Get<List<string>>("tags"));
            Assert.Equal(7, settings.Get("missing", 7));

            // Remove reports whether the key was there: true the first time, false once it is
            // gone.
            Assert.True(settings.Remove("count"));
            Assert.False(settings.Remove("count"));
            // Storing null makes the key read as missing, so Get falls back to the default it is
            // given.
            settings.Set("name", null);
            Assert.Equal((false, -1, "none"), (settings.Contains("count"), settings.Get("count", -1), settings.Get("name", "none")));
        }
    }
}
