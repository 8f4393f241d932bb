/*
 * Displays one notification item bound to its view model. Clicking the link calls the view model's
 * OpenLink and shows any exception through MessageHandlerHelper, and the close button closes the
 * view.
 */
using System;
using System.Windows;
using System.Windows.Input;

using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Interfaces;
using LORRIVEX.Framework.UI.WPF.Helpers;

namespace LORRIVEX.Framework.UI.WPF.Views
{
    /// <summary>
    /// Interaction logic for NotificationItemView.xaml
    /// </summary>
    public partial class NotificationItemView
    {
        #region Properties
        private INotificationItemViewModel MyViewModel
        {
            get { return ViewModel as INotificationItemViewModel; }
        }
        #endregion

        #region Constructors and Destructors
        public NotificationItemView(INotificationItemViewModel model)
            : base(model)
        {
            DataContext = ViewModel;
            
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void OpenLink(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MyViewModel.OpenLink();
            }
            catch (Exception ex)
            {
                MessageHandlerHelper.ShowMessage(ex);
            }
        }

        /// <summary>
        /// The parameterless Close() inside resolves to the inherited method, not to this
        /// two-argument handler, so there is no recursion.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
