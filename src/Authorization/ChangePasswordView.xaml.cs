/*
 * Dialog window for changing a password that closes itself once its ChangePasswordViewModel
 * reports a successful save and shows an error message when the save fails. The view model is
 * reached through DataContext, set either by the constructor that takes it or later by the caller.
 * Each time DataContext changes to such a view model, the window subscribes to its Saved and
 * SaveFailed events.
 */
using System;
using System.Security;
using System.Windows;

using DevExpress.Xpf.Core;

using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using LORRIVEX.Framework.UI.WPF.Helpers;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Interaction logic for ChangePasswordView.xaml.
    /// </summary>
    public partial class ChangePasswordView : DXWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordView"/> class.
        /// </summary>
        public ChangePasswordView()
        {
            InitializeComponent();
            // The handler is attached before the view-model constructor assigns DataContext, so
            // that assignment already wires the Saved and SaveFailed handlers.
            DataContextChanged += ChangePasswordView_DataContextChanged;
        }

        private void ChangePasswordView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ChangePasswordViewModel)
            {
                (DataContext as ChangePasswordViewModel).Saved += this.ChangePasswordView_Saved;
                (DataContext as ChangePasswordViewModel).SaveFailed += this.ChangePasswordView_SaveFailed;
            }
        }

        private void ChangePasswordView_SaveFailed(object sender, EventArgs e)
        {
            MessageHandlerHelper.ShowMessage(
                LocalizableStrings.authorization_erroruserorpasswordinvalid,
                MessageType.Error);
        }

        private void ChangePasswordView_Saved(object sender, EventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true, so the
            // window must have been opened with ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordView"/> class.
        /// </summary>
        /// <param name="viewModel">Change password view model.</param>
        public ChangePasswordView(ChangePasswordViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}
