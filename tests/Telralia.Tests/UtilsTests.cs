/*
 * Covers the general utilities without Android. It tests MvxBundle extensions for navigation modes
 * and typed reads, MvxColor parsing and arithmetic, and stream-to-Base64 conversion. It also tests
 * the view model builder, which resolves constructor services from the MvvmCross container. Only
 * ConstructViewModel replaces the process-wide IoC provider.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.UI;
using Telrotec.Settings.Core;
using Telrotec.Utils;
using Telrotec.Utils.Extensions;
using Telrotec.Utils.ViewModels;
using Xunit;

namespace Telralia.Tests
{
    [Collection("Mvx")]
    public class UtilsTests
    {
        // The navigation modes, and TryGetData false for missing, default or unconvertible.
        [Fact]
        public void BundleHelpers_SetModes_AndTryGetData()
        {
            Assert.Equal("ClearStack", new MvxBundle().SetClearStack().Data["NavigationMode"]);
            Assert.Equal("NoHistory", new MvxBundle().SetNoHistory().Data["NavigationMode"]);

            var bundle = new MvxBundle();
            bundle.Data["five"] = "5";
            bundle.Data["zero"] = "0";
            bundle.Data["text"] = "x";

            Assert.True(bundle.TryGetData("five", out int five));
            Assert.Equal(5, five);
            // A stored "0" converts to the int default, and TryGetData treats a default result as
            // a failure, just like unconvertible text.
            Assert.False(bundle.TryGetData("zero", out int _));
            Assert.False(bundle.TryGetData("text", out int _));
            Assert.False(bundle.TryGetData("missing", out string _));
        }

        // #RGB, #RRGGBB and #AARRGGBB parse; other lengths throw.
        [Fact]
        public void ColorHelpers_ParseAndTransform()
        {
            var color = "#1A2B3C".ToMvxColor();
            Assert.Equal((0x1A, 0x2B, 0x3C, 255), (color.R, color.G, color.B, color.A));
            Assert.Equal("#1A2B3C", color.ToHexString());
            // Each digit of a three-digit form is doubled: A becomes AA, B becomes BB and C
            // becomes CC.
            Assert.Equal("#AABBCC", "#ABC".ToMvxColor().ToHexString());
            Assert.Equal(0x80, "#801A2B3C".ToMvxColor().A);
            Assert.Throws<ArgumentOutOfRangeException>(() => "#12345".ToMvxColor());

            // Each channel becomes 255 minus the original: 0x1A to 0xE5, 0x2B to 0xD4 and 0x3C to
            // 0xC3.
            Assert.Equal("#E5D4C3", color.Invert().ToHexString());
            // Halfway from 0 to 255 is 127.5, which ends up as 127 (0x7F).
            Assert.Equal("#7F7F7F", new MvxColor(0, 0, 0).Blend(new MvxColor(255, 255, 255), 0.5f).ToHexString());
            // A factor of 2 towards black still ends at 0 in each channel, not below it.
            Assert.Equal("#000000", color.Blend(new MvxColor(0, 0, 0), 2f).ToHexString());
            Assert.Equal(100, color.MakeTransparent(100).A);
            // Alpha is capped at 255.
            Assert.Equal(255, color.MakeTransparent(300).A);
        }

        // The stream's bytes from its current position.
        [Fact]
        public async Task ToBase64Async_ReadsFromPosition()
        {
            var stream = new MemoryStream(new byte[] { 1, 2, 3, 4 }) { Position = 2 };
            // Only the two bytes after position 2 are encoded.
            Assert.Equal(Convert.ToBase64String(new byte[] { 3, 4 }), await StreamUtils.ToBase64Async(stream));
        }

        // The locator builds the view model with its services from the container.
        [Fact]
        public void ConstructViewModel_InjectsServices()
        {
            // A fresh container with only the serializer registered, so the view model's single
            // constructor argument must come from it.
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.RegisterType<ISettingsSerializer, SettingsSerializer>();

            var viewModel = ViewModelBuilder.ConstructViewModel<SerializerViewModel>();

            Assert.IsType<SettingsSerializer>(viewModel.Serializer);
        }

        /// <summary>
        /// Public and nested so the builder can construct it; its constructor takes the service to
        /// inject.
        /// </summary>
        public class SerializerViewModel : MvxTelrotecViewModel
        {
            public SerializerViewModel(ISettingsSerializer serializer)
            {
                Serializer = serializer;
            }

            public ISettingsSerializer Serializer { get; }
        }
    }
}
