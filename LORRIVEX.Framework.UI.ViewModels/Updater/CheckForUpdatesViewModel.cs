namespace LORRIVEX.Framework.UI.ViewModels.Updater
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using LORRIVEX.Framework.Updater;
    using LORRIVEX.Framework.UI.ViewModels.Updater.Interfaces;

    /// <summary>
    /// Checks an update manifest (XML: Version, Mandatory, DownloadUrl) against the running
    /// version.
    /// </summary>
    public class CheckForUpdatesViewModel : ICheckForUpdatesViewModel
    {
        private readonly Uri _manifestUri;
        private readonly Version _runningVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesViewModel"/> class.
        /// </summary>
        /// <param name="manifestUri">Where the manifest is (http, https or file).</param>
        /// <param name="runningVersion">The running version.</param>
        public CheckForUpdatesViewModel(Uri manifestUri, Version runningVersion)
        {
            _manifestUri = manifestUri;
            _runningVersion = runningVersion;
        }

        /// <inheritdoc />
        public async Task<CheckForUpdatesResult> CheckForUpdatesAsync()
        {
            string text;
            if (_manifestUri.IsFile)
            {
                text = await Task.Run(() => File.ReadAllText(_manifestUri.LocalPath)).ConfigureAwait(false);
            }
            else
            {
                using (var client = new HttpClient())
                {
                    text = await client.GetStringAsync(_manifestUri).ConfigureAwait(false);
                }
            }

            var root = XDocument.Parse(text).Root;
            var manifest = new UpdateManifest
            {
                Version = (string)root.Element("Version"),
                Mandatory = (bool?)root.Element("Mandatory") ?? false,
                DownloadUrl = (string)root.Element("DownloadUrl"),
            };
            var available = Version.Parse(manifest.Version) > _runningVersion;
            return new CheckForUpdatesResult(available, available && manifest.Mandatory, manifest);
        }
    }
}
