/*
 * Exposes the users of an AuthorizationService to a user management view, and answers what the
 * current user may do with each user. Each check uses CurrentUser at call time. The login events
 * are forwarded to the service, while UsersListChanged is raised only through RefreshUsers. Edit
 * view models are given the same service and the optional card reader.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

    /// <summary>
    /// The users and what the logged-in user may do with them.
    /// </summary>
    public class UserOverviewViewModel : IUserOverviewViewModel
    {
        private readonly AuthorizationService _service;
        /// <summary>
        /// It is only passed on to edit view models; when it is null, card login is not offered.
        /// </summary>
        private readonly ICardReader _cardReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserOverviewViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="cardReader">The card reader, if cards may log in.</param>
        public UserOverviewViewModel(AuthorizationService service, ICardReader cardReader = null)
        {
            _service = service;
            _cardReader = cardReader;
        }

        /// <inheritdoc />
        public event EventHandler LoggedInUserChanged
        {
            // Forwarded, so handlers are stored on the service, not on this view model.
            add { _service.LoggedInUserChanged += value; }
            remove { _service.LoggedInUserChanged -= value; }
        }

        /// <inheritdoc />
        public event EventHandler LoggedInUserDetailsChanged
        {
            add { _service.LoggedInUserDetailsChanged += value; }
            remove { _service.LoggedInUserDetailsChanged -= value; }
        }

        /// <inheritdoc />
        public event EventHandler UsersListChanged;

        /// <inheritdoc />
        public IList<User> Users => _service.Users.ToList();

        /// <inheritdoc />
        public User CurrentUser => _service.CurrentUser;

        /// <inheritdoc />
        public int SystemUserId => AuthorizationService.SystemUserId;

        /// <inheritdoc />
        public bool CanBeHandledByCurrentUser(User user) => _service.CanHandle(CurrentUser, user);

        /// <inheritdoc />
        public bool CanBeEditedByCurrentUser(User user) => _service.CanEdit(CurrentUser, user);

        /// <inheritdoc />
        public bool CanBeDeletedByCurrentUser(User user) => _service.CanDelete(CurrentUser, user);

        /// <inheritdoc />
        public bool CanCurrentUserCreateUser() => _service.CanCreateUser(CurrentUser);

        /// <inheritdoc />
        public bool CanCurrenUserModifyUsers() => _service.HasAccess(CurrentUser, AuthorizationService.UsersPermissionId, AccessControl.Update);

        /// <inheritdoc />
        public IUserEditViewModel GetUserEditViewModel(User user)
        {
            // A null user makes the edit view model create a new user with the next free id.
            return new UserEditViewModel(_service, user, _cardReader);
        }

        /// <inheritdoc />
        public void RefreshUsers()
        {
            // Only raises the event; Users reads the service afresh on each access.
            UsersListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public void DeleteUser(User user)
        {
            // The view is not told of the deletion, so RefreshUsers should be called afterwards.
            _service.DeleteUser(user);
        }
    }
}
