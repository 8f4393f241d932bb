namespace LORRIVEX.Framework.UI.ViewModels.Updater.Interfaces
{
    using System.Threading.Tasks;
    using LORRIVEX.Framework.Updater;

    /// <summary>
    /// Checks for updates.
    /// </summary>
    public interface ICheckForUpdatesViewModel
    {
        /// <summary>
        /// Reads the update manifest.
        /// </summary>
        Task<CheckForUpdatesResult> CheckForUpdatesAsync();
    }

    /// <summary>
    /// The view of a check for updates.
    /// </summary>
    public interface ICheckForUpdatesView
    {
        /// <summary>
        /// Gets the result.
        /// </summary>
        CheckForUpdatesResult Result { get; }
    }
}
