/*
 * Code-behind for a task list view that forwards cancel, save and configure clicks to the
 * ITaskListViewModel in its DataContext. It also selects a list item as soon as the mouse goes
 * down on it. Save first closes all editors in uiProperties, then awaits the view model's save and
 * shows any exception as a message.
 */
using LORRIVEX.Framework.UI.ViewModels.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    public partial class TaskListControl : UserControl
    {
        /// <summary>
        /// Reads DataContext on every access, so handlers act on the current view model; the cast
        /// yields null for any other type.
        /// </summary>
        private ITaskListViewModel ViewModel
        {
            get
            {
                return DataContext as ITaskListViewModel;
            }
        }

        public TaskListControl()
        {
            InitializeComponent();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Cancel();
        }

        /// <summary>
        /// async void is the event-handler form; the try/catch keeps a failed save from escaping as
        /// an unhandled exception.
        /// </summary>
        private async void OnSaveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                uiProperties.CloseAllEditors();
                await ViewModel.SaveAsync();
            }
            catch (Exception ex)
            {
                Helpers.MessageHandlerHelper.ShowMessage(ex);
            }
        }

        private void OnConfigure(object sender, RoutedEventArgs e)
        {
            ViewModel.Edit();
        }

        private void ListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var s = sender as UIElement;
            // Hit-tests at the pointer, then walks up the visual tree to the enclosing
            // ListViewItem, or to the root when the press missed every item.
            DependencyObject dependencyObject = s.InputHitTest(e.GetPosition((IInputElement)s)) as DependencyObject;
            while (dependencyObject != null)
            {
                ListViewItem listViewItem = dependencyObject as ListViewItem;
                if (listViewItem != null)
                {
                    // The item is already selected, so the loop ends without assigning it again.
                    if (listView.SelectedValue == listViewItem.Content)
                    {
                        break;
                    }
                    listView.SelectedValue = listViewItem.Content;
                    break;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }
    }
}
