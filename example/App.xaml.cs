namespace LORRIVEX.Example
{
    using System;
    using System.IO;
    using System.Windows;
    using LORRIVEX.Framework.Authorization;
    using LORRIVEX.Framework.UI.ViewModels.Authorization;
    using LORRIVEX.Framework.UI.WPF.Authorization;
    using LORRIVEX.Framework.UI.WPF.Helpers;
    using LORRIVEX.Logging;
    using LORRIVEX.Stubs.Hosts;

    /// <summary>
    /// The host: configures the logger and the helpers, creates the services and the stand-ins,
    /// logs in and opens the main window.
    /// </summary>
    public partial class App
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LORRIVEX.Example");
            Directory.CreateDirectory(data);
            ApplicationLogger.Configure(ApplicationLogger.DefaultFolder);
            MessageHandlerHelper.Initialize();
            FilePickerHandlerHelper.Initialize();
            WPFApplicationHelper.Initialize();

            var host = new Host
            {
                DataFolder = data,
                Authorization = new AuthorizationService(Path.Combine(data, "authorization.json")),
                CardReader = new FileCardReader(Path.Combine(data, "cards.txt")),
                Directory = new FileDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directory.json")),
                LicenceServer = new RefusingLicenceServer(),
            };

            var login = new LoginView(new LoginViewModel(host.Authorization, host.CardReader, host.Directory));
            if (login.ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            var main = new MainWindow(host);
            main.Closed += (s, args) => Shutdown();
            main.Show();
        }
    }

    /// <summary>
    /// What the host created.
    /// </summary>
    public class Host
    {
        public string DataFolder { get; set; }

        public AuthorizationService Authorization { get; set; }

        public ICardReader CardReader { get; set; }

        public IDirectory Directory { get; set; }

        public Framework.Licencing.ILicenceServer LicenceServer { get; set; }

        public string PathOf(string name)
        {
            return Path.Combine(DataFolder, name);
        }
    }
}
