namespace LORRIVEX.Framework.Authorization.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.Json.Serialization;

    /// <summary>
    /// A role: its flags on each permission, never more than its parent role's where the parent
    /// holds that permission.
    /// </summary>
    public class Role : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        public int RoleId { get; set; }

        /// <summary>
        /// Gets or sets the role name.
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the directory group whose members log in with this role.
        /// </summary>
        public string ExternalGroup { get; set; }

        /// <summary>
        /// Gets or sets the parent role's id, null for the system role.
        /// </summary>
        public int? ParentRoleId { get; set; }

        /// <summary>
        /// Gets or sets the parent role.
        /// </summary>
        [JsonIgnore]
        public Role ParentRole
        {
            get { return _parentRole; }
            set
            {
                _parentRole = value;
                ParentRoleId = value?.RoleId;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentRole)));
            }
        }

        /// <summary>
        /// Gets or sets the role's own flags per permission id.
        /// </summary>
        public Dictionary<int, AccessControl> Permissions { get; set; } = new Dictionary<int, AccessControl>();

        /// <summary>
        /// Gets the depth below the system role (0 for the system role).
        /// </summary>
        [JsonIgnore]
        public int Level => ParentRole == null ? 0 : ParentRole.Level + 1;

        private Role _parentRole;

        /// <summary>
        /// Tells whether the role holds all the given flags on an available permission.
        /// </summary>
        public bool GetPermissionLevel(IList<PermissionInfo> available, int permissionId, AccessControl accessControl)
        {
            return (GetPermissionLevel(available, permissionId) & accessControl) == accessControl;
        }

        /// <summary>
        /// Gets the role's flags on an available permission, capped by its parent's where the parent
        /// holds that permission.
        /// </summary>
        public AccessControl GetPermissionLevel(IList<PermissionInfo> available, int permissionId)
        {
            return available != null && available.Any(x => x != null && x.UniquePermissionId == permissionId) ? Flags(permissionId) : AccessControl.None;
        }

        /// <summary>
        /// Sets or clears flags of the role on a permission.
        /// </summary>
        public void SetPermissionLevel(IList<PermissionInfo> available, int permissionId, AccessControl accessControl, bool value)
        {
            Permissions.TryGetValue(permissionId, out var flags);
            Permissions[permissionId] = value ? flags | accessControl : flags & ~accessControl;
        }

        /// <summary>
        /// Tells whether the role holds any flag on the permission.
        /// </summary>
        public bool HasPermission(PermissionInfo permission)
        {
            return permission != null && Flags(permission.UniquePermissionId) != AccessControl.None;
        }

        /// <summary>
        /// Tells whether this role is a strict descendant of the given role.
        /// </summary>
        public bool IsChildOf(Role role)
        {
            for (var parent = ParentRole; role != null && parent != null; parent = parent.ParentRole)
            {
                if (parent.RoleId == role.RoleId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return RoleName;
        }

        private AccessControl Flags(int permissionId)
        {
            Permissions.TryGetValue(permissionId, out var flags);
            var parentFlags = ParentRole == null ? AccessControl.None : ParentRole.Flags(permissionId);
            return parentFlags == AccessControl.None ? flags : flags & parentFlags;
        }
    }
}
