/*
 * Tests drive the login, lost-password and change-password view models against an authorization
 * service that TestSupport creates in the test folder, holding only the system user with its
 * initial password. TestSupport collects the messages the models show, so each test can assert how
 * many errors were reported and with what wording. The tests cover password and card login,
 * temporary access granted by another user, and password changes that persist to the authorization
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization;
using LORRIVEX.Stubs.Hosts;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// LoginView, LostPasswordView and ChangePasswordView through their view models.
    /// </summary>
    public class LoginTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public void LoginWithNameAndPassword()
        {
            var service = _support.NewAuthorization();
            var model = new LoginViewModel(service);
            Assert.Contains("system", model.UserNames);

            model.UserName = "system";
            model.Password = "wrong";
            // A wrong and an empty password both fail with the same invalid-user-or-password
            // message, and no user becomes current.
            Assert.False(model.Login());
            model.Password = "";
            Assert.False(model.Login());
            Assert.Equal(new[] { LocalizableStrings.authorization_erroruserorpasswordinvalid, LocalizableStrings.authorization_erroruserorpasswordinvalid }, _support.Messages);
            Assert.False(model.AuthenticationSuccessful);
            Assert.Null(service.CurrentUser);

            var loggedIn = 0;
            // Subscribed only now, so the count covers just the successful login: exactly one
            // event.
            service.LoggedInUserChanged += (s, e) => loggedIn++;
            model.Password = AuthorizationService.InitialSystemPassword;
            Assert.True(model.Login());
            Assert.True(model.AuthenticationSuccessful);
            Assert.Equal(AuthorizationService.SystemUserId, service.CurrentUser.UserId);
            // A successful login stamps LastLogin.
            Assert.NotNull(service.CurrentUser.LastLogin);
            Assert.Equal(1, loggedIn);
        }

        [Fact]
        public void LoginWithCard()
        {
            var service = _support.NewAuthorization();
            var user = service.Users.Single();
            // The card UID is saved on the only user; the card reader stub receives UIDs as lines
            // appended to a text file.
            user.CardUID = "04A1B2C3";
            service.SaveUser(user);
            var cards = _support.PathOf("cards.txt");
            File.WriteAllText(cards, string.Empty);
            var model = new LoginViewModel(service, new FileCardReader(cards));
            var completed = new ManualResetEventSlim();
            model.LoggedWithCardCompleted += (s, e) => completed.Set();

            model.InitializeCardReader();
            // An unknown UID must not complete a login; the 400 ms pause gives the reader time to
            // see the line before the check.
            File.AppendAllText(cards, "FFFFFFFF\n");
            Thread.Sleep(400);
            Assert.False(completed.IsSet);
            File.AppendAllText(cards, "04A1B2C3\n");
            // The matching UID completes a card login within five seconds, and the logged-in user
            // is the card's owner.
            Assert.True(completed.Wait(5000));
            model.TerminateCardReader();

            Assert.True(model.AuthenticationSuccessful);
            Assert.Equal(user.UserId, service.CurrentUser.UserId);
        }

        [Fact]
        public void TemporaryAccessNeedsSomeoneWhoMayEditTheUser()
        {
            var service = _support.NewAuthorization();
            // A role below the first role, holding two users, of whom only the second has a
            // password.
            var staff = new Role { RoleId = 2, RoleName = "Staff", ParentRole = service.Roles[0] };
            service.SaveRole(staff);
            service.SaveUser(new User { UserId = 2, UserName = "anna", DisplayName = "Anna", Role = staff });
            var bert = new User { UserId = 3, UserName = "bert", DisplayName = "Bert", Role = staff };
            service.SetPassword(bert, "bert-pw");
            service.SaveUser(bert);
            var login = new LoginViewModel(service);

            // Temporary access for the first user, asked for with the credentials of a user in the
            // same role, is refused with one message and nobody is logged in.
            var byColleague = login.GetLostPasswordViewModel("anna");
            byColleague.UserName = "bert";
            byColleague.Password = "bert-pw";
            Assert.False(byColleague.Login());
            Assert.Single(_support.Messages);
            Assert.Null(service.CurrentUser);

            var byAdministrator = login.GetLostPasswordViewModel("anna");
            byAdministrator.UserName = "system";
            byAdministrator.Password = AuthorizationService.InitialSystemPassword;
            // The system user's credentials succeed, and the current user becomes the one access
            // was requested for, not the one who typed the password.
            Assert.True(byAdministrator.Login());
            Assert.Equal("anna", service.CurrentUser.UserName);
        }

        [Fact]
        public void ChangePassword()
        {
            var service = _support.NewAuthorization();
            // The system user is logged in first; the password the model changes is that user's,
            // as the reread below shows.
            service.LogIn(service.Authenticate("system", AuthorizationService.InitialSystemPassword));
            var model = new ChangePasswordViewModel(service);
            int saved = 0, failed = 0;
            model.Saved += (s, e) => saved++;
            model.SaveFailed += (s, e) => failed++;

            model.OldPassword = "wrong";
            model.NewPassword = model.NewPasswordRepeated = "new-pw";
            // Three failing saves: wrong old password, repeats that differ, and an empty new
            // password, each raising SaveFailed and none raising Saved.
            model.SaveCommand.Execute(null);
            model.OldPassword = AuthorizationService.InitialSystemPassword;
            model.NewPasswordRepeated = "other";
            model.SaveCommand.Execute(null);
            model.NewPassword = model.NewPasswordRepeated = "";
            model.SaveCommand.Execute(null);
            Assert.Equal((0, 3), (saved, failed));

            model.NewPassword = model.NewPasswordRepeated = "new-pw";
            model.SaveCommand.Execute(null);
            Assert.Equal(1, saved);
            // A fresh service reading the same file shows the new password was persisted and the
            // old one no longer works.
            var reread = new AuthorizationService(_support.PathOf("authorization.json"));
            Assert.Null(reread.Authenticate("system", AuthorizationService.InitialSystemPassword));
            Assert.NotNull(reread.Authenticate("system", "new-pw"));
        }
    }
}
