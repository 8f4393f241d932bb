/*
 * Window hosting the communication configuration list. Its toolbar can save all configurations,
 * and when it closes it asks whether to save unsaved changes. Both paths first call CloseEditor on
 * the hosted control, so grid edits are ended before SaveAll runs or IsModified is read.
 */
using System.ComponentModel;

using DevExpress.Xpf.Bars;

using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.CommunicationInterfaces;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using LORRIVEX.Framework.UI.WPF.Helpers;

namespace LORRIVEX.Framework.UI.WPF.CommunicationInterfaces
{
    /// <summary>
    /// Interaction logic for InterfacesView.
    /// </summary>
    public partial class InterfacesView
    {
        private CommunicationConfigurationListViewModel ViewModel => DataContext as CommunicationConfigurationListViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="InterfacesView"/> class.
        /// </summary>
        /// <param name="viewModel">View model with the communication configurations.</param>
        public InterfacesView(CommunicationConfigurationListViewModel viewModel)
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already see the view model.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnItemClick(object sender, ItemClickEventArgs e)
        {
            var clickName = e.Item.Name;

            if (clickName == "uiSave")
            {
                uiContent.CloseEditor();
                // save all communication configurations
                ViewModel.SaveAll();
                Close();
            }
        }

        private void ViewBase_Closing(object sender, CancelEventArgs e)
        {
            uiContent.CloseEditor();

            if (ViewModel.IsModified)
            {
                var result = MessageHandlerHelper.ShowMessage(
                    LocalizableStrings.interfaces_unsavedchanges, MessageType.Question);
                // Any answer other than Yes closes the window without saving; the close is never
                // cancelled here because e.Cancel is not set.
                if (result == MessageResult.Yes)
                {
                    ViewModel.SaveAll();
                }
            }
        }
    }
}
