using System.Windows.Controls;
using System.Windows.Input;

using LORRIVEX.Framework.UI.ViewModels.Authorization;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Interaction logic for UsersListControl.xaml.
    /// </summary>
    public partial class UsersListControl
    {
        /// <summary>
        /// Gets view model.
        /// </summary>
        public UsersListViewModel Model => DataContext as UsersListViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsersListControl"/> class.
        /// </summary>
        public UsersListControl()
        {
            InitializeComponent();
        }

        private void uid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Toggle runs only when the double-click comes from a ListBoxItem and the DataContext
            // is a UsersListViewModel. Double-clicks elsewhere in the list do nothing.
            var dataRow = e.Source as ListBoxItem;
            if (dataRow != null && DataContext as UsersListViewModel != null)
            {
                (DataContext as UsersListViewModel).Toggle();
            }
        }
    }
}
