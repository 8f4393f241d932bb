/*
 * User control that pairs a configuration list with a property grid; its buttons save or cancel
 * the configuration selected in its CommunicationConfigurationListViewModel. CloseEditor lets a
 * host window end pending grid edits before it saves or closes.
 */
using System.Windows;
using System.Windows.Controls;

using LORRIVEX.Framework.UI.ViewModels.CommunicationInterfaces;
using LORRIVEX.Framework.UI.WPF.Controls;

namespace LORRIVEX.Framework.UI.WPF.CommunicationInterfaces
{
    /// <summary>
    /// Interaction logic for CommunicationConfigurationListControl.xaml.
    /// </summary>
    public partial class CommunicationConfigurationListControl
    {
        /// <summary>
        /// Gets view model.
        /// </summary>
        public CommunicationConfigurationListViewModel Model => DataContext as CommunicationConfigurationListViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationConfigurationListControl"/> class.
        /// </summary>
        public CommunicationConfigurationListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes all editors.
        /// </summary>
        public void CloseEditor()
        {
            // Focus moves to the list first, taking it away from any in-place grid editor before
            // all editors are closed.
            uiList.Focus();
            uiPropertyGrid.CloseAllEditors();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (Model.SelectedConfiguration != null)
            {
                Model.Cancel(Model.SelectedConfiguration);
            }
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (Model.SelectedConfiguration != null)
            {
                // Open editors are closed first so that an edit still in progress is ended before
                // Save runs.
                uiPropertyGrid.CloseAllEditors();
                Model.Save(Model.SelectedConfiguration);
            }
        }
    }
}
