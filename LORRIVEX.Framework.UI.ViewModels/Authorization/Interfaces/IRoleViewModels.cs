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
        event EventHandler LoggedInUserChanged;

        event EventHandler LoggedInUserDetailsChanged;

        /// <summary>
        /// Raised when the roles were read again.
        /// </summary>
        event EventHandler RolesListChanged;

        IList<Role> Roles { get; }

        int SystemRoleId { get; }

        bool CanBeHandledByCurrentUser(Role role);

        bool CanBeEditedByCurrentUser(Role role);

        bool CanBeDeletedByCurrentUser(Role role);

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

        RoleEdit RoleEdit { get; }

        IList<PermissionInfo> AvailablePermissions { get; }

        int SystemRoleId { get; }

        int AuthorizationApplicationId { get; }

        bool Validate(out IList<ValidationError> errors);

        bool Save();
    }

    /// <summary>
    /// Picks a role.
    /// </summary>
    public interface ISelectRoleViewModel
    {
        IList<Role> Roles { get; }

        Role SelectedRole { get; set; }
    }

    /// <summary>
    /// Edits the external authentication settings.
    /// </summary>
    public interface IExternAuthSettingsViewModel
    {
        ExternAuthConfiguration Configuration { get; }

        IList<DirectoryGroup> Groups { get; }

        DirectoryGroup SelectedGroup { get; set; }

        /// <summary>
        /// Connects to the domain and reads its groups.
        /// </summary>
        void TestConnection();

        bool Validate(out IList<ValidationError> errors);

        bool Save();
    }
}
