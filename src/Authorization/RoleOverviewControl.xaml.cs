/*
 * Shows the roles from an authorization view model in a grid and lets the user add, edit and
 * delete roles or open external authentication settings. The constructor binds the view model and
 * subscribes to its change events. Those handlers move to the UI thread, then either rebind the
 * grid or recompute which menu items are enabled. Menu clicks, double-clicks and keys lead to
 * methods that check the view model's permission queries, open a modal dialog and then reload the
 * roles.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using LORRIVEX.Framework.UI.WPF.Helpers;
using LORRIVEX.Logging;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Interaction logic for RoleOverviewControl.xaml
    /// </summary>
    public partial class RoleOverviewControl : UserControlBase
    {
        /// <summary>
        /// Set once in the constructor, this is the data context, the row colour converter's model
        /// and the source of the change events handled below.
        /// </summary>
        protected IRoleOverviewViewModel Model { get; private set; }

        public RoleOverviewControl(IRoleOverviewViewModel model)
        {
            // Checked before InitializeComponent, so a null model stops construction before any UI
            // is built.
            if (model == null)
                throw new ArgumentNullException("model");

            InitializeComponent();

            Model = model;
            DataContext = Model;
            // Hands the row colour converter the same view model, so row colouring can query it.
            RoleRowColorConverter.Model = Model;

            Model.LoggedInUserChanged += Model_LoggedInUserChanged;
            Model.LoggedInUserDetailsChanged += Model_LoggedInUserDetailsChanged;
            Model.RolesListChanged += Model_RolesListChanged;

            // Initial binding; later changes arrive through RolesListChanged.
            uiRolesGrid.ItemsSource = Model.Roles;
        }

        private void Model_RolesListChanged(object sender, EventArgs e)
        {
            // When called off the UI thread, Dispatcher.Invoke re-enters this handler
            // synchronously on the UI thread, where CheckAccess is true and the else branch runs.
            if (!CheckAccess())
                Dispatcher.Invoke((Action)(() => Model_RolesListChanged(sender, e)));
            else
            {
                // Reassigning picks up a replaced collection, and RefreshData redraws the rows
                // even when the same collection changed in place.
                uiRolesGrid.ItemsSource = Model.Roles;
                uiRolesGrid.RefreshData();
            }
        }

        /// <summary>
        /// A change to the logged-in user's details can change what they may do, so menu enablement
        /// is recomputed.
        /// </summary>
        void Model_LoggedInUserDetailsChanged(object sender, EventArgs e)
        {
            if (!CheckAccess())
                Dispatcher.Invoke((Action)(() => Model_LoggedInUserDetailsChanged(sender, e)));
            else
                SetupPermissions();
        }

        /// <summary>
        /// Same UI-thread marshalling as the other model handlers, followed by a permission
        /// refresh.
        /// </summary>
        void Model_LoggedInUserChanged(object sender, EventArgs e)
        {
            if (!CheckAccess())
                Dispatcher.Invoke((Action)(() => Model_LoggedInUserChanged(sender, e)));
            else
                SetupPermissions();
        }

        private void MainBarItem_Click(object sender, ItemClickEventArgs e)
        {
            // Dispatches on the bar item's name; any name not listed does nothing.
            switch ((sender as BarButtonItem).Name)
            {
                case "mniAddRole": AddNewRole(); break;
                case "mniEditRole": EditFocusedRole(); break;
                case "mniDeleteRole": DeleteFocusedRole(); break;
                case "mniExternal": EditExternalAuthentication(); break;
            }
        }

        /// <summary>
        /// Edit and delete rights depend on the focused role, so each focus change re-evaluates
        /// them.
        /// </summary>
        private void uiRolesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            SetupPermissions();
        }

        private void uiRolesGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click outside any data row yields the invalid handle and is ignored;
            // otherwise the row is focused first so EditFocusedRole acts on it.
            var rowHandle = uiRolesGridView.GetRowHandleByMouseEventArgs(e);
            if (rowHandle != DataControlBase.InvalidRowHandle)
            {
                uiRolesGridView.FocusedRowHandle = rowHandle;
                EditFocusedRole();
            }
        }

        private void uiRolesGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                EditFocusedRole();
            else if (e.Key == Key.Delete)
                DeleteFocusedRole();
        }

        private void EditFocusedRole()
        {
            try
            {
                // The result is null when no row is focused, and then nothing happens.
                var focusedRow = uiRolesGrid.GetFocusedRow() as Role;
                if (focusedRow != null)
                {
                    // Uses the same two checks as SetupPermissions, so double-click and the Return
                    // key follow the menu's rules.
                    if (Model.CanBeEditedByCurrentUser(focusedRow) && Model.CanBeHandledByCurrentUser(focusedRow))
                    {
                        var window = new RoleEditView(Model.GetRoleEditViewModel(focusedRow));
                        window.Owner = this.FindParentWindow();
                        window.ShowDialog();
                        // Roles are reloaded whatever the dialog returned, unlike AddNewRole.
                        Model.RefreshRoles();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        private void EditExternalAuthentication()
        {
            try
            {
                // Errors opening or running this modal dialog are logged only, not shown.
                var window = new ExternAuthSettingsView(Model.GetExternAuthSettingsViewModel());
                window.Owner = this.FindParentWindow();
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        private void AddNewRole()
        {
            // A new role is requested by passing null; roles are reloaded only when the dialog
            // returns true.
            if (Model.CanCurrentUserCreateRole() == true)
            {
                var window = new RoleEditView(Model.GetRoleEditViewModel(null));
                window.Owner = this.FindParentWindow();
                var dialogResult = window.ShowDialog();
                if (dialogResult == true)
                    Model.RefreshRoles();
            }
        }

        private void DeleteFocusedRole()
        {
            try
            {
                var focusedRow = uiRolesGrid.GetFocusedRow() as Role;
                if (focusedRow != null)
                {
                    // The system role is refused before any permission check, so the information
                    // message appears even for users without delete rights.
                    if (focusedRow.RoleId != Model.SystemRoleId)
                    {
                        if (Model.CanBeDeletedByCurrentUser(focusedRow) && Model.CanBeHandledByCurrentUser(focusedRow))
                        {
                            // With no other role to pick, the role is not deleted and a message is
                            // shown instead. Otherwise the user must confirm, then pick one of the
                            // other roles. Only a confirmed dialog with a non-null selection
                            // deletes; cancelling at any step leaves the role untouched.
                            var otherRoles = Model.GetOtherRoles(focusedRow);
                            if (otherRoles.Count > 0)
                            {
                                var result = MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_roledeletecommit, MessageType.YesNo);
                                if (result == MessageResult.Yes)
                                {
                                    ISelectRoleViewModel selectRoleViewModel = new SelectRoleViewModel(otherRoles);
                                    var window = new SelectRoleView(selectRoleViewModel);
                                    window.Owner = this.FindParentWindow();
                                    var dlgResult = window.ShowDialog();
                                    if (dlgResult == true)
                                    {
                                        if (selectRoleViewModel.SelectedRole != null)
                                        {
                                            Model.DeleteRole(focusedRow, selectRoleViewModel.SelectedRole);
                                            Model.RefreshRoles();
                                        }
                                    }
                                }
                            }
                            else
                                MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_rolecannotmovetosystemrole, MessageType.Information);
                        }
                    }
                    else
                        MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_rolecannotdeletesystemrole, MessageType.Information);
                }
            }
            catch (Exception ex)
            {
                // Unlike the edit path, a failure here is both logged and shown to the user.
                ApplicationLogger.LogError("", ex);
                MessageHandlerHelper.ShowMessage(LocalizableStrings.authorization_roledeletefailure, MessageType.Error, ex);
            }
        }

        private void SetupPermissions()
        {
            var focusedRow = uiRolesGrid.GetFocusedRow() as Role;
            var belowOrEqualToMe = true;
            try
            {
                if (focusedRow != null)
                {
                    // Being able to handle the role is a precondition for both edit and delete.
                    belowOrEqualToMe = Model.CanBeHandledByCurrentUser(focusedRow);
                    mniEditRole.IsEnabled = Model.CanBeEditedByCurrentUser(focusedRow) && belowOrEqualToMe;
                    mniDeleteRole.IsEnabled = Model.CanBeDeletedByCurrentUser(focusedRow) && belowOrEqualToMe;
                }
                else
                {
                    // With no focused role, edit and delete are disabled.
                    mniEditRole.IsEnabled = false;
                    mniDeleteRole.IsEnabled = false;
                }
                // Both Add and external authentication are enabled by the role-creation right.
                mniAddRole.IsEnabled = Model.CanCurrentUserCreateRole();
                mniExternal.IsEnabled = Model.CanCurrentUserCreateRole();
            }
            catch (Exception ex)
            {
                // If a query throws, the menu items keep whatever states were set before the
                // exception.
                ApplicationLogger.LogError("", ex);
            }
        }
    }
}
