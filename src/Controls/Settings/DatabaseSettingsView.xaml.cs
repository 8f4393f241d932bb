using System.Windows;

using LORRIVEX.Framework.UI.ViewModels.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Controls.Settings
{
    /// <summary>
    /// Interaction logic for DatabaseSettingsView.xaml.
    /// </summary>
    public partial class DatabaseSettingsView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSettingsView"/> class.
        /// </summary>
        public DatabaseSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSettingsView"/> class.
        /// </summary>
        /// <param name="model">
        /// View model with database setting information.
        /// </param>
        public DatabaseSettingsView(IDatabaseSettingsViewModel model)
        {
            // The model is assigned before InitializeComponent so bindings created from the XAML
            // resolve against it from the start.
            DataContext = model;

            InitializeComponent();
        }

        private void OnCanceled(object sender, RoutedEventArgs e)
        {
            // Cancel only closes the view. Nothing is saved or reset here.
            Close();
        }
    }
}
