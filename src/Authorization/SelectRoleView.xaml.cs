/*
 * Dialog window in which the user picks a role, with the ISelectRoleViewModel as its binding
 * source. The OK handler closes the window with a true result only once the view model has a
 * selected role; otherwise it shows an information message and the dialog stays open.
 */
using System;
using System.Windows;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using System.ComponentModel;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using LORRIVEX.Framework.UI.WPF.Helpers;
using LORRIVEX.Framework.Resources;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    public partial class SelectRoleView : ViewBase
    {
        private ISelectRoleViewModel MyViewModel
        {
            get { return ViewModel as ISelectRoleViewModel; }
        }

        public SelectRoleView(ISelectRoleViewModel viewModel)
            : base()
        {
            // The check comes before InitializeComponent, so a null view model never yields a
            // partly built window.
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            InitializeComponent();

            ViewModel = viewModel;
            // XAML bindings resolve against the view model through this DataContext.
            DataContext = ViewModel;
        }

        private void SelectedRoleView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the designer check is done here; at run time the handler has no effect.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        private void uiOk_Click(object sender, RoutedEventArgs e)
        {
            if (MyViewModel.SelectedRole == null)
            {
                MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_selectroleinfo, MessageType.Information, null);
                return;
            }

            // When the window was opened with ShowDialog, setting DialogResult already closes it
            // and hands true back to the caller.
            DialogResult = true;

            Close();
        }
    }
}
