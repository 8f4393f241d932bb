/*
 * These xUnit tests check the authorization model through the service that TestSupport builds,
 * with no user interface involved. The first two tests cover how explicit permission levels on a
 * user override its role and how a role's levels are capped by its parent. The third covers the
 * rights one user holds over another user or a role, and the last saves a role and a user, then
 * reads the file back with a second service. TestSupport is shared by each test's steps and is
 * released in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.Authorization.Entities;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// The rules the authorization jobs rest on: permission levels, the role tree, rights and the
    /// stored file.
    /// </summary>
    public class AuthorizationRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so every test starts with its
        /// own TestSupport and service.
        /// </summary>
        private readonly TestSupport _support = new TestSupport();

        /// <summary>
        /// xUnit calls this after each test, which releases whatever that test's TestSupport set
        /// up.
        /// </summary>
        public void Dispose()
        {
            _support.Dispose();
        }

        /// <summary>
        /// The role grants Read on users. The user's explicit false for Read hides it, and the
        /// explicit Delete adds a right the role lacks. Clearing both flags in one call gives back
        /// the role's level.
        /// </summary>
        [Fact]
        public void ExplicitSettingsOverrideTheRoleUntilCleared()
        {
            var service = _support.NewAuthorization();
            var role = new Role { RoleId = 2, ParentRole = service.Roles[0] };
            role.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, true);
            var user = new User { Role = role };

            // The out flag is true when the level comes from the role and not from the user's own
            // settings.
            Assert.True(user.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, out var inherited));
            Assert.True(inherited);
            Assert.False(user.SpecialRights);

            user.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, false);
            user.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Delete, true);
            Assert.False(user.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, out inherited));
            Assert.False(inherited);
            Assert.True(user.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Delete, out inherited));
            // SpecialRights turns true once the user holds explicit settings, and turns false
            // again once they are cleared.
            Assert.True(user.SpecialRights);

            user.ClearPermissionLevel(AuthorizationService.UsersPermissionId, AccessControl.Read | AccessControl.Delete);
            Assert.True(user.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, out inherited));
            Assert.True(inherited);
            Assert.False(user.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Delete, out _));
            Assert.False(user.SpecialRights);
        }

        /// <summary>
        /// For example, the child asks for Read|Update on roles, but its parent holds only Read, so
        /// the child gets Read. On users the parent holds nothing, so the child's Delete is not
        /// cut.
        /// </summary>
        [Fact]
        public void ChildRolesAreCappedWhereTheirParentHoldsThePermissionAndKnowTheirAncestors()
        {
            var service = _support.NewAuthorization();
            var system = service.Roles[0];
            var parent = new Role { RoleId = 2, ParentRole = system };
            var child = new Role { RoleId = 3, ParentRole = parent };
            parent.SetPermissionLevel(service.Permissions, AuthorizationService.RolesPermissionId, AccessControl.Read, true);
            child.SetPermissionLevel(service.Permissions, AuthorizationService.RolesPermissionId, AccessControl.Read | AccessControl.Update, true);

            Assert.Equal(AccessControl.Read, child.GetPermissionLevel(service.Permissions, AuthorizationService.RolesPermissionId));
            // The first permission is not the roles entry, because a list holding only it gives
            // None below. The child holds nothing else yet, so only the second permission answers
            // true.
            Assert.True(child.HasPermission(service.Permissions[1]));
            Assert.False(child.HasPermission(service.Permissions[0]));
            child.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Delete, true);
            Assert.Equal(AccessControl.Delete, child.GetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId));
            // If the given permission list has no entry for the id, the level is None.
            Assert.Equal(AccessControl.None, child.GetPermissionLevel(service.Permissions.Take(1).ToList(), AuthorizationService.RolesPermissionId));
            // Level is the depth in the tree: system is 0, parent is 1 and child is 2.
            Assert.Equal((0, 2), (system.Level, child.Level));
            Assert.True(child.IsChildOf(system));
            Assert.True(child.IsChildOf(parent));
            // IsChildOf looks only upward and is strict, so a role is neither its own child nor a
            // child of its descendants.
            Assert.False(parent.IsChildOf(parent));
            Assert.False(parent.IsChildOf(child));
        }

        [Fact]
        public void RightsFollowPermissionsAndTheRoleTree()
        {
            var service = _support.NewAuthorization();
            var system = service.Users[0];
            var staff = new Role { RoleId = 2, ParentRole = service.Roles[0] };
            staff.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Update, true);
            var anna = new User { UserId = 2, Role = staff };
            var bert = new User { UserId = 3, Role = staff };
            var nobody = new User { UserId = 4 };

            // Anna cannot handle Bert, who shares her role, yet she can handle a user who has no
            // role.
            Assert.True(service.CanHandle(system, anna));
            Assert.False(service.CanHandle(anna, bert));
            Assert.True(service.CanHandle(anna, nobody));
            // Anna's Update on users lets her edit Bert. A user with no role can still edit itself
            // but not Anna.
            Assert.True(service.CanEdit(anna, bert));
            Assert.True(service.CanEdit(nobody, nobody));
            Assert.False(service.CanEdit(nobody, anna));
            Assert.True(service.CanDelete(system, anna));
            // Even the system user cannot delete itself.
            Assert.False(service.CanDelete(system, system));
            Assert.False(service.CanDelete(anna, bert));
            // Update on users is not enough to create users.
            Assert.False(service.CanCreateUser(anna));
            Assert.True(service.CanCreateUser(system));

            Assert.True(service.CanHandle(system, staff));
            // Anna can neither handle nor edit her own role.
            Assert.False(service.CanHandle(anna, staff));
            Assert.False(service.CanEdit(anna, staff));
            Assert.True(service.CanDelete(system, staff));
            // The root role cannot be deleted, even by the system user.
            Assert.False(service.CanDelete(system, service.Roles[0]));
            Assert.True(service.CanCreateRole(system));
        }

        [Fact]
        public void TheStoredFileHoldsNoPasswordInClearAndIsReadBack()
        {
            var service = _support.NewAuthorization();
            var staff = new Role { RoleId = 2, RoleName = "Staff", ParentRole = service.Roles[0] };
            service.SaveRole(staff);
            var anna = new User { UserId = 2, UserName = "anna", Role = staff };
            anna.SetPermissionLevel(service.Permissions, AuthorizationService.UsersPermissionId, AccessControl.Read, true);
            // The password is set before SaveUser, so what is saved is whatever SetPassword stored
            // in its place.
            service.SetPassword(anna, "secret-anna");
            service.SaveUser(anna);

            var text = File.ReadAllText(_support.PathOf("authorization.json"));
            Assert.DoesNotContain("secret-anna", text);
            // The trailing quote matches the end of a JSON string value, so this checks that the
            // initial system password is not stored as a whole value.
            Assert.DoesNotContain(AuthorizationService.InitialSystemPassword + "\"", text);

            // A second service reads the same file. The role is found again by name, its parent
            // resolves to the same instance as the reread root role, and the user's explicit Read
            // survives, so SpecialRights stays true.
            var reread = new AuthorizationService(_support.PathOf("authorization.json"));
            var user = reread.Authenticate("anna", "secret-anna");
            Assert.Equal("Staff", user.Role.RoleName);
            Assert.Same(reread.Roles[0], user.Role.ParentRole);
            Assert.True(user.SpecialRights);
            Assert.Equal("LORRIVEX.Framework", reread.Permissions[0].Application.ApplicationName);
        }
    }
}
