namespace LORRIVEX.Framework.Authorization.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json.Serialization;

    /// <summary>
    /// A user: the role's flags, overridden per flag by explicit settings.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sets the log-in name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the UID of the user's card.
        /// </summary>
        public string CardUID { get; set; }

        /// <summary>
        /// Gets or sets the time of the last log-in.
        /// </summary>
        public DateTime? LastLogin { get; set; }

        /// <summary>
        /// Gets or sets the salted PBKDF2 hash of the password, empty for directory users.
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// Gets or sets the role's id.
        /// </summary>
        public int? RoleId { get; set; }

        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        [JsonIgnore]
        public Role Role
        {
            get { return _role; }
            set { _role = value; RoleId = value?.RoleId; }
        }

        /// <summary>
        /// Gets or sets which flags are set explicitly, per permission id.
        /// </summary>
        public Dictionary<int, AccessControl> ExplicitFlags { get; set; } = new Dictionary<int, AccessControl>();

        /// <summary>
        /// Gets or sets the values of the explicit flags, per permission id.
        /// </summary>
        public Dictionary<int, AccessControl> ExplicitValues { get; set; } = new Dictionary<int, AccessControl>();

        /// <summary>
        /// Gets a value indicating whether any explicit setting exists.
        /// </summary>
        [JsonIgnore]
        public bool SpecialRights => ExplicitFlags.Values.Any(x => x != AccessControl.None);

        private Role _role;

        /// <summary>
        /// Tells whether the user holds the flags: the explicit setting where there is one, else the
        /// role's.
        /// </summary>
        public bool GetPermissionLevel(IList<PermissionInfo> available, int permissionId, AccessControl accessControl, out bool isInherited)
        {
            ExplicitFlags.TryGetValue(permissionId, out var flags);
            isInherited = (flags & accessControl) != accessControl;
            if (!isInherited)
            {
                ExplicitValues.TryGetValue(permissionId, out var values);
                return (values & accessControl) == accessControl;
            }

            return Role != null && Role.GetPermissionLevel(available, permissionId, accessControl);
        }

        /// <summary>
        /// Stores an explicit setting of the flags.
        /// </summary>
        public void SetPermissionLevel(IList<PermissionInfo> available, int permissionId, AccessControl accessControl, bool value)
        {
            ExplicitFlags.TryGetValue(permissionId, out var flags);
            ExplicitValues.TryGetValue(permissionId, out var values);
            ExplicitFlags[permissionId] = flags | accessControl;
            ExplicitValues[permissionId] = value ? values | accessControl : values & ~accessControl;
        }

        /// <summary>
        /// Removes the explicit setting of the flags, so the role's apply again.
        /// </summary>
        public void ClearPermissionLevel(int permissionId, AccessControl accessControl)
        {
            if (ExplicitFlags.TryGetValue(permissionId, out var flags))
            {
                ExplicitFlags[permissionId] = flags & ~accessControl;
                ExplicitValues[permissionId] = ExplicitValues.TryGetValue(permissionId, out var values) ? values & ~accessControl : AccessControl.None;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
