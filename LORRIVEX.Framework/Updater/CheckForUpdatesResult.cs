namespace LORRIVEX.Framework.Updater
{
    /// <summary>
    /// The result of a check for updates.
    /// </summary>
    public class CheckForUpdatesResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesResult"/> class.
        /// </summary>
        /// <param name="updateAvailable">Whether a newer version is there.</param>
        /// <param name="mandatory">Whether the update must be installed.</param>
        /// <param name="manifest">The manifest's details, if read.</param>
        public CheckForUpdatesResult(bool updateAvailable, bool mandatory, UpdateManifest manifest)
        {
            UpdateAvailable = updateAvailable;
            Mandatory = mandatory;
            Manifest = manifest;
        }

        /// <summary>
        /// Gets a value indicating whether a newer version is there.
        /// </summary>
        public bool UpdateAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the update must be installed.
        /// </summary>
        public bool Mandatory { get; }

        /// <summary>
        /// Gets the manifest's details.
        /// </summary>
        public UpdateManifest Manifest { get; }
    }

    /// <summary>
    /// What an update manifest says.
    /// </summary>
    public class UpdateManifest
    {
        /// <summary>
        /// Gets or sets the newest version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the update is mandatory.
        /// </summary>
        public bool Mandatory { get; set; }

        /// <summary>
        /// Gets or sets where to get the update.
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
