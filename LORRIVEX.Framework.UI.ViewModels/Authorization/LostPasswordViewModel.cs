namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;

    /// <summary>
    /// Temporary access for a user who lost the password: someone present who may edit that user
    /// confirms with their own name and password.
    /// </summary>
    public class LostPasswordViewModel : ILostPasswordViewModel
    {
        private readonly AuthorizationService _service;

        /// <summary>
        /// Initializes a new instance of the <see cref="LostPasswordViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="requestingUserName">The name of the user who asks for access.</param>
        public LostPasswordViewModel(AuthorizationService service, string requestingUserName)
        {
            _service = service;
            RequestingUserName = requestingUserName;
        }

        /// <inheritdoc />
        public string RequestingUserName { get; }

        /// <inheritdoc />
        public string UserName { get; set; }

        /// <inheritdoc />
        public string Password { get; set; }

        /// <inheritdoc />
        public bool Login()
        {
            var confirming = _service.Authenticate(UserName, Password);
            var requesting = _service.FindUser(RequestingUserName);
            if (confirming == null || requesting == null || !_service.CanEdit(confirming, requesting) || !_service.CanHandle(confirming, requesting))
            {
                MessageServiceHelper.ShowMessage(LocalizableStrings.authorization_erroruserorpasswordinvalid, MessageType.Error);
                return false;
            }

            _service.LogIn(requesting);
            return true;
        }
    }
}
