/*
 * Restarts the WPF application when ApplicationHelper raises its restart event, once Initialize
 * has subscribed the handler.
 */
namespace LORRIVEX.Framework.UI.WPF.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;

    /// <summary>
    /// WPFApplicationHelper
    /// </summary>
    public static class WPFApplicationHelper
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            ApplicationHelper.ApplicationRestartEvent += OnApplicationRestartRequested;
        }

        /// <summary>
        /// The method which restarts the application.
        /// </summary>
        private static void OnApplicationRestartRequested()
        {
            // Runs on the UI thread because Shutdown has to be called from the dispatcher's
            // thread; the new process is started before this one shuts down.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }));
        }
    }
}
