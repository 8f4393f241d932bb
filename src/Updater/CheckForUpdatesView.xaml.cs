/*
 * Runs an update check as soon as the window loads, stores the view model's result and then closes
 * itself. Setting Result is what closes the window, so the result is always assigned before the
 * view disappears. The constructor writes the backing field directly and never closes the window.
 * The Loaded handler awaits the check, and any exception is logged and replaced by a negative
 * result, so the window closes on both success and failure.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using DevExpress.Xpf.Editors;

using LORRIVEX.Framework.Updater;
using LORRIVEX.Framework.UI.ViewModels.Updater.Interfaces;
using LORRIVEX.Logging;

namespace LORRIVEX.Framework.UI.WPF.Updater
{
    /// <summary>
    /// Interaction logic for CheckForUpdatesView.xaml
    /// </summary>
    public partial class CheckForUpdatesView : ViewBase, LORRIVEX.Framework.UI.ViewModels.Updater.Interfaces.ICheckForUpdatesView
    {
        #region Properties
        private ICheckForUpdatesViewModel MyViewModel
        {
            get { return ViewModel as ICheckForUpdatesViewModel; }
        }

        public CheckForUpdatesResult Result
        {
            get
            {
                return _result;
            }
            private set
            {
                // Assigning Result closes the window as a side effect, so it must only be set once
                // the check has finished.
                _result = value; TerminateAndClose();
            }
        }

        private CheckForUpdatesResult _result;
        #endregion

        #region Constructors and Destructors
        public CheckForUpdatesView(ICheckForUpdatesViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            InitializeComponent();

            uiProgressMarquee.StyleSettings = new ProgressBarMarqueeStyleSettings();

            ViewModel = viewModel;
            // Gives callers a negative result to read if the window is closed before the check
            // completes; the setter is bypassed here so the window does not close during
            // construction.
            _result = new CheckForUpdatesResult(false, false, null);
        }
        #endregion

        #region Methods
        private void TerminateAndClose()
        {
            // If this runs off the UI thread, it re-runs itself synchronously through the
            // dispatcher and returns, so Close runs once and on the right thread.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(
                    new Action(
                        () =>
                            {
                                TerminateAndClose();
                            }));
                return;
            }

            Close();
        }
        #endregion

        #region Control Events
        private async Task CheckForUpdatesAsync()
        {
            try
            {
                Result = await MyViewModel.CheckForUpdatesAsync();
            }
            catch (Exception exception)
            {
                // Falling back to the default result also closes the window through the setter, so
                // an error never leaves the dialog open.
                Result = new CheckForUpdatesResult(false, false, null);

                ApplicationLogger.LogError("", exception);
            }
        }

        /// <summary>
        /// The handler is async void because it is an event handler; CheckForUpdatesAsync catches
        /// its own exceptions, so none escape here.
        /// </summary>
        private async void CheckForUpdatesView_Loaded(object sender, RoutedEventArgs e)
        {
            await CheckForUpdatesAsync();
        }
        #endregion
    }
}
