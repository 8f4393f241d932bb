/*
 * Wraps a licence server and keeps a snapshot of its state, which only the constructor and
 * ReloadLicence replace. The status texts and day counts are all worked out from that snapshot's
 * ValidFrom and ValidUntil. Keys and activation codes are passed to the server, and each refusal
 * is reported as an Error through MessageHandling. A JSON product description file supplies the
 * product name and the descriptions per language. Adding keys leaves the snapshot as it is until
 * ReloadLicence runs.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Licencing
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.Json;
    using System.Xml.Linq;
    using LORRIVEX.Framework.Licencing;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
    using LORRIVEX.Logging;

    /// <summary>
    /// The licence: what the licence server accepted, adding keys, activating, and the product
    /// description in the UI language.
    /// </summary>
    public class LicencingViewModel : ILicencingViewModel
    {
        private readonly ILicenceServer _server;
        private readonly string _productDescriptionPath;
        private readonly ProductDescription _productDescription;
        /// <summary>
        /// The server state that every status property and overview reads.
        /// </summary>
        private LicenceState _state;
        private ViewContext _currentViewContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicencingViewModel"/> class.
        /// </summary>
        /// <param name="server">The licence server.</param>
        /// <param name="productDescriptionPath">The path of the product description file.</param>
        public LicencingViewModel(ILicenceServer server, string productDescriptionPath)
        {
            _server = server;
            _productDescriptionPath = productDescriptionPath;
            // ProductDescriptionFileAvailable reads _productDescriptionPath, so the path must be
            // assigned first. Without the file, ProductName is null and Descriptions is empty.
            _productDescription = ProductDescriptionFileAvailable
                ? JsonSerializer.Deserialize<ProductDescription>(File.ReadAllText(productDescriptionPath))
                : new ProductDescription();
            _state = server.GetState();
        }

        /// <inheritdoc />
        public event EventHandler<MessageHandlingEventArgs> MessageHandling;

        /// <inheritdoc />
        public event EventHandler<ViewContext> ViewContextChanged;

        /// <inheritdoc />
        public string BaseLicenceKey => _state.BaseLicenceKey;

        /// <inheritdoc />
        public string HardwareId
        {
            get
            {
                // Interfaces without a physical address give an empty string and are dropped. The
                // sort keeps the ID the same whatever order the interfaces are listed in.
                var addresses = NetworkInterface.GetAllNetworkInterfaces().Select(x => x.GetPhysicalAddress().ToString()).Where(x => x.Length > 0).OrderBy(x => x);
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + string.Join("|", addresses)));
                    // Uses the first 8 hash bytes as four pairs. BitConverter gives something like
                    // "A1-B2", and removing the dash makes "A1B2", so the result looks like
                    // A1B2-C3D4-E5F6-0789. It is computed again on every read.
                    return string.Join("-", Enumerable.Range(0, 4).Select(i => BitConverter.ToString(hash, i * 2, 2).Replace("-", string.Empty)));
                }
            }
        }

        /// <inheritdoc />
        public bool ProductDescriptionFileAvailable => File.Exists(_productDescriptionPath);

        /// <inheritdoc />
        public string StatusMessage => _state.ValidUntil.HasValue
            ? string.Format(CultureInfo.CurrentCulture, LocalizableStrings.licencing_daysleft, StatusValue)
            : LocalizableStrings.licencing_notlicensed;

        /// <inheritdoc />
        public string StatusMaxValueLabel => _state.ValidUntil.HasValue
            ? string.Format(CultureInfo.CurrentCulture, LocalizableStrings.licencing_validuntil, _state.ValidUntil.Value)
            : LocalizableStrings.licencing_notlicensed;

        /// <inheritdoc />
        public int StatusMaxValue => _state.ValidFrom.HasValue && _state.ValidUntil.HasValue ? (int)(_state.ValidUntil.Value - _state.ValidFrom.Value).TotalDays : 0;

        /// <inheritdoc />
        public int StatusValue => _state.ValidUntil.HasValue ? Math.Max(0, (int)(_state.ValidUntil.Value - DateTime.Today).TotalDays) : 0;

        /// <inheritdoc />
        public ViewContext CurrentViewContext
        {
            get
            {
                return _currentViewContext;
            }

            set
            {
                _currentViewContext = value;
                // Raised on every set, even when the page is unchanged.
                ViewContextChanged?.Invoke(this, value);
            }
        }

        /// <inheritdoc />
        public void ActivateLicence(string activationCode)
        {
            // BaseLicenceKey is passed as it is, which means null when there is no licence.
            if (!_server.Activate(BaseLicenceKey, HardwareId, activationCode))
            {
                ShowError(LocalizableStrings.licencing_activationrefused);
            }

            // Runs after a refusal too, so the view always goes back to the overview with fresh
            // state.
            ReloadLicence();
        }

        /// <inheritdoc />
        public void AddLicenceKeysFromString(string keys)
        {
            // Trim removes the '\r' of Windows line ends: "A\r\nB" gives "A" and "B". Blank lines
            // become empty strings that AddKeys skips, and null text adds nothing.
            AddKeys((keys ?? string.Empty).Split('\n').Select(x => x.Trim()));
        }

        /// <inheritdoc />
        public void AddLicenceKeysFromFile(string path)
        {
            List<string> keys;
            try
            {
                // Takes Key elements at any depth, without a namespace.
                keys = XDocument.Load(path).Descendants("Key").Select(x => x.Value.Trim()).ToList();
            }
            catch (Exception exception)
            {
                // Any failure to load or parse the file is logged and shown, and no key is sent.
                ApplicationLogger.LogError(string.Empty, exception);
                ShowError(string.Format(CultureInfo.CurrentCulture, LocalizableStrings.licencing_filenotread, path));
                return;
            }

            AddKeys(keys);
        }

        /// <inheritdoc />
        public void ReloadLicence()
        {
            _state = _server.GetState();
            // Going through the property raises ViewContextChanged.
            CurrentViewContext = ViewContext.Overview;
        }

        /// <inheritdoc />
        public List<LicenceEntry> GetLicenceEntries()
        {
            // Only DetailDescription and ValidUntil are carried into the copies.
            return _state.Entries.Select(x => new LicenceEntry { DetailDescription = x.DetailDescription, ValidUntil = x.ValidUntil }).ToList();
        }

        /// <inheritdoc />
        public string GetLocalizedLicenceDescription(string key)
        {
            // Any UI language other than German uses the English texts.
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";
            // A null key gives null. A key that is not described, or has no text in the language,
            // is returned unchanged.
            return key != null && _productDescription.Descriptions.TryGetValue(key, out var texts) && texts.TryGetValue(language, out var text) ? text : key;
        }

        /// <inheritdoc />
        public string GetLicenceOverviewText()
        {
            var text = new StringBuilder();
            text.AppendLine(LocalizableStrings.licencing_product + ": " + _productDescription.ProductName);
            text.AppendLine(LocalizableStrings.licencing_state + ": " + (BaseLicenceKey == null ? LocalizableStrings.licencing_notlicensed : BaseLicenceKey + ", " + StatusMaxValueLabel));
            text.AppendLine(LocalizableStrings.licencing_hardwareid + ": " + HardwareId);
            foreach (var entry in _state.Entries)
            {
                // ValidUntil goes through the same lookup, so it is translated when it matches a
                // description key and printed as it is otherwise.
                text.AppendLine(GetLocalizedLicenceDescription(entry.DetailDescription) + ": " + GetLocalizedLicenceDescription(entry.ValidUntil));
            }

            return text.ToString();
        }

        /// <inheritdoc />
        public string[] GetActivations()
        {
            return _state.Activations;
        }

        private void AddKeys(IEnumerable<string> keys)
        {
            // Empty keys are skipped. Each refused key raises its own error, and the remaining
            // keys are still sent.
            foreach (var key in keys.Where(x => x.Length > 0))
            {
                if (!_server.AddKey(key))
                {
                    ShowError(string.Format(CultureInfo.CurrentCulture, LocalizableStrings.licencing_keyrefused, key));
                }
            }
        }

        private void ShowError(string message)
        {
            // Response is not read afterwards, so handlers only inform the user.
            MessageHandling?.Invoke(this, new MessageHandlingEventArgs { MessageType = MessageHandlingType.Error, Title = LocalizableStrings.global_error, Message = message });
        }

        private class ProductDescription
        {
            public string ProductName { get; set; }

            /// <summary>
            /// Maps a key to language codes to text, for example {"pro": {"de": "...", "en":
            /// "..."}}. The default stays when the JSON has no Descriptions.
            /// </summary>
            public Dictionary<string, Dictionary<string, string>> Descriptions { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        }
    }
}
