/*
 * Builds an editable copy of a role, or a new role, with the lists the editor offers, then checks
 * it and saves it through the authorization service. The constructor picks the copy, forwards its
 * property changes as RoleChanged, takes the permissions the logged-in user may grant and limits
 * the parent choices to that user's own role branch. Validate checks name, parent and description;
 * Save writes only a valid copy and turns any exception into a logged false.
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
    /// Edits a working copy of a role, or a new role.
    /// </summary>
    public class RoleEditViewModel : IRoleEditViewModel
    {
        /// <summary>
        /// The longest description the store keeps.
        /// </summary>
        public const int DescriptionMaxLength = 255;

        private readonly AuthorizationService _service;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleEditViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="role">The role, or null for a new one.</param>
        /// <param name="directory">The directory whose groups a role may stand for, if any.</param>
        public RoleEditViewModel(AuthorizationService service, Role role, IDirectory directory = null)
        {
            _service = service;
            var current = service.CurrentUser?.Role;
            // A new role takes the next id after the highest stored one and starts under the
            // logged-in user's role; for stored ids 1, 2 and 5 it gets 6. An existing role is
            // edited through the service's copy.
            var copy = role == null ? new Role { RoleId = service.Roles.Max(x => x.RoleId) + 1, ParentRole = current } : service.Copy(role);
            // Every property change of the copy is reported as RoleChanged, so listeners can read
            // the permissions again.
            copy.PropertyChanged += (s, e) => RoleChanged?.Invoke(this, EventArgs.Empty);

            // The permissions the logged-in user may grant; both lists keep the same order.
            AvailablePermissions = service.GrantablePermissions(service.CurrentUser);
            // Parent choices are the logged-in user's role and the roles IsChildOf places under
            // it, minus the edited role and roles under it. With no logged-in user the list is
            // empty.
            RoleEdit = new RoleEdit
            {
                Role = copy,
                Permissions = AvailablePermissions,
                ParentRoles = service.Roles.Where(x => current != null && (x.RoleId == current.RoleId || x.IsChildOf(current)) && x.RoleId != copy.RoleId && !x.IsChildOf(copy)).ToList(),
                ExternalGroups = Groups(service, directory),
            };
        }

        /// <inheritdoc />
        public event EventHandler RoleChanged;

        /// <inheritdoc />
        public RoleEdit RoleEdit { get; }

        /// <inheritdoc />
        public IList<PermissionInfo> AvailablePermissions { get; }

        /// <inheritdoc />
        public int SystemRoleId => AuthorizationService.SystemRoleId;

        /// <inheritdoc />
        public int AuthorizationApplicationId => AuthorizationService.AuthorizationApplicationId;

        /// <inheritdoc />
        public bool Validate(out IList<ValidationError> errors)
        {
            var role = RoleEdit.Role;
            errors = new List<ValidationError>();
            // The uniqueness check runs only for a non-blank name. It compares case-insensitively
            // and skips the role with the same id, so renaming a role to its own name in other
            // case passes.
            if (string.IsNullOrWhiteSpace(role.RoleName))
            {
                errors.Add(new ValidationError("RoleName", LocalizableStrings.authorization_valuerequired));
            }
            else if (_service.Roles.Any(x => x.RoleId != role.RoleId && string.Equals(x.RoleName, role.RoleName, StringComparison.OrdinalIgnoreCase)))
            {
                errors.Add(new ValidationError("RoleName", LocalizableStrings.authorization_valuenotunique));
            }

            // Every role except the system role needs a parent. A parent is also rejected when it
            // is the role itself or a stored role below it: editing role 3 with parent 7, where
            // stored 7 hangs under 5 and 5 under 3, would close a loop.
            if (role.RoleId != SystemRoleId && role.ParentRole == null)
            {
                errors.Add(new ValidationError("ParentRole", LocalizableStrings.authorization_valuerequired));
            }
            else if (role.ParentRole != null && (role.ParentRole.RoleId == role.RoleId || _service.Roles.Any(x => x.RoleId == role.ParentRole.RoleId && IsDescendant(x, role))))
            {
                errors.Add(new ValidationError("ParentRole", LocalizableStrings.authorization_parentroleinvalid));
            }

            // A null description counts as empty.
            if ((role.Description ?? string.Empty).Length > DescriptionMaxLength)
            {
                errors.Add(new ValidationError("Description", LocalizableStrings.authorization_valuetoolong));
            }

            return errors.Count == 0;
        }

        /// <inheritdoc />
        public bool Save()
        {
            try
            {
                if (!Validate(out _))
                {
                    return false;
                }

                _service.SaveRole(RoleEdit.Role);
                return true;
            }
            catch (Exception exception)
            {
                // Errors from the service are logged and reported as a plain false, the same
                // result as failed validation.
                ApplicationLogger.LogError(string.Empty, exception);
                return false;
            }
        }

        private static IList<string> Groups(AuthorizationService service, IDirectory directory)
        {
            try
            {
                // Group names come from the directory only while external authentication is
                // enabled. Otherwise, or when reading fails, the list is empty, and a failure is
                // logged.
                return directory != null && service.ExternAuthConfiguration.Enabled
                    ? directory.GetGroups(service.ExternAuthConfiguration.Domain).Select(x => x.Name).ToList()
                    : new List<string>();
            }
            catch (Exception exception)
            {
                ApplicationLogger.LogError(string.Empty, exception);
                return new List<string>();
            }
        }

        /// <summary>
        /// Tells whether a stored role lies below the edited one.
        /// </summary>
        private bool IsDescendant(Role stored, Role edited)
        {
            // Walks upward through the stored ParentRoleId links, starting at the stored role's
            // parent. The walk ends at a role without a parent or at an id no stored role has.
            for (var parent = stored.ParentRoleId; parent != null; parent = _service.Roles.FirstOrDefault(x => x.RoleId == parent)?.ParentRoleId)
            {
                if (parent == edited.RoleId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
