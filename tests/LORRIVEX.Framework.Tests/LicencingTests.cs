/*
 * Tests drive the licencing view model against a licence server stub that refuses every request,
 * recording each message and each page change the model raises so the assertions can compare whole
 * sequences. Each test gets its own TestSupport folder, which is disposed afterwards. Each test
 * also gets a model pointing at the product description deployed beside the test binaries. The
 * tests check that keys and activation codes are reported as refused and that the model ends on
 * the overview page. They also check that descriptions, the hardware id and the overview text
 * follow the UI language and the unlicensed state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.Interfaces;
using LORRIVEX.Framework.UI.ViewModels.Licencing;
using LORRIVEX.Stubs.Hosts;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// LicenceView and its pages through the licencing view model, behind the licence server that
    /// refuses everything.
    /// </summary>
    public class LicencingTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();
        /// <summary>
        /// The product description path is relative to AppContext.BaseDirectory, so the JSON has to
        /// be copied to the test output; the third test expects it to exist.
        /// </summary>
        private readonly LicencingViewModel _model = new LicencingViewModel(new RefusingLicenceServer(), Path.Combine(AppContext.BaseDirectory, "Licencing", "ProductDescription.json"));
        private readonly List<MessageHandlingEventArgs> _messages = new List<MessageHandlingEventArgs>();
        /// <summary>
        /// Setting CurrentViewContext from the test is recorded here too, which is why each
        /// expected page list starts with the page the test itself selected.
        /// </summary>
        private readonly List<ViewContext> _pages = new List<ViewContext>();

        public LicencingTests()
        {
            // Subscribing in the constructor captures every message from the first call on, so the
            // assertions can demand exact order and count.
            _model.MessageHandling += (s, e) => _messages.Add(e);
            _model.ViewContextChanged += (s, e) => _pages.Add(e);
        }

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public void EveryKeyAddedIsSentAndItsRefusalReported()
        {
            _model.CurrentViewContext = ViewContext.AddLicence;
            // Blank lines and both CRLF and LF endings are expected to be skipped, leaving exactly
            // KEY-1 and KEY-2, each refused in turn.
            _model.AddLicenceKeysFromString("KEY-1\r\n\nKEY-2\n");
            // The second key is padded with spaces, but the expected refusal names KEY-4 without
            // them, so values read from the XML are expected to be trimmed.
            File.WriteAllText(_support.PathOf("licence.xml"), "<Licence><Keys><Key>KEY-3</Key><Key> KEY-4 </Key></Keys></Licence>");
            _model.AddLicenceKeysFromFile(_support.PathOf("licence.xml"));
            // A file that doesn't exist yields the file-not-read message, with the full path,
            // after the four refusals and without throwing.
            _model.AddLicenceKeysFromFile(_support.PathOf("missing.xml"));
            _model.ReloadLicence();

            Assert.Equal(
                new[] { "KEY-1", "KEY-2", "KEY-3", "KEY-4" }.Select(x => string.Format(LocalizableStrings.licencing_keyrefused, x))
                    .Append(string.Format(LocalizableStrings.licencing_filenotread, _support.PathOf("missing.xml"))),
                _messages.Select(x => x.Message));
            // Every message, refusal or unreadable file, is reported as an error, and afterwards
            // the model holds no entries, activations or base key.
            Assert.All(_messages, x => Assert.Equal(MessageHandlingType.Error, x.MessageType));
            Assert.Empty(_model.GetLicenceEntries());
            Assert.Empty(_model.GetActivations());
            Assert.Null(_model.BaseLicenceKey);
            Assert.Equal(new[] { ViewContext.AddLicence, ViewContext.Overview }, _pages);
        }

        [Fact]
        public void ActivationIsRefusedAndReturnsToTheOverview()
        {
            _model.CurrentViewContext = ViewContext.Activate;
            _model.ActivateLicence("ACTIVATION-CODE");

            Assert.Equal(LocalizableStrings.licencing_activationrefused, Assert.Single(_messages).Message);
            Assert.Equal(new[] { ViewContext.Activate, ViewContext.Overview }, _pages);
            // A refused activation leaves the status at zero of zero with the not-licensed text.
            Assert.Equal((0, 0, LocalizableStrings.licencing_notlicensed), (_model.StatusValue, _model.StatusMaxValue, _model.StatusMessage));
        }

        [Fact]
        public void DescriptionsFollowTheUiLanguageAndTheOverviewTellsTheState()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // CurrentUICulture belongs to the current thread, so it is restored in finally to
                // keep a failed assert from leaving later tests on this thread in German.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Unbegrenzt", _model.GetLocalizedLicenceDescription("Unlimited"));
                CultureInfo.CurrentUICulture = new CultureInfo("en-GB");
                Assert.Equal("Unlimited", _model.GetLocalizedLicenceDescription("Unlimited"));
                // An unknown key comes back unchanged rather than empty or as an exception.
                Assert.Equal("NoSuchKey", _model.GetLocalizedLicenceDescription("NoSuchKey"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }

            Assert.True(_model.ProductDescriptionFileAvailable);
            // A model pointing at a file that was never written reports the description as
            // unavailable.
            Assert.False(new LicencingViewModel(new RefusingLicenceServer(), _support.PathOf("none.json")).ProductDescriptionFileAvailable);
            // Four groups of four uppercase hex digits joined by hyphens; the second read must
            // return the same value, so the id is stable for the model.
            Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){3}$", _model.HardwareId);
            Assert.Equal(_model.HardwareId, _model.HardwareId);
            var overview = _model.GetLicenceOverviewText();
            // The overview text holds "label: value" lines for product, state and hardware id,
            // each label from the localized resources.
            Assert.Contains(LocalizableStrings.licencing_product + ": LORRIVEX.Framework", overview);
            Assert.Contains(LocalizableStrings.licencing_state + ": " + LocalizableStrings.licencing_notlicensed, overview);
            Assert.Contains(LocalizableStrings.licencing_hardwareid + ": " + _model.HardwareId, overview);
        }
    }
}
