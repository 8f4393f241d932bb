namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using LORRIVEX.Framework.Authorization.Entities;

    /// <summary>
    /// The users as entries that can be ticked.
    /// </summary>
    public class UsersListViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UsersListViewModel"/> class.
        /// </summary>
        /// <param name="users">The users.</param>
        public UsersListViewModel(IEnumerable<User> users)
        {
            Users = users.Select(x => new UsersListEntry { User = x }).ToList();
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        public IList<UsersListEntry> Users { get; }

        /// <summary>
        /// Gets or sets the selected entry.
        /// </summary>
        public UsersListEntry SelectedUser { get; set; }

        /// <summary>
        /// Flips the tick of the selected entry.
        /// </summary>
        public void Toggle()
        {
            if (SelectedUser != null)
            {
                SelectedUser.IsChecked = !SelectedUser.IsChecked;
            }
        }
    }

    /// <summary>
    /// A user that can be ticked.
    /// </summary>
    public class UsersListEntry : INotifyPropertyChanged
    {
        private bool _isChecked;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entry is ticked.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked))); }
        }
    }
}
