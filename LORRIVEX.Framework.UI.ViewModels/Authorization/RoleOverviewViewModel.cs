/*
 * Exposes the role list of an AuthorizationService to a role management view, and answers what the
 * current user may do with each role. Every permission check passes the service's CurrentUser at
 * call time, so the answers follow login changes with no cached state. The login events are
 * forwarded to the service, but RolesListChanged is raised only by RefreshRoles. The edit and
 * external-auth view models are built on demand from the same service and directory.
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
    /// The roles and what the logged-in user may do with them.
    /// </summary>
    public class RoleOverviewViewModel : IRoleOverviewViewModel
    {
        /// <summary>
        /// Shared with every child view model created here, so they all work on the same role and
        /// user state.
        /// </summary>
        private readonly AuthorizationService _service;
        /// <summary>
        /// May be null; it is passed on unchanged to the edit and external-auth view models.
        /// </summary>
        private readonly IDirectory _directory;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleOverviewViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="directory">The directory for external users, if any.</param>
        public RoleOverviewViewModel(AuthorizationService service, IDirectory directory = null)
        {
            _service = service;
            _directory = directory;
        }

        /// <inheritdoc />
        public event EventHandler LoggedInUserChanged
        {
            // Handlers are stored on the service itself, so removing one must go through this
            // accessor with the same delegate.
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
        public event EventHandler RolesListChanged;

        /// <inheritdoc />
        public IList<Role> Roles => _service.Roles.ToList();

        /// <inheritdoc />
        public int SystemRoleId => AuthorizationService.SystemRoleId;

        /// <inheritdoc />
        public bool CanBeHandledByCurrentUser(Role role) => _service.CanHandle(_service.CurrentUser, role);

        /// <inheritdoc />
        public bool CanBeEditedByCurrentUser(Role role) => _service.CanEdit(_service.CurrentUser, role);

        /// <inheritdoc />
        public bool CanBeDeletedByCurrentUser(Role role) => _service.CanDelete(_service.CurrentUser, role);

        /// <inheritdoc />
        public bool CanCurrentUserCreateRole() => _service.CanCreateRole(_service.CurrentUser);

        /// <inheritdoc />
        public IRoleEditViewModel GetRoleEditViewModel(Role role)
        {
            return new RoleEditViewModel(_service, role, _directory);
        }

        /// <inheritdoc />
        public void RefreshRoles()
        {
            // Nothing is reloaded here, because Roles reads the service again on each access;
            // listeners just read it again.
            RolesListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public IList<Role> GetOtherRoles(Role role)
        {
            // Lists the roles that may take over a deleted role: it leaves out the role itself,
            // the system role and every role for which IsChildOf(role) holds. For role 5 with
            // child 7, roles 5 and 7 and the system role are not offered.
            return _service.Roles.Where(x => x.RoleId != role.RoleId && x.RoleId != SystemRoleId && !x.IsChildOf(role)).ToList();
        }

        /// <inheritdoc />
        public void DeleteRole(Role role, Role replacement)
        {
            // The view is not told of the change, so RefreshRoles must follow for the list to
            // update.
            _service.DeleteRole(role, replacement);
        }

        /// <inheritdoc />
        public IExternAuthSettingsViewModel GetExternAuthSettingsViewModel()
        {
            return new ExternAuthSettingsViewModel(_service, _directory);
        }
    }
}
