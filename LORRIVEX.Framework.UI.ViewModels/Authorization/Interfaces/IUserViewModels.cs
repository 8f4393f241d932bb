namespace LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;

    /// <summary>
    /// The users and what the logged-in user may do with them.
    /// </summary>
    public interface IUserOverviewViewModel
    {
        /// <summary>
        /// Raised when another user logs in.
        /// </summary>
        event EventHandler LoggedInUserChanged;

        /// <summary>
        /// Raised when the logged-in user's details change.
        /// </summary>
        event EventHandler LoggedInUserDetailsChanged;

        /// <summary>
        /// Raised when the users were read again.
        /// </summary>
        event EventHandler UsersListChanged;

        /// <summary>
        /// Gets the users.
        /// </summary>
        IList<User> Users { get; }

        /// <summary>
        /// Gets the logged-in user.
        /// </summary>
        User CurrentUser { get; }

        /// <summary>
        /// Gets the system user's id.
        /// </summary>
        int SystemUserId { get; }

        /// <summary>
        /// Tells whether the logged-in user may handle the user.
        /// </summary>
        bool CanBeHandledByCurrentUser(User user);

        /// <summary>
        /// Tells whether the logged-in user may edit the user.
        /// </summary>
        bool CanBeEditedByCurrentUser(User user);

        /// <summary>
        /// Tells whether the logged-in user may delete the user.
        /// </summary>
        bool CanBeDeletedByCurrentUser(User user);

        /// <summary>
        /// Tells whether the logged-in user may create users.
        /// </summary>
        bool CanCurrentUserCreateUser();

        /// <summary>
        /// Tells whether the logged-in user may modify users (Update on users).
        /// </summary>
        bool CanCurrenUserModifyUsers();

        /// <summary>
        /// Gets the edit view model of a user, or of a new one for null.
        /// </summary>
        IUserEditViewModel GetUserEditViewModel(User user);

        /// <summary>
        /// Reads the users again.
        /// </summary>
        void RefreshUsers();

        /// <summary>
        /// Deletes a user.
        /// </summary>
        void DeleteUser(User user);
    }

    /// <summary>
    /// The working copy of an edited user.
    /// </summary>
    public class UserEdit : INotifyPropertyChanged
    {
        private User _user;
        private string _password;
        private string _passwordRepeated;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the copy of the user; setting it again makes the editors read it anew.
        /// </summary>
        public User User
        {
            get { return _user; }
            set { _user = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(User))); }
        }

        /// <summary>
        /// Gets or sets the roles that may be given.
        /// </summary>
        public IList<Role> Roles { get; set; }

        /// <summary>
        /// Gets or sets the permissions the grid shows, in the order of AvailablePermissions.
        /// </summary>
        public IList<PermissionInfo> Permissions { get; set; }

        /// <summary>
        /// Gets or sets the new password; empty keeps the old one.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Password))); }
        }

        /// <summary>
        /// Gets or sets the repeated new password.
        /// </summary>
        public string PasswordRepeated
        {
            get { return _passwordRepeated; }
            set { _passwordRepeated = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordRepeated))); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is someone else with the logged-in
        /// user's role.
        /// </summary>
        public bool IsSameRole { get; set; }
    }

    /// <summary>
    /// Edits a user.
    /// </summary>
    public interface IUserEditViewModel
    {
        /// <summary>
        /// Raised when the edited user changed outside the editors.
        /// </summary>
        event EventHandler UserChanged;

        /// <summary>
        /// Gets the working copy.
        /// </summary>
        UserEdit UserEdit { get; }

        /// <summary>
        /// Gets the permissions the logged-in user may grant, in the grid's order.
        /// </summary>
        IList<PermissionInfo> AvailablePermissions { get; }

        /// <summary>
        /// Gets the logged-in user.
        /// </summary>
        User CurrentUser { get; }

        /// <summary>
        /// Gets the system user's id.
        /// </summary>
        int SystemUserId { get; }

        /// <summary>
        /// Gets the id of the framework's own application.
        /// </summary>
        int AuthorizationApplicationId { get; }

        /// <summary>
        /// Gets a value indicating whether users log in by card.
        /// </summary>
        bool AllowCardReaderLogin { get; }

        /// <summary>
        /// Validates the working copy.
        /// </summary>
        bool Validate(out IList<ValidationError> errors);

        /// <summary>
        /// Writes the working copy.
        /// </summary>
        bool Save();

        /// <summary>
        /// Puts the next card the reader reports into the user's CardUID.
        /// </summary>
        void GetCardUid();
    }
}
