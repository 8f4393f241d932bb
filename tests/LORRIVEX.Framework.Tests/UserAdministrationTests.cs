/*
 * Drives the user administration view models against an AuthorizationService whose store file sits
 * in the test's temporary folder. The constructor builds a fixed starting state: it adds Grant to
 * the first role's users permission, adds a Staff role under that role, and logs in as the system
 * user with the initial password. Each test then adds, edits, validates or deletes users through
 * UserOverviewViewModel and the edit models it hands out, and checks the result on the service
 * itself. Names reduces validation errors to the property names they carry, so tests can compare
 * them in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;
using LORRIVEX.Framework.UI.ViewModels.Authorization;
using LORRIVEX.Utils;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// UserOverviewControl with UserEditControl, and UsersListControl, through their view models.
    /// </summary>
    public class UserAdministrationTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();
        private readonly AuthorizationService _service;
        private readonly UserOverviewViewModel _overview;

        public UserAdministrationTests()
        {
            _service = _support.NewAuthorization();
            // The |= adds Grant to the first role's existing levels on the users permission
            // without dropping any of them.
            _service.Roles[0].Permissions[AuthorizationService.UsersPermissionId] |= AccessControl.Grant;
            // The edit model later offers only this child role, not the first role itself.
            _service.SaveRole(new Role { RoleId = 2, RoleName = "Staff", ParentRole = _service.Roles[0] });
            // Authenticate returns the user that LogIn takes, so CurrentUser in the overview is
            // the system user.
            _service.LogIn(_service.Authenticate("system", AuthorizationService.InitialSystemPassword));
            _overview = new UserOverviewViewModel(_service);
        }

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public void AddEditAndDeleteAUser()
        {
            var listChanged = 0;
            // After Save and RefreshUsers the count is 1, so the pair raises UsersListChanged once
            // in total.
            _overview.UsersListChanged += (s, e) => listChanged++;

            Assert.True(_overview.CanCurrentUserCreateUser());
            var add = _overview.GetUserEditViewModel(null);
            Assert.Equal(new[] { "Staff" }, add.UserEdit.Roles.Select(x => x.RoleName));
            add.UserEdit.User.UserName = "anna";
            add.UserEdit.User.DisplayName = "Anna";
            add.UserEdit.User.Role = add.UserEdit.Roles[0];
            add.UserEdit.Password = add.UserEdit.PasswordRepeated = "anna-pw";
            Assert.True(add.Save());
            _overview.RefreshUsers();
            var anna = _overview.Users.Single(x => x.UserName == "anna");
            Assert.Equal(1, listChanged);

            Assert.True(_overview.CanBeEditedByCurrentUser(anna) && _overview.CanBeHandledByCurrentUser(anna));
            var edit = _overview.GetUserEditViewModel(anna);
            edit.UserEdit.User.DisplayName = "Anna B.";
            // Taking the system user's id fails validation, reported under UserId; 10 is then
            // accepted as the new id.
            edit.UserEdit.User.UserId = AuthorizationService.SystemUserId;
            Assert.False(edit.Validate(out var errors));
            Assert.Equal(new[] { "UserId" }, Names(errors));
            edit.UserEdit.User.UserId = 10;
            // Edits stay in the edit model until Save, so the service still holds the old display
            // name.
            Assert.Equal("Anna", _service.Users.Single(x => x.UserId == anna.UserId).DisplayName);
            Assert.True(edit.Save());
            anna = _overview.Users.Single(x => x.UserName == "anna");
            Assert.Equal((10, "Anna B."), (anna.UserId, anna.DisplayName));

            Assert.True(_overview.CanBeDeletedByCurrentUser(anna));
            _overview.DeleteUser(anna);
            Assert.DoesNotContain(_overview.Users, x => x.UserName == "anna");
            // The logged-in user cannot delete itself, and that user is still the system user.
            Assert.False(_overview.CanBeDeletedByCurrentUser(_overview.CurrentUser));
            Assert.Equal(_overview.SystemUserId, _overview.CurrentUser.UserId);
        }

        [Fact]
        public void ValidationNamesTheInvalidProperty()
        {
            var first = _overview.GetUserEditViewModel(null);
            first.UserEdit.User.UserName = "anna";
            first.UserEdit.User.DisplayName = "Anna";
            // CardUID is set so that the second user below can collide with it.
            first.UserEdit.User.CardUID = "CARD";
            first.UserEdit.User.Role = first.UserEdit.Roles[0];
            first.UserEdit.Password = first.UserEdit.PasswordRepeated = "pw";
            Assert.True(first.Validate(out var none));
            Assert.Empty(none);
            Assert.True(first.Save());

            var model = _overview.GetUserEditViewModel(null);
            // An empty model fails on four properties in this order; a missing Role is reported as
            // UserRole.
            Assert.False(model.Validate(out var errors));
            Assert.Equal(new[] { "UserName", "DisplayName", "Password", "UserRole" }, Names(errors));

            // Each value below clashes. The user name differs only in case from the saved one, the
            // passwords differ, and the card and id repeat the first user's, which gives four
            // errors in that order. Save returns false while these stand.
            model.UserEdit.User.UserName = "ANNA";
            model.UserEdit.User.DisplayName = "Other";
            model.UserEdit.User.CardUID = "CARD";
            model.UserEdit.User.UserId = first.UserEdit.User.UserId;
            model.UserEdit.User.Role = model.UserEdit.Roles[0];
            model.UserEdit.Password = "pw";
            model.UserEdit.PasswordRepeated = "other";
            Assert.False(model.Save());
            Assert.False(model.Validate(out errors));
            Assert.Equal(new[] { "UserName", "PasswordRepeated", "CardUID", "UserId" }, Names(errors));

            // Id 0 is still reported under UserId.
            model.UserEdit.User.UserId = 0;
            model.Validate(out errors);
            Assert.Contains("UserId", Names(errors));
        }

        [Fact]
        public void ExplicitPermissionsAndPasswordsAreSavedThroughTheEditModel()
        {
            var system = _service.Users[0];
            var model = _overview.GetUserEditViewModel(system);
            var permission = model.UserEdit.Permissions.Single(x => x.UniquePermissionId == AuthorizationService.UsersPermissionId);
            // The permission at an index of Permissions equals the one at the same index of
            // AvailablePermissions.
            Assert.Equal(permission, model.AvailablePermissions[model.UserEdit.Permissions.IndexOf(permission)]);
            // Setting Delete to false on the system user's users permission marks the saved user
            // with SpecialRights, and HasAccess then denies Delete. With no new password entered,
            // the initial one still authenticates.
            model.UserEdit.User.SetPermissionLevel(model.AvailablePermissions, permission.UniquePermissionId, AccessControl.Delete, false);
            Assert.True(model.Save());
            var saved = _service.Users[0];
            Assert.True(saved.SpecialRights);
            Assert.False(_service.HasAccess(saved, AuthorizationService.UsersPermissionId, AccessControl.Delete));
            Assert.NotNull(_service.Authenticate("system", AuthorizationService.InitialSystemPassword));

            model = _overview.GetUserEditViewModel(saved);
            // Clearing the explicit level removes SpecialRights. The new password replaces the old
            // one, and PasswordHash does not contain its plain text.
            model.UserEdit.User.ClearPermissionLevel(permission.UniquePermissionId, AccessControl.Delete);
            model.UserEdit.Password = model.UserEdit.PasswordRepeated = "changed";
            Assert.True(model.Save());
            Assert.False(_service.Users[0].SpecialRights);
            Assert.Null(_service.Authenticate("system", AuthorizationService.InitialSystemPassword));
            Assert.NotNull(_service.Authenticate("system", "changed"));
            Assert.DoesNotContain("changed", _service.Users[0].PasswordHash);
        }

        [Fact]
        public void GeneratedPasswordsHaveTheLengthAndEveryClass()
        {
            // With three classes, each password of length three must hold one character of each
            // class, checked over 50 runs; a length of two throws ArgumentOutOfRangeException.
            var generator = new StrongPasswordGenerator(StrongPasswordGenerator.CharacterClass.LowerCase | StrongPasswordGenerator.CharacterClass.UpperCase | StrongPasswordGenerator.CharacterClass.Digits);
            for (var i = 0; i < 50; i++)
            {
                var password = generator.Generate(3);
                Assert.Equal(3, password.Length);
                Assert.Contains(password, char.IsLower);
                Assert.Contains(password, char.IsUpper);
                Assert.Contains(password, char.IsDigit);
            }

            // With only Digits, every one of the 12 characters is a digit.
            Assert.All(new StrongPasswordGenerator(StrongPasswordGenerator.CharacterClass.Digits).Generate(12), x => Assert.True(char.IsDigit(x)));
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.Generate(2));
        }

        [Fact]
        public void ToggleFlipsTheSelectedEntry()
        {
            var model = new UsersListViewModel(_service.Users);
            // Toggle with no SelectedUser changes nothing; once an entry is selected, each call
            // flips its IsChecked.
            model.Toggle();
            Assert.All(model.Users, x => Assert.False(x.IsChecked));
            model.SelectedUser = model.Users[0];
            model.Toggle();
            Assert.True(model.Users[0].IsChecked);
            model.Toggle();
            Assert.False(model.Users[0].IsChecked);
        }

        private static string[] Names(IList<ValidationError> errors)
        {
            // InvalidValue holds the property name, not the value, as the expected arrays show.
            return errors.Select(x => x.InvalidValue).ToArray();
        }
    }
}
