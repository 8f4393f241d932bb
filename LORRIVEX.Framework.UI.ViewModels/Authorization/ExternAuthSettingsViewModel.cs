/*
 * Lets the user edit a detached copy of the service's external authentication configuration, check
 * a domain by reading its groups, and write the copy back. The constructor copies Enabled, Domain
 * and Container into Configuration, so edits stay off the stored object until Save copies them
 * back and asks the service to persist them. TestConnection fills Groups, whose setter notifies
 * bindings; Save runs Validate first and writes nothing when it fails.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;

    /// <summary>
    /// Edits the external authentication settings kept with the authorization data.
    /// </summary>
    public class ExternAuthSettingsViewModel : IExternAuthSettingsViewModel, INotifyPropertyChanged
    {
        private readonly AuthorizationService _service;
        private readonly IDirectory _directory;
        private IList<DirectoryGroup> _groups = new List<DirectoryGroup>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternAuthSettingsViewModel"/> class.
        /// </summary>
        /// <param name="service">The authorization service.</param>
        /// <param name="directory">The directory.</param>
        public ExternAuthSettingsViewModel(AuthorizationService service, IDirectory directory)
        {
            _service = service;
            _directory = directory;
            var stored = service.ExternAuthConfiguration;
            // A new object rather than the stored reference, so an edit that is never saved leaves
            // the service's configuration unchanged.
            Configuration = new ExternAuthConfiguration { Enabled = stored.Enabled, Domain = stored.Domain, Container = stored.Container };
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public ExternAuthConfiguration Configuration { get; }

        /// <inheritdoc />
        public IList<DirectoryGroup> Groups
        {
            get
            {
                return _groups;
            }

            private set
            {
                _groups = value;
                // Raised on every assignment, including the empty list set after a failure, so a
                // bound group list refreshes after each test.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Groups)));
            }
        }

        /// <inheritdoc />
        public DirectoryGroup SelectedGroup { get; set; }

        /// <inheritdoc />
        public void TestConnection()
        {
            try
            {
                if (_directory == null)
                {
                    // Thrown inside the try so a missing directory takes the same path as a failed
                    // connection: empty groups and the connection-failed message.
                    throw new InvalidOperationException("No directory is configured.");
                }

                Groups = _directory.GetGroups(Configuration.Domain);
            }
            catch (Exception exception)
            {
                // Clearing the list keeps groups from an earlier successful test from being shown
                // after a failed one.
                Groups = new List<DirectoryGroup>();
                MessageServiceHelper.ShowMessage(LocalizableStrings.authorization_connectionfailed, MessageType.Error, exception);
            }
        }

        /// <inheritdoc />
        public bool Validate(out IList<ValidationError> errors)
        {
            errors = new List<ValidationError>();
            // The domain is required only while external authentication is enabled; a disabled
            // configuration with an empty domain passes. A whitespace-only domain counts as empty.
            if (Configuration.Enabled && string.IsNullOrWhiteSpace(Configuration.Domain))
            {
                errors.Add(new ValidationError("Domain", LocalizableStrings.authorization_valuerequired));
            }

            return errors.Count == 0;
        }

        /// <inheritdoc />
        public bool Save()
        {
            if (!Validate(out _))
            {
                return false;
            }

            // Copies field by field onto the service's own object, then persists through the
            // service.
            var stored = _service.ExternAuthConfiguration;
            stored.Enabled = Configuration.Enabled;
            stored.Domain = Configuration.Domain;
            stored.Container = Configuration.Container;
            _service.Save();
            return true;
        }
    }
}
