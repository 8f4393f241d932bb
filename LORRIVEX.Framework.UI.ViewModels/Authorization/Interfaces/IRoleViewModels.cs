namespace LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces
{
    using System;
    using System.Collections.Generic;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;

    /// <summary>
    /// The roles and what the logged-in user may do with them.
    /// </summary>
    public interface IRoleOverviewViewModel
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
        /// Raised when the roles were read again.
        /// </summary>
        event EventHandler RolesListChanged;

        /// <summary>
        /// Gets the roles.
        /// </summary>
        IList<Role> Roles { get; }

        /// <summary>
        /// Gets the system role's id.
        /// </summary>
        int SystemRoleId { get; }

        /// <summary>
        /// Tells whether the logged-in user may handle the role.
        /// </summary>
        bool CanBeHandledByCurrentUser(Role role);

        /// <summary>
        /// Tells whether the logged-in user may edit the role.
        /// </summary>
        bool CanBeEditedByCurrentUser(Role role);

        /// <summary>
        /// Tells whether the logged-in user may delete the role.
        /// </summary>
        bool CanBeDeletedByCurrentUser(Role role);

        /// <summary>
        /// Tells whether the logged-in user may create roles.
        /// </summary>
        bool CanCurrentUserCreateRole();

        /// <summary>
        /// Gets the edit view model of a role, or of a new one for null.
        /// </summary>
        IRoleEditViewModel GetRoleEditViewModel(Role role);

        /// <summary>
        /// Reads the roles again.
        /// </summary>
        void RefreshRoles();

        /// <summary>
        /// Gets the roles the users of a role can move to.
        /// </summary>
        IList<Role> GetOtherRoles(Role role);

        /// <summary>
        /// Moves the role's users to the replacement and deletes it.
        /// </summary>
        void DeleteRole(Role role, Role replacement);

        /// <summary>
        /// Gets the view model of the external authentication settings.
        /// </summary>
        IExternAuthSettingsViewModel GetExternAuthSettingsViewModel();
    }

    /// <summary>
    /// The working copy of an edited role.
    /// </summary>
    public class RoleEdit
    {
        /// <summary>
        /// Gets or sets the copy of the role.
        /// </summary>
        public Role Role { get; set; }

        /// <summary>
        /// Gets or sets the permissions the grid shows, in the order of AvailablePermissions.
        /// </summary>
        public IList<PermissionInfo> Permissions { get; set; }

        /// <summary>
        /// Gets or sets the roles that may be the parent.
        /// </summary>
        public IList<Role> ParentRoles { get; set; }

        /// <summary>
        /// Gets or sets the directory groups a role may stand for.
        /// </summary>
        public IList<string> ExternalGroups { get; set; }
    }

    /// <summary>
    /// Edits a role.
    /// </summary>
    public interface IRoleEditViewModel
    {
        /// <summary>
        /// Raised when the role changed, so the permissions are read again.
        /// </summary>
        event EventHandler RoleChanged;

        /// <summary>
        /// Gets the working copy.
        /// </summary>
        RoleEdit RoleEdit { get; }

        /// <summary>
        /// Gets the permissions the logged-in user may grant, in the grid's order.
        /// </summary>
        IList<PermissionInfo> AvailablePermissions { get; }

        /// <summary>
        /// Gets the system role's id.
        /// </summary>
        int SystemRoleId { get; }

        /// <summary>
        /// Gets the id of the framework's own application.
        /// </summary>
        int AuthorizationApplicationId { get; }

        /// <summary>
        /// Validates the working copy; InvalidValue names the property.
        /// </summary>
        bool Validate(out IList<ValidationError> errors);

        /// <summary>
        /// Writes the working copy.
        /// </summary>
        bool Save();
    }

    /// <summary>
    /// Picks a role.
    /// </summary>
    public interface ISelectRoleViewModel
    {
        /// <summary>
        /// Gets the roles to pick from.
        /// </summary>
        IList<Role> Roles { get; }

        /// <summary>
        /// Gets or sets the picked role.
        /// </summary>
        Role SelectedRole { get; set; }
    }

    /// <summary>
    /// Edits the external authentication settings.
    /// </summary>
    public interface IExternAuthSettingsViewModel
    {
        /// <summary>
        /// Gets the working copy of the settings.
        /// </summary>
        ExternAuthConfiguration Configuration { get; }

        /// <summary>
        /// Gets the groups the last connection test read.
        /// </summary>
        IList<DirectoryGroup> Groups { get; }

        /// <summary>
        /// Gets or sets the group whose distinguished name may be taken.
        /// </summary>
        DirectoryGroup SelectedGroup { get; set; }

        /// <summary>
        /// Connects to the domain and reads its groups.
        /// </summary>
        void TestConnection();

        /// <summary>
        /// Validates the settings; InvalidValue names the property.
        /// </summary>
        bool Validate(out IList<ValidationError> errors);

        /// <summary>
        /// Writes the settings.
        /// </summary>
        bool Save();
    }
}
