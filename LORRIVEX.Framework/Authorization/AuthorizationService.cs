namespace LORRIVEX.Framework.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text.Json;
    using LORRIVEX.Framework.Authorization.Entities;

    /// <summary>
    /// Keeps applications, permissions, roles, users and the external authentication settings in
    /// one file, knows the logged-in user and holds the rights rules.
    /// </summary>
    public class AuthorizationService
    {
        /// <summary>
        /// The id of the framework's own application.
        /// </summary>
        public const int AuthorizationApplicationId = 1;

        /// <summary>
        /// The id of the permission to administer users.
        /// </summary>
        public const int UsersPermissionId = 1;

        /// <summary>
        /// The id of the permission to administer roles.
        /// </summary>
        public const int RolesPermissionId = 2;

        /// <summary>
        /// The id of the system role.
        /// </summary>
        public const int SystemRoleId = 1;

        /// <summary>
        /// The id of the system user.
        /// </summary>
        public const int SystemUserId = 1;

        /// <summary>
        /// The system user's password when the file is created.
        /// </summary>
        public const string InitialSystemPassword = "admin";

        private const int Iterations = 10000;

        private readonly string _path;
        private Data _data;
        private User _currentUser;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationService"/> class, creating the
        /// file on first use.
        /// </summary>
        /// <param name="path">The file's path.</param>
        public AuthorizationService(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                Load();
            }
            else
            {
                Create();
            }
        }

        /// <summary>
        /// Raised when another user logs in.
        /// </summary>
        public event EventHandler LoggedInUserChanged;

        /// <summary>
        /// Raised when the logged-in user's details change.
        /// </summary>
        public event EventHandler LoggedInUserDetailsChanged;

        /// <summary>
        /// Gets the applications.
        /// </summary>
        public IList<Application> Applications => _data.Applications;

        /// <summary>
        /// Gets the permissions of all applications.
        /// </summary>
        public IList<PermissionInfo> Permissions => _data.Permissions;

        /// <summary>
        /// Gets the roles.
        /// </summary>
        public IList<Role> Roles => _data.Roles;

        /// <summary>
        /// Gets the users.
        /// </summary>
        public IList<User> Users => _data.Users;

        /// <summary>
        /// Gets the external authentication settings.
        /// </summary>
        public ExternAuthConfiguration ExternAuthConfiguration => _data.ExternAuthConfiguration;

        /// <summary>
        /// Gets the logged-in user.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                return _currentUser;
            }

            private set
            {
                _currentUser = value;
                LoggedInUserChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gives the user with this name (case ignored), or null.
        /// </summary>
        public User FindUser(string userName)
        {
            return Users.FirstOrDefault(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gives the user with this name and password, or null.
        /// </summary>
        public User Authenticate(string userName, string password)
        {
            var user = FindUser(userName);
            return user != null && VerifyPassword(user, password) ? user : null;
        }

        /// <summary>
        /// Authenticates a user through the directory: the user logs in with the role whose
        /// external group is one of the user's groups, kept as a local user without a password.
        /// </summary>
        /// <returns>The user, or null when refused or no role fits.</returns>
        public User AuthenticateExternal(IDirectory directory, string userName, string password)
        {
            var groups = directory.Authenticate(ExternAuthConfiguration.Domain, userName, password);
            var role = groups == null ? null : Roles.FirstOrDefault(x => !string.IsNullOrEmpty(x.ExternalGroup) && groups.Contains(x.ExternalGroup));
            if (role == null)
            {
                return null;
            }

            var user = FindUser(userName)
                ?? new User { UserId = Users.Max(x => x.UserId) + 1, UserName = userName, DisplayName = userName };
            user.Role = role;
            SaveUser(user);
            return user;
        }

        /// <summary>
        /// Makes the user the logged-in user.
        /// </summary>
        public void LogIn(User user)
        {
            user.LastLogin = DateTime.Now;
            Save();
            CurrentUser = user;
        }

        /// <summary>
        /// Tells whether the password is the user's; a user without a password has none.
        /// </summary>
        public bool VerifyPassword(User user, string password)
        {
            var parts = (user.PasswordHash ?? string.Empty).Split(':');
            return parts.Length == 2 && !string.IsNullOrEmpty(password) && Hash(password, Convert.FromBase64String(parts[0])) == parts[1];
        }

        /// <summary>
        /// Sets the user's password, salted and hashed.
        /// </summary>
        public void SetPassword(User user, string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            user.PasswordHash = Convert.ToBase64String(salt) + ":" + Hash(password, salt);
        }

        /// <summary>
        /// Adds or replaces a user (by its original id, if it had another) and writes the file.
        /// </summary>
        public void SaveUser(User user, int? originalUserId = null)
        {
            var userId = originalUserId ?? user.UserId;
            Replace(Users, user, x => x.UserId == userId);
            user.Role = Roles.FirstOrDefault(x => x.RoleId == user.RoleId);
            if (CurrentUser != null && CurrentUser.UserId == userId)
            {
                _currentUser = user;
                LoggedInUserDetailsChanged?.Invoke(this, EventArgs.Empty);
            }

            Save();
        }

        /// <summary>
        /// Deletes a user and writes the file.
        /// </summary>
        public void DeleteUser(User user)
        {
            Replace(Users, null, x => x.UserId == user.UserId);
            Save();
        }

        /// <summary>
        /// Adds or replaces a role (by id) and writes the file.
        /// </summary>
        public void SaveRole(Role role)
        {
            Replace(Roles, role, x => x.RoleId == role.RoleId);
            Link();
            Save();
        }

        /// <summary>
        /// Moves the role's users to the replacement and its child roles to its parent, then
        /// deletes it.
        /// </summary>
        public void DeleteRole(Role role, Role replacement)
        {
            foreach (var user in Users.Where(x => x.RoleId == role.RoleId))
            {
                user.RoleId = replacement.RoleId;
            }

            foreach (var child in Roles.Where(x => x.ParentRoleId == role.RoleId))
            {
                child.ParentRoleId = role.ParentRoleId;
            }

            Replace(Roles, null, x => x.RoleId == role.RoleId);
            Link();
            Save();
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, JsonSerializer.Serialize(_data, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Makes a working copy of a user or a role, linked to the stored roles.
        /// </summary>
        public T Copy<T>(T entity)
        {
            var copy = JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(entity));
            if (copy is User user)
            {
                user.Role = Roles.FirstOrDefault(x => x.RoleId == user.RoleId);
            }
            else if (copy is Role role)
            {
                role.ParentRole = Roles.FirstOrDefault(x => x.RoleId == role.ParentRoleId);
            }

            return copy;
        }

        /// <summary>
        /// Tells whether the user holds the flags on a permission.
        /// </summary>
        public bool HasAccess(User user, int permissionId, AccessControl accessControl)
        {
            return user != null && user.GetPermissionLevel(Permissions, permissionId, accessControl, out _);
        }

        /// <summary>
        /// Gets the permissions the actor may grant, in their stored order.
        /// </summary>
        public IList<PermissionInfo> GrantablePermissions(User actor)
        {
            return Permissions.Where(x => HasAccess(actor, x.UniquePermissionId, AccessControl.Grant)).ToList();
        }

        /// <summary>
        /// Tells whether the actor may handle the user: the user has no role, or a role below the actor's.
        /// </summary>
        public bool CanHandle(User actor, User user)
        {
            return user.Role == null || (actor?.Role != null && user.Role.IsChildOf(actor.Role));
        }

        /// <summary>
        /// Tells whether the actor may edit the user: the user is the actor, or the actor has Update on users.
        /// </summary>
        public bool CanEdit(User actor, User user)
        {
            return actor != null && (user.UserId == actor.UserId || HasAccess(actor, UsersPermissionId, AccessControl.Update));
        }

        /// <summary>
        /// Tells whether the actor may delete the user: Delete on users, and the user is neither the actor nor the system user.
        /// </summary>
        public bool CanDelete(User actor, User user)
        {
            return HasAccess(actor, UsersPermissionId, AccessControl.Delete) && user.UserId != actor.UserId && user.UserId != SystemUserId;
        }

        /// <summary>
        /// Tells whether the actor may create users (Create on users).
        /// </summary>
        public bool CanCreateUser(User actor)
        {
            return HasAccess(actor, UsersPermissionId, AccessControl.Create);
        }

        /// <summary>
        /// Tells whether the actor may handle the role: it lies below the actor's role.
        /// </summary>
        public bool CanHandle(User actor, Role role)
        {
            return actor?.Role != null && role.IsChildOf(actor.Role);
        }

        /// <summary>
        /// Tells whether the actor may edit roles (Update on roles).
        /// </summary>
        public bool CanEdit(User actor, Role role)
        {
            return HasAccess(actor, RolesPermissionId, AccessControl.Update);
        }

        /// <summary>
        /// Tells whether the actor may delete the role: Delete on roles, and it is not the system role.
        /// </summary>
        public bool CanDelete(User actor, Role role)
        {
            return HasAccess(actor, RolesPermissionId, AccessControl.Delete) && role.RoleId != SystemRoleId;
        }

        /// <summary>
        /// Tells whether the actor may create roles (Create on roles).
        /// </summary>
        public bool CanCreateRole(User actor)
        {
            return HasAccess(actor, RolesPermissionId, AccessControl.Create);
        }

        private static string Hash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        private static void Replace<T>(IList<T> list, T item, Func<T, bool> match)
        {
            var existing = list.FirstOrDefault(match);
            var index = existing == null ? list.Count : list.IndexOf(existing);
            if (existing != null)
            {
                list.RemoveAt(index);
            }

            if (item != null)
            {
                list.Insert(index, item);
            }
        }

        private void Create()
        {
            var application = new Application { ApplicationId = AuthorizationApplicationId, ApplicationName = "LORRIVEX.Framework" };
            var all = AccessControl.Create | AccessControl.Read | AccessControl.Update | AccessControl.Delete | AccessControl.Grant;
            var systemRole = new Role { RoleId = SystemRoleId, RoleName = "System", Description = "System role" };
            var systemUser = new User { UserId = SystemUserId, UserName = "system", DisplayName = "System", Role = systemRole };
            _data = new Data
            {
                Applications = { application },
                Permissions =
                {
                    new PermissionInfo { UniquePermissionId = UsersPermissionId, PermissionName = "Users", ApplicationId = AuthorizationApplicationId },
                    new PermissionInfo { UniquePermissionId = RolesPermissionId, PermissionName = "Roles", ApplicationId = AuthorizationApplicationId },
                },
                Roles = { systemRole },
                Users = { systemUser },
            };
            systemRole.Permissions[UsersPermissionId] = all | AccessControl.Execute;
            systemRole.Permissions[RolesPermissionId] = all | AccessControl.Execute;
            SetPassword(systemUser, InitialSystemPassword);
            Link();
            Save();
        }

        private void Load()
        {
            _data = JsonSerializer.Deserialize<Data>(File.ReadAllText(_path));
            Link();
        }

        private void Link()
        {
            foreach (var permission in Permissions)
            {
                permission.Application = Applications.FirstOrDefault(x => x.ApplicationId == permission.ApplicationId);
            }

            foreach (var role in Roles)
            {
                role.ParentRole = Roles.FirstOrDefault(x => x.RoleId == role.ParentRoleId);
            }

            foreach (var user in Users)
            {
                user.Role = Roles.FirstOrDefault(x => x.RoleId == user.RoleId);
            }
        }

        /// <summary>
        /// What the file holds.
        /// </summary>
        private class Data
        {
            public List<Application> Applications { get; set; } = new List<Application>();

            public List<PermissionInfo> Permissions { get; set; } = new List<PermissionInfo>();

            public List<Role> Roles { get; set; } = new List<Role>();

            public List<User> Users { get; set; } = new List<User>();

            public ExternAuthConfiguration ExternAuthConfiguration { get; set; } = new ExternAuthConfiguration();
        }
    }
}
