/*
 * Shows the user list in a grid and enables or runs add, edit and delete actions for it, using
 * rights queried from the view model. The model constructor binds the grid, subscribes to the
 * model's change events and sets the initial button states. Focus changes and login changes re-run
 * SetupPermissions, while list changes rebind the grid. Menu clicks, double-click, Enter and
 * Delete all go through the private action methods, which check rights again themselves. Every
 * action catches its own exceptions and logs them rather than letting them reach the UI.
 */
namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Grid;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;
    using LORRIVEX.Framework.UI.WPF.Helpers;
    using LORRIVEX.Logging;
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Control to show and manipulate the users overview list.
    /// </summary>
    public partial class UserOverviewControl : UserControlBase
    {
        /// <summary>
        /// Access to the model instance.
        /// </summary>
        protected IUserOverviewViewModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserOverviewControl"/> class.
        /// </summary>
        public UserOverviewControl()
        {
            // With this constructor Model stays null and no model events are subscribed.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserOverviewControl"/> class.
        /// </summary>
        /// <param name="model">The model instance.</param>
        public UserOverviewControl(IUserOverviewViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.InitializeComponent();
            // The row color converter receives the same model before the grid gets its items.
            UserRowColorConverter.Model = model;
            this.Model = model;

            // The handlers are attached before SetupPermissions and the ItemsSource assignment, so
            // changes raised after this point are also handled.
            this.Model.LoggedInUserChanged += this.Model_LoggedInUserChanged;
            this.Model.LoggedInUserDetailsChanged += this.Model_LoggedInUserDetailsChanged;
            this.Model.UsersListChanged += this.Model_UsersListChanged;
            this.SetupPermissions();

            this.uiUsersGrid.ItemsSource = this.Model.Users;
        }

        #region Private Methods

        /// <summary>
        /// Enables and disables the buttons based on the current user.
        /// </summary>
        private void SetupPermissions()
        {
            User u = this.uiUsersGrid.GetFocusedRow() as User;
            // Stays true when no row is focused; it only matters in the branch where a user is
            // focused.
            bool RightStatus = true;

            try
            {
                if (u != null)
                {
                    // A user may always act on their own account; otherwise the model decides. For
                    // example, if the focused row is the logged-in user, edit is enabled whenever
                    // CanBeEditedByCurrentUser is true, even if CanBeHandledByCurrentUser is
                    // false.
                    RightStatus = u.UserId == this.Model.CurrentUser.UserId || this.Model.CanBeHandledByCurrentUser(u);
                    this.mniEditUser.IsEnabled = this.Model.CanBeEditedByCurrentUser(u) && RightStatus;
                    this.mniDeleteUser.IsEnabled = this.Model.CanBeDeletedByCurrentUser(u) && RightStatus;
                }
                else
                {
                    this.mniEditUser.IsEnabled = false;
                    this.mniDeleteUser.IsEnabled = false;
                }

                // Adding does not depend on the focused row, so it is set in both branches.
                this.mniAddUser.IsEnabled = this.Model.CanCurrentUserCreateUser();
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError(string.Empty, ex);
            }
        }

        /// <summary>
        /// Opens the edit popup to add a new user.
        /// </summary>
        private void AddNewUser()
        {
            UserEditView currentView;
            try
            {
                if (this.Model.CanCurrentUserCreateUser())
                {
                    // A null user asks the model for an edit view model for a new record.
                    currentView = new UserEditView(this.Model.GetUserEditViewModel(null));
                    currentView.Owner = this.FindParentWindow();
                    // ShowDialog returns true only on confirmation; false or null means the dialog
                    // was cancelled, and the list is not reloaded.
                    if (currentView.ShowDialog() == true)
                    {
                        this.Model.RefreshUsers();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError(string.Empty, ex);
            }
        }

        /// <summary>
        /// Opens the edit popup to edit the current user.
        /// </summary>
        private void EditFocusedUser()
        {
            User u = this.uiUsersGrid.GetFocusedRow() as User;
            UserEditView currentView;
            try
            {
                // Enter and double-click reach this without the Edit button, so the edit and
                // handle rights are checked here.
                if (u != null && this.Model.CanBeEditedByCurrentUser(u) && (u.UserId == this.Model.CurrentUser.UserId || this.Model.CanBeHandledByCurrentUser(u)))
                {
                    // The Enter key and double-click reach this without the Edit button, so the
                    // same rule as in SetupPermissions is applied here.
                    currentView = new UserEditView(this.Model.GetUserEditViewModel(u));
                    currentView.Owner = this.FindParentWindow();
                    if (currentView.ShowDialog() == true)
                    {
                        this.Model.RefreshUsers();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError(string.Empty, ex);
            }
        }

        /// <summary>
        /// Deletes the focused user.
        /// </summary>
        private void DeleteFocusedUser()
        {
            User u = this.uiUsersGrid.GetFocusedRow() as User;
            try
            {
                if (u != null)
                {
                    // The system user is rejected with an error message before any rights are
                    // checked.
                    if (u.UserId != this.Model.SystemUserId)
                    {
                        // The rights are checked first, so the confirmation only appears when the
                        // delete is allowed.
                        if (this.Model.CanBeDeletedByCurrentUser(u) && this.Model.CanBeHandledByCurrentUser(u) && MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_userdeletecommit, MessageType.YesNo) == MessageResult.Yes)
                        {
                            // The list is reloaded only after DeleteUser returns. If DeleteUser
                            // throws, the catch below logs the error and shows a warning instead.
                            this.Model.DeleteUser(u);
                            this.Model.RefreshUsers();
                        }
                    }
                    else
                    {
                        MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_usercannotdeletesystemuser, MessageType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError(string.Empty, ex);
                MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_userdeletefailure, MessageType.Warning, ex);
            }
        }
        #endregion

        #region Model
        /// <summary>
        /// Model events may come from a worker thread. When it is not the UI thread,
        /// Dispatcher.Invoke runs the same handler again synchronously on the UI thread. There
        /// CheckAccess passes, and the outer call returns without doing the work twice.
        /// </summary>
        private void Model_UsersListChanged(object sender, EventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.Model_UsersListChanged(sender, e);
                        return;
                    }));
                return;
            }

            // The grid is assigned again so it also picks up a replaced collection, and
            // RefreshData redraws changes made inside the current one.
            this.uiUsersGrid.ItemsSource = this.Model.Users;
            this.uiUsersGrid.RefreshData();
        }

        private void Model_LoggedInUserDetailsChanged(object sender, EventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.Model_LoggedInUserDetailsChanged(sender, e);
                    return;
                }));
                return;
            }

            // The rights of the logged-in user may have changed, so the button states are worked
            // out again.
            this.SetupPermissions();
        }

        private void Model_LoggedInUserChanged(object sender, EventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.Model_LoggedInUserChanged(sender, e);
                    return;
                }));
                return;
            }

            this.SetupPermissions();
        }
        #endregion
        #region UI Events
        private void mniAddUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.AddNewUser();
        }

        private void mniEditUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.EditFocusedUser();
        }

        private void mniDeleteUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.DeleteFocusedUser();
        }

        private void uiUsersGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Each focus change recomputes Edit and Delete for the newly focused user.
            this.SetupPermissions();
        }

        private void uiUsersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A click that does not land on a data row, such as on a header or empty space,
            // returns InvalidRowHandle and is ignored.
            int rowHandle = this.uiUsersGridView.GetRowHandleByMouseEventArgs(e);

            if (rowHandle != DataControlBase.InvalidRowHandle)
            {
                // The clicked row is focused first because EditFocusedUser reads the focused row.
                // Focusing it also raises FocusedRowChanged, which updates the buttons.
                this.uiUsersGridView.FocusedRowHandle = rowHandle;
                this.EditFocusedUser();
            }
        }

        private void uiUsersGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                this.EditFocusedUser();
            }
            else
            {
                // Delete goes through the same rights checks and confirmation as the menu item.
                if (e.Key == Key.Delete)
                {
                    this.DeleteFocusedUser();
                }
            }
        }
        #endregion
    }
}
