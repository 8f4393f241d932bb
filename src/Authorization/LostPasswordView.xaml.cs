namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.WPF.Helpers;
    using System.Windows;

    /// <summary>
    /// Dialog to log in after a lost password.
    /// </summary>
    public partial class LostPasswordView : ViewBase
    {
        /// <summary>
        /// Gets a value indicating whether the login was a success or was canceled.
        /// </summary>
        public bool LoginSuccess
        {
            // This stays false when the dialog is closed without a successful login.
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LostPasswordView"/> class.
        /// </summary>
        /// <param name="model">View Model</param>
        public LostPasswordView(ILostPasswordViewModel model)
            : base(model) 
        {
            this.InitializeComponent();

            // Bindings in the XAML resolve against the model.
            this.DataContext = model;
        }

        #region Events
        private void uiLogin_Click(object sender, RoutedEventArgs e)
        {
            // A failed login keeps the dialog open for another attempt.
            if ((ViewModel as ILostPasswordViewModel).Login())
            {
                this.LoginSuccess = true;
                this.Close();
            }
        }

        #endregion
    }
}
