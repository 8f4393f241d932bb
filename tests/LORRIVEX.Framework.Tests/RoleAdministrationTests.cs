/*
 * Tests drive role administration through the role overview model, with the system user logged in
 * and a file-backed directory stub supplying groups and accounts. The AddRole helper creates roles
 * through the edit model, refreshes the overview and returns the service's own instance, which
 * later steps edit, delete or use as a parent. The tests cover moving and deleting roles with
 * their users, protection of the system role, and validation errors named by property. They also
 * cover directory login and connection tests, checking persisted results through a second service
 * reading the same file.
 */
using System;
using System.IO;
using System.Linq;
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization;
using LORRIVEX.Stubs.Hosts;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// RoleOverviewControl with RoleEditControl and SelectRoleView, ExternAuthSettingsView and the
    /// log-in with a directory account, through their view models.
    /// </summary>
    public class RoleAdministrationTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();
        private readonly AuthorizationService _service;
        private readonly FileDirectory _directory = new FileDirectory(Path.Combine(AppContext.BaseDirectory, "directory.json"));
        private readonly RoleOverviewViewModel _overview;

        public RoleAdministrationTests()
        {
            _service = _support.NewAuthorization();
            // Logged in as system before the overview is built, so the create and delete checks
            // are made for that user.
            _service.LogIn(_service.Authenticate("system", AuthorizationService.InitialSystemPassword));
            _overview = new RoleOverviewViewModel(_service, _directory);
        }

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public void AddEditAndDeleteARoleMovingItsUsers()
        {
            var listChanged = 0;
            _overview.RolesListChanged += (s, e) => listChanged++;
            Assert.True(_overview.CanCurrentUserCreateRole());
            var staff = AddRole("Staff", _service.Roles[0]);
            var team = AddRole("Team", staff);
            var other = AddRole("Other", _service.Roles[0]);
            _service.SaveUser(new User { UserId = 2, UserName = "anna", Role = team });
            // The three adds raise RolesListChanged three times in total.
            Assert.Equal(3, listChanged);

            var edit = _overview.GetRoleEditViewModel(_overview.Roles.Single(x => x.RoleName == "Staff"));
            var roleChanged = 0;
            edit.RoleChanged += (s, e) => roleChanged++;
            // The edit for Staff offers neither Staff nor its child Team as a parent, so a role
            // can't be moved under itself or below itself.
            Assert.DoesNotContain(edit.RoleEdit.ParentRoles, x => x.RoleName == "Staff" || x.RoleName == "Team");
            edit.RoleEdit.Role.ParentRole = edit.RoleEdit.ParentRoles.Single(x => x.RoleName == "Other");
            // Setting the parent on the edited role raises RoleChanged once.
            Assert.Equal(1, roleChanged);
            Assert.True(edit.Save());
            // Team, two steps under Staff before, is now three steps below the root through Other
            // and Staff, so saving Staff updates its descendants' levels too.
            Assert.Equal(3, _service.Roles.Single(x => x.RoleName == "Team").Level);

            staff = _overview.Roles.Single(x => x.RoleName == "Staff");
            Assert.True(_overview.CanBeDeletedByCurrentUser(staff));
            // Only Other is offered as a target: Staff, its child Team and the system role are
            // left out.
            var others = _overview.GetOtherRoles(staff);
            Assert.Equal(new[] { "Other" }, others.Select(x => x.RoleName));
            var select = new SelectRoleViewModel(others) { SelectedRole = others[0] };
            _overview.DeleteRole(staff, select.SelectedRole);
            _overview.RefreshRoles();

            Assert.DoesNotContain(_overview.Roles, x => x.RoleName == "Staff");
            // After deletion Team hangs under Other, and the reread file still gives the user in
            // Team that role.
            Assert.Equal("Other", _service.Roles.Single(x => x.RoleName == "Team").ParentRole.RoleName);
            var reread = new AuthorizationService(_support.PathOf("authorization.json"));
            Assert.Equal("Team", reread.Users.Single(x => x.UserName == "anna").Role.RoleName);
        }

        [Fact]
        public void TheSystemRoleIsNeitherDeletedNorMoved()
        {
            var system = _overview.Roles.Single(x => x.RoleId == _overview.SystemRoleId);
            Assert.False(_overview.CanBeDeletedByCurrentUser(system));
            var edit = _overview.GetRoleEditViewModel(system);
            // The system role can't be deleted, validates as it stands and offers no parent to
            // move it to.
            Assert.True(edit.Validate(out _));
            Assert.Empty(edit.RoleEdit.ParentRoles);
        }

        [Fact]
        public void ValidationNamesTheInvalidProperty()
        {
            var staff = AddRole("Staff", _service.Roles[0]);
            var team = AddRole("Team", staff);

            // A new role with no name, no parent and a description one character over
            // DescriptionMaxLength fails Save, and Validate names the three properties in this
            // order.
            var model = _overview.GetRoleEditViewModel(null);
            model.RoleEdit.Role.ParentRole = null;
            model.RoleEdit.Role.Description = new string('x', RoleEditViewModel.DescriptionMaxLength + 1);
            Assert.False(model.Save());
            Assert.False(model.Validate(out var errors));
            Assert.Equal(new[] { "RoleName", "ParentRole", "Description" }, errors.Select(x => x.InvalidValue));

            var edit = _overview.GetRoleEditViewModel(staff);
            // TEAM is rejected next to the existing Team, so names are compared without case;
            // making Staff's own child its parent gets the parent-invalid text.
            edit.RoleEdit.Role.RoleName = "TEAM";
            edit.RoleEdit.Role.ParentRole = _service.Roles.Single(x => x.RoleName == "Team");
            edit.Validate(out errors);
            Assert.Equal(new[] { "RoleName", "ParentRole" }, errors.Select(x => x.InvalidValue));
            Assert.Equal(LocalizableStrings.authorization_parentroleinvalid, errors[1].ErrorDescription);
        }

        [Fact]
        public void DirectoryUsersLogInWithTheRoleOfTheirGroup()
        {
            var settings = _overview.GetExternAuthSettingsViewModel();
            settings.Configuration.Enabled = true;
            // Enabling external authentication without a domain can't be saved; with a domain it
            // can, and new roles then offer the directory's groups.
            Assert.False(settings.Save());
            settings.Configuration.Domain = "example.local";
            Assert.True(settings.Save());
            var operators = _overview.GetRoleEditViewModel(null);
            Assert.Equal(new[] { "Operators", "Guests" }, operators.RoleEdit.ExternalGroups);
            operators.RoleEdit.Role.RoleName = "Operators";
            operators.RoleEdit.Role.ExternalGroup = "Operators";
            // The role mapped to the Operators group is the one a directory member of that group
            // receives.
            Assert.True(operators.Save());

            var login = new LoginViewModel(_service, null, _directory) { UserName = "olga", Password = "wrong" };
            // Each of the two failed attempts, a wrong password and the second account, adds one
            // message, hence two after the success.
            Assert.False(login.Login());
            login.UserName = "gus";
            login.Password = "gus-pw";
            Assert.False(login.Login());
            login.UserName = "olga";
            login.Password = "olga-pw";
            Assert.True(login.Login());
            Assert.Equal("Operators", _service.CurrentUser.Role.RoleName);
            // A directory user gets no local password hash.
            Assert.Null(_service.CurrentUser.PasswordHash);
            Assert.Equal(2, _support.Messages.Count);

            // Changing the domain on the live configuration makes the next directory login fail
            // with the connection-failed message.
            _service.ExternAuthConfiguration.Domain = "other.local";
            Assert.False(login.Login());
            Assert.Equal(LocalizableStrings.authorization_connectionfailed, _support.Messages.Last());
        }

        [Fact]
        public void TestConnectionFillsTheGroupsOrReportsTheFailure()
        {
            var settings = _overview.GetExternAuthSettingsViewModel();
            settings.Configuration.Domain = "unknown.local";
            // An unknown domain leaves Groups empty and reports one connection failure; a known
            // one fills Groups without adding a message.
            settings.TestConnection();
            Assert.Empty(settings.Groups);
            Assert.Equal(new[] { LocalizableStrings.authorization_connectionfailed }, _support.Messages);

            settings.Configuration.Domain = "example.local";
            settings.TestConnection();
            settings.SelectedGroup = settings.Groups.Single(x => x.Name == "Guests");
            Assert.Equal("CN=Guests,OU=Groups,DC=example,DC=local", settings.SelectedGroup.DistinguishedName);
            Assert.Single(_support.Messages);
        }

        /// <summary>
        /// Looks the parent up again by id in the service's list, so an instance from before a
        /// refresh never becomes the parent; the fresh instance is returned.
        /// </summary>
        private Role AddRole(string name, Role parent)
        {
            var model = _overview.GetRoleEditViewModel(null);
            model.RoleEdit.Role.RoleName = name;
            model.RoleEdit.Role.ParentRole = _service.Roles.Single(x => x.RoleId == parent.RoleId);
            Assert.True(model.Save());
            _overview.RefreshRoles();
            return _service.Roles.Single(x => x.RoleName == name);
        }
    }
}
