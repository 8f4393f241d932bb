namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System;
    using System.Windows.Input;
    using LORRIVEX.Framework.Authorization;

    /// <summary>
    /// Changes the logged-in user's password.
    /// </summary>
    public class ChangePasswordViewModel
    {
        private readonly AuthorizationService _service;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        public ChangePasswordViewModel(AuthorizationService service)
        {
            _service = service;
            SaveCommand = new SaveCommandImpl(this);
        }

        /// <summary>
        /// Raised when the password was saved.
        /// </summary>
        public event EventHandler Saved;

        /// <summary>
        /// Raised when the password could not be saved.
        /// </summary>
        public event EventHandler SaveFailed;

        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        public string NewPassword { get; set; }

        /// <summary>
        /// Gets or sets the new password repeated.
        /// </summary>
        public string NewPasswordRepeated { get; set; }

        /// <summary>
        /// Gets the command that saves the new password.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Saves the new password when the old one is right and the two new ones are equal and not
        /// empty.
        /// </summary>
        public void Save()
        {
            var user = _service.CurrentUser;
            if (user != null && _service.VerifyPassword(user, OldPassword) && !string.IsNullOrEmpty(NewPassword) && NewPassword == NewPasswordRepeated)
            {
                _service.SetPassword(user, NewPassword);
                _service.SaveUser(user);
                Saved?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                SaveFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        private class SaveCommandImpl : ICommand
        {
            private readonly ChangePasswordViewModel _model;

            public SaveCommandImpl(ChangePasswordViewModel model)
            {
                _model = model;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _model.Save();
            }
        }
    }
}
