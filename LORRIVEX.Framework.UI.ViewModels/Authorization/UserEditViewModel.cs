/*
 * Edits a copy of an existing user, or a new user with the next free id, so the service's users
 * stay unchanged until Save. The constructor limits the offered roles and permissions to what the
 * logged-in user may grant. Validate checks the copy against all other stored users. Save runs
 * Validate again and passes the copy to the service together with its original id. An optional
 * card reader fills in the card UID and raises UserChanged.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Logging;

    /// <summary>
    /// Edits a working copy of a user, or a new user.
    /// </summary>
    public class UserEditViewModel : IUserEditViewModel
    {
        private readonly AuthorizationService _service;
        private readonly ICardReader _cardReader;
        private readonly bool _isNew;
        /// <summary>
        /// This is the id before editing. It stays fixed even if UserId is edited, and it names the
        /// user's stored record for Validate and SaveUser.
        /// </summary>
        private readonly int _originalUserId;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserEditViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="user">The user, or null for a new one.</param>
        /// <param name="cardReader">The card reader, if cards may log in.</param>
        public UserEditViewModel(AuthorizationService service, User user, ICardReader cardReader = null)
        {
            _service = service;
            _cardReader = cardReader;
            _isNew = user == null;
            var current = service.CurrentUser;
            // A new user gets the highest existing id plus one, so ids 1, 2 and 7 give 8. An
            // existing user is copied, so edits stay off the stored user until it is saved.
            var copy = _isNew ? new User { UserId = service.Users.Max(x => x.UserId) + 1 } : service.Copy(user);
            _originalUserId = copy.UserId;

            // The permissions the logged-in user may grant; both lists keep the same order.
            AvailablePermissions = service.GrantablePermissions(current);
            // Offers the roles below the logged-in user's role, plus the copy's own role so that
            // its current role stays listed. With no logged-in user, or a user with no role, only
            // that one role remains. IsSameRole holds only for an existing user who is not the
            // logged-in one and shares that user's role.
            UserEdit = new UserEdit
            {
                User = copy,
                Roles = service.Roles.Where(x => (current?.Role != null && x.IsChildOf(current.Role)) || x.RoleId == copy.RoleId).ToList(),
                Permissions = AvailablePermissions,
                IsSameRole = !_isNew && current != null && copy.UserId != current.UserId && copy.RoleId == current.RoleId,
            };
        }

        /// <inheritdoc />
        public event EventHandler UserChanged;

        /// <inheritdoc />
        public UserEdit UserEdit { get; }

        /// <inheritdoc />
        public IList<PermissionInfo> AvailablePermissions { get; }

        /// <inheritdoc />
        public User CurrentUser => _service.CurrentUser;

        /// <inheritdoc />
        public int SystemUserId => AuthorizationService.SystemUserId;

        /// <inheritdoc />
        public int AuthorizationApplicationId => AuthorizationService.AuthorizationApplicationId;

        /// <inheritdoc />
        public bool AllowCardReaderLogin => _cardReader != null;

        /// <inheritdoc />
        public bool Validate(out IList<ValidationError> errors)
        {
            var user = UserEdit.User;
            // Leaving out the original id keeps the user's own stored record from counting as a
            // duplicate, even after its id was changed.
            var others = _service.Users.Where(x => x.UserId != _originalUserId).ToList();
            errors = new List<ValidationError>();
            if (string.IsNullOrWhiteSpace(user.UserName))
            {
                errors.Add(new ValidationError("UserName", LocalizableStrings.authorization_valuerequired));
            }
            else if (others.Any(x => string.Equals(x.UserName, user.UserName, StringComparison.OrdinalIgnoreCase)))
            {
                // Names clash regardless of case, so "Admin" and "admin" count as duplicates.
                errors.Add(new ValidationError("UserName", LocalizableStrings.authorization_valuenotunique));
            }

            if (string.IsNullOrWhiteSpace(user.DisplayName))
            {
                errors.Add(new ValidationError("DisplayName", LocalizableStrings.authorization_valuerequired));
            }

            // Only a new user needs a password. For an existing user an empty password keeps the
            // stored one, because Save then skips SetPassword.
            if (_isNew && string.IsNullOrEmpty(UserEdit.Password))
            {
                errors.Add(new ValidationError("Password", LocalizableStrings.authorization_valuerequired));
            }

            // Null and empty count as equal, so leaving both fields untouched passes.
            if ((UserEdit.Password ?? string.Empty) != (UserEdit.PasswordRepeated ?? string.Empty))
            {
                errors.Add(new ValidationError("PasswordRepeated", LocalizableStrings.authorization_passwordsnotequal));
            }

            // Any number of users may have an empty card UID. Non-empty UIDs are compared
            // case-sensitively.
            if (!string.IsNullOrEmpty(user.CardUID) && others.Any(x => x.CardUID == user.CardUID))
            {
                errors.Add(new ValidationError("CardUID", LocalizableStrings.authorization_valuenotunique));
            }

            // Ids of 0 or below fail first. Otherwise, editing user 3 to id 4 fails if a user 4
            // already exists.
            if (user.UserId <= 0)
            {
                errors.Add(new ValidationError("UserId", LocalizableStrings.authorization_valuenotpositive));
            }
            else if (others.Any(x => x.UserId == user.UserId))
            {
                errors.Add(new ValidationError("UserId", LocalizableStrings.authorization_valuenotunique));
            }

            if (user.Role == null)
            {
                errors.Add(new ValidationError("UserRole", LocalizableStrings.authorization_valuerequired));
            }

            // Every check runs, so errors lists all failures, not just the first.
            return errors.Count == 0;
        }

        /// <inheritdoc />
        public bool Save()
        {
            try
            {
                // The errors are thrown away here; a view that wants to show them calls Validate
                // itself.
                if (!Validate(out _))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(UserEdit.Password))
                {
                    _service.SetPassword(UserEdit.User, UserEdit.Password);
                }

                // The copy may carry a changed UserId, so the id from before editing is passed
                // alongside it.
                _service.SaveUser(UserEdit.User, _originalUserId);
                return true;
            }
            catch (Exception exception)
            {
                // A failure in setting the password or in saving is logged and reported as false,
                // not rethrown.
                ApplicationLogger.LogError(string.Empty, exception);
                return false;
            }
        }

        /// <inheritdoc />
        public void GetCardUid()
        {
            // Without a reader nothing happens, and UserChanged is never raised.
            if (_cardReader != null)
            {
                _cardReader.CardRead += OnCardRead;
                _cardReader.Start();
            }
        }

        private void OnCardRead(object sender, string cardUid)
        {
            // Unsubscribing and stopping after the first read means that one call to GetCardUid
            // takes one card.
            _cardReader.CardRead -= OnCardRead;
            _cardReader.Stop();
            UserEdit.User.CardUID = cardUid;
            UserEdit.User = UserEdit.User;
            // Tells the view that the copy's card UID was changed outside its bindings.
            UserChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
