/*
 * Code-behind for the login dialog, bound to an ILoginViewModel passed into the constructor. The
 * window closes in three ways: a successful Login() from the button, a card-reader login event, or
 * a successful temporary-access dialog. The card reader starts on Loaded and is terminated in the
 * Closing handler. Closing also asks the user to confirm cancelling when authentication has not
 * succeeded, then sets DialogResult from the view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    public partial class LoginView
    {
        /// <summary>
        /// Set once closing has been accepted, so a repeated Close does not show the warning again.
        /// </summary>
        private bool _isClosing;

        public LoginView(ILoginViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private ILoginViewModel ViewModel
        {
            get { return DataContext as ILoginViewModel; }
        }

        /// <summary>
        /// Yes lets the window close and No keeps it open; virtual so a subclass can replace the
        /// prompt.
        /// </summary>
        protected virtual MessageBoxResult ShowCancelWarning()
        {
            return MessageBox.Show(LocalizableStrings.authorization_cancellogin,
                LocalizableStrings.authorization_login, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        private void uiLogin_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Login())
                Close();
        }

        private void LoginView_Closing(object sender, CancelEventArgs e)
        {
            if ((ViewModel.CloseWithoutAsk == false) && (_isClosing == false))
            {
                // Only notify the user if the login was not successful
                if (!ViewModel.AuthenticationSuccessful)
                {
                    // Display warning message if unsuccessful
                    if (ShowCancelWarning() == MessageBoxResult.No)
                    {
                        // Keeps the window open, and the return skips terminating the card reader
                        // and setting DialogResult.
                        e.Cancel = true;
                        return;
                    }
                }
                // Avoid multiple asks if closing is accepted
                _isClosing = true;
            }

            if (!e.Cancel)
            {
                ViewModel.TerminateCardReader();
                // ShowDialog therefore returns true only when authentication succeeded.
                DialogResult = ViewModel.AuthenticationSuccessful;
            }
        }

        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.InitializeCardReader();
            ViewModel.LoggedWithCardCompleted += OnLoginWithCardCompleted;
            uiUserName.Focus();
        }

        private void OnLoginWithCardCompleted(object sender, EventArgs e)
        {
            // The card event may be raised off the UI thread, so Close is marshalled through the
            // Dispatcher when CheckAccess fails.
            if (!CheckAccess())
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            else
                Close();
        }

        private void TempoaryAccess(object sender, MouseButtonEventArgs e)
        {
            var lostPasswordView = new LostPasswordView(ViewModel.GetLostPasswordViewModel(ViewModel.UserName))
            {
                Owner = this
            };
            lostPasswordView.ShowDialog();
            if (lostPasswordView.LoginSuccess)
            {
                // Set before Close so Closing skips the cancel warning and DialogResult becomes
                // true.
                ViewModel.AuthenticationSuccessful = true;
                Close();
            }
        }
    }
}
