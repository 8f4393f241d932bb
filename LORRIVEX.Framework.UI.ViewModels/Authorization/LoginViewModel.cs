/*
 * Authenticates a user against the service's stored users and, for names without a local password,
 * against a directory, then logs that user in through the service. Login tries the local check
 * first. It asks the directory only when that check fails, the name has no stored password hash, a
 * directory was given, external authentication is enabled and a name was typed. Card login runs
 * separately: InitializeCardReader subscribes OnCardRead and starts the reader,
 * TerminateCardReader undoes both, and a matching card logs the user in and raises
 * LoggedWithCardCompleted.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;
    using LORRIVEX.Logging;

    /// <summary>
    /// Logs a user in by name and password, through the directory, or by card.
    /// </summary>
    public class LoginViewModel : ILoginViewModel
    {
        private readonly AuthorizationService _service;
        private readonly ICardReader _cardReader;
        private readonly IDirectory _directory;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="cardReader">The card reader, if any.</param>
        /// <param name="directory">The directory for external users, if any.</param>
        public LoginViewModel(AuthorizationService service, ICardReader cardReader = null, IDirectory directory = null)
        {
            _service = service;
            _cardReader = cardReader;
            _directory = directory;
        }

        /// <inheritdoc />
        public event EventHandler LoggedWithCardCompleted;

        /// <inheritdoc />
        public string UserName { get; set; }

        /// <inheritdoc />
        public string Password { get; set; }

        /// <inheritdoc />
        public IList<string> UserNames => _service.Users.Select(x => x.UserName).ToList();

        /// <inheritdoc />
        public bool AuthenticationSuccessful { get; set; }

        /// <inheritdoc />
        public bool CloseWithoutAsk { get; set; }

        /// <inheritdoc />
        public bool Login()
        {
            var user = _service.Authenticate(UserName, Password);
            // True only when a user with this name exists and has a password hash. Such users are
            // never sent to the directory, so a wrong local password is not retried there.
            var localUser = _service.FindUser(UserName)?.PasswordHash != null;
            if (user == null && !localUser && _directory != null && _service.ExternAuthConfiguration.Enabled && !string.IsNullOrEmpty(UserName))
            {
                try
                {
                    user = _service.AuthenticateExternal(_directory, UserName, Password);
                }
                catch (Exception exception)
                {
                    ApplicationLogger.LogError(string.Empty, exception);
                    MessageServiceHelper.ShowMessage(LocalizableStrings.authorization_connectionfailed, MessageType.Error, exception);
                    // A directory failure ends the login with the connection message instead of
                    // the invalid-credentials message below.
                    return false;
                }
            }

            if (user == null)
            {
                MessageServiceHelper.ShowMessage(LocalizableStrings.authorization_erroruserorpasswordinvalid, MessageType.Error);
                return false;
            }

            _service.LogIn(user);
            // Also read by OnCardRead, which ignores cards once this is set.
            AuthenticationSuccessful = true;
            return true;
        }

        /// <inheritdoc />
        public void InitializeCardReader()
        {
            if (_cardReader != null)
            {
                _cardReader.CardRead += OnCardRead;
                _cardReader.Start();
            }
        }

        /// <inheritdoc />
        public void TerminateCardReader()
        {
            if (_cardReader != null)
            {
                // Pairs with the subscription in InitializeCardReader, so a stopped reader no
                // longer reaches this view model.
                _cardReader.CardRead -= OnCardRead;
                _cardReader.Stop();
            }
        }

        /// <inheritdoc />
        public ILostPasswordViewModel GetLostPasswordViewModel(string userName)
        {
            return new LostPasswordViewModel(_service, userName);
        }

        private void OnCardRead(object sender, string cardUid)
        {
            // Users with no card id are skipped, so an empty card string cannot match them; the
            // first user with the same id wins.
            var user = _service.Users.FirstOrDefault(x => !string.IsNullOrEmpty(x.CardUID) && x.CardUID == cardUid);
            if (user != null && !AuthenticationSuccessful)
            {
                _service.LogIn(user);
                AuthenticationSuccessful = true;
                LoggedWithCardCompleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
