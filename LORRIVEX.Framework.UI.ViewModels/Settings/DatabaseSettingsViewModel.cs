namespace LORRIVEX.Framework.UI.ViewModels.Settings
{
    using System.ComponentModel;
    using System.IO;
    using System.Text.Json;
    using System.Threading.Tasks;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;
    using LORRIVEX.Framework.UI.ViewModels.Interfaces;

    /// <summary>
    /// Edits the database settings kept in a file.
    /// </summary>
    public class DatabaseSettingsViewModel : IDatabaseSettingsViewModel, INotifyPropertyChanged
    {
        private readonly string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSettingsViewModel"/> class.
        /// </summary>
        /// <param name="path">The settings file.</param>
        public DatabaseSettingsViewModel(string path)
        {
            _path = path;
            Cancel();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the database server.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets or sets the user name the application connects with.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password the application connects with.
        /// </summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public async Task SaveAsync()
        {
            var settings = new DatabaseSettings { Server = Server, Port = Port, Database = Database, UserName = UserName, Password = Password };
            await Task.Run(() => File.WriteAllText(_path, JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }))).ConfigureAwait(false);
            if (MessageServiceHelper.ShowMessage(LocalizableStrings.settings_restartnow, MessageType.YesNo) == MessageResult.Yes)
            {
                ApplicationHelper.RestartApplication();
            }
        }

        /// <inheritdoc />
        public void Cancel()
        {
            var settings = File.Exists(_path) ? JsonSerializer.Deserialize<DatabaseSettings>(File.ReadAllText(_path)) : new DatabaseSettings();
            Server = settings.Server;
            Port = settings.Port;
            Database = settings.Database;
            UserName = settings.UserName;
            Password = settings.Password;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        private class DatabaseSettings
        {
            public string Server { get; set; } = "localhost";

            public int Port { get; set; } = 1433;

            public string Database { get; set; }

            public string UserName { get; set; }

            public string Password { get; set; }
        }
    }
}
