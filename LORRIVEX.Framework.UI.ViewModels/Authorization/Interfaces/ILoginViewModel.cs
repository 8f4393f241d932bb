namespace LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Logs a user in by name and password or by card.
    /// </summary>
    public interface ILoginViewModel
    {
        /// <summary>
        /// Raised when a card logged a user in.
        /// </summary>
        event EventHandler LoggedWithCardCompleted;

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets the names of the known users.
        /// </summary>
        IList<string> UserNames { get; }

        /// <summary>
        /// Gets or sets a value indicating whether a user is logged in.
        /// </summary>
        bool AuthenticationSuccessful { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the view closes without the cancel warning.
        /// </summary>
        bool CloseWithoutAsk { get; set; }

        /// <summary>
        /// Logs in with the user name and password.
        /// </summary>
        /// <returns>True when the user is logged in.</returns>
        bool Login();

        /// <summary>
        /// Starts the card reader.
        /// </summary>
        void InitializeCardReader();

        /// <summary>
        /// Stops the card reader.
        /// </summary>
        void TerminateCardReader();

        /// <summary>
        /// Gets the view model for temporary access of a user who lost the password.
        /// </summary>
        /// <param name="userName">The user's name.</param>
        /// <returns>The view model.</returns>
        ILostPasswordViewModel GetLostPasswordViewModel(string userName);
    }

    /// <summary>
    /// Temporary access for a user who lost the password, confirmed by someone who may edit that
    /// user.
    /// </summary>
    public interface ILostPasswordViewModel
    {
        /// <summary>
        /// Gets the name of the user who asks for access.
        /// </summary>
        string RequestingUserName { get; }

        /// <summary>
        /// Gets or sets the confirming user's name.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the confirming user's password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Logs the requesting user in when the confirmation holds.
        /// </summary>
        /// <returns>True when the requesting user is logged in.</returns>
        bool Login();
    }
}
