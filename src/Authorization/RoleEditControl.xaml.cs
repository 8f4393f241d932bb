/*
 * Lets the user edit a role through an IRoleEditViewModel: role fields bound to the model plus a
 * permission grid with one unbound checkbox column per access flag. The constructor tags each flag
 * column and subscribes to RoleChanged, and both Loaded and RoleChanged run UpdateRole to rebind
 * and enable the grid. CannotEditCellValue holds the rule for locked cells, and both the grid's
 * data handler and its ShowingEditor handler use it. Save and cancel set DialogResult and then
 * raise EditorCloseRequested so the host can close the editor.
 */
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using LORRIVEX.Logging;
using System;
using System.Collections.Generic;
using System.Windows;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Interaktionslogik für RoleEditControl.xaml
    /// </summary>
    public partial class RoleEditControl : UserControlBase
    {
        /// <summary>
        /// Raised after a successful save or a cancel, once DialogResult has been set, so handlers
        /// can read the outcome.
        /// </summary>
        public event EventHandler EditorCloseRequested;

        /// <summary>
        /// Stays null until Save succeeds (true) or Cancel is clicked (false).
        /// </summary>
        public bool? DialogResult { get; protected set; }

        protected IRoleEditViewModel Model { get; private set; }

        public RoleEditControl(IRoleEditViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Assigned before InitializeComponent, so anything created from the XAML that reads
            // the converter's model already finds it.
            RoleHeaderTextConverter.Model = model;

            InitializeComponent();

            Model = model;
            Model.RoleChanged += Model_RoleChanged;
            DataContext = Model;

            // Each tag is read back in two ways: CustomUnboundColumnData parses Tag.ToString()
            // back into AccessControl, and CannotEditCellValue casts it to compare flags. Columns
            // without a Tag are never treated as permission columns.
            colGrant.Tag = AccessControl.Grant;
            colUpdate.Tag = AccessControl.Update;
            colCreate.Tag = AccessControl.Create;
            colExecute.Tag = AccessControl.Execute;
            colRead.Tag = AccessControl.Read;
            colDelete.Tag = AccessControl.Delete;

            DialogResult = null;
        }

        protected virtual void OnEditorCloseRequested()
        {
            var handler = EditorCloseRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebinds the grid to the current RoleEdit. When the role's id equals SystemRoleId, the
        /// parent role, name, external group and grid are all disabled. Does nothing while RoleEdit
        /// is null, and logs and swallows any exception.
        /// </summary>
        private void UpdateRole()
        {
            try
            {
                if (Model.RoleEdit != null)
                {
                    uiPermissionsGrid.ItemsSource = Model.RoleEdit.Permissions;
                    uiParentRole.IsEnabled = Model.RoleEdit.Role.RoleId != Model.SystemRoleId;
                    uiRoleName.IsEnabled = Model.RoleEdit.Role.RoleId != Model.SystemRoleId;
                    uiPermissionsGrid.IsEnabled = Model.RoleEdit.Role.RoleId != Model.SystemRoleId;
                    uiExternalGroup.IsEnabled = Model.RoleEdit.Role.RoleId != Model.SystemRoleId;

                    // A null or empty permission list replaces the grid and its label with an info
                    // text.
                    if (Model.RoleEdit.Permissions == null || Model.RoleEdit.Permissions.Count == 0)
                    {
                        uiInfo.Text = LocalizableStrings.authorization_nograntingpermission;
                        uiInfos.Visibility = Visibility.Visible;
                        uiPermissionsGrid.Visibility = Visibility.Collapsed;
                        uiPermissionsLabel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        uiInfos.Visibility = Visibility.Collapsed;
                        uiPermissionsGrid.Visibility = Visibility.Visible;
                        uiPermissionsLabel.Visibility = Visibility.Visible;
                    }

                    // Groups rows by application and expands every group, so all permission rows
                    // show without the user opening groups.
                    uiPermissionsGrid.GroupBy(colApplication, false);
                    uiPermissionsGrid.ExpandAllGroups();
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.LogError("", e);
            }
        }

        private void Model_RoleChanged(object sender, EventArgs e)
        {
            // RoleChanged may be raised off the UI thread; the handler then re-runs itself
            // synchronously on the dispatcher before touching controls.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => Model_RoleChanged(sender, e)));
                return;
            }

            UpdateRole();
        }

        /// <summary>
        /// Closing the editor commits the checkbox value at once, so SetPermissionLevel runs
        /// without the user leaving the cell.
        /// </summary>
        private void uiCheckEdit_CheckStateChanged(object sender, EventArgs e)
        {
            uiPermissionsGridView.CloseEditor();
        }

        /// <summary>
        /// Clears earlier markers on all four editors first, so fields the user has fixed lose
        /// their error. Each error is mapped to an editor by the property name in InvalidValue.
        /// Unknown names get no marker but still make the result false, and an exception also
        /// counts as invalid.
        /// </summary>
        private bool UserInputValid()
        {
            bool result = true;

            try
            {
                DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleDescription, null);
                DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleName, null);
                DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleId, null);
                DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiParentRole, null);

                IList<ValidationError> errors;

                if (!Model.Validate(out errors))
                {
                    if (errors != null)
                    {
                        foreach (var error in errors)
                        {
                            switch (error.InvalidValue)
                            {
                                case "Description":
                                    DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleDescription, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                                    break;
                                case "RoleName":
                                    DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleName, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                                    break;
                                case "RoleId":
                                    DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiRoleId, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                                    break;
                                case "ParentRole":
                                    DevExpress.Xpf.Editors.Helpers.BaseEditHelper.SetValidationError(uiParentRole, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                                    break;
                            }
                        }
                    }

                    result = false;
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.LogError("", e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The row index is used for both RoleEdit.Permissions and AvailablePermissions, so the two
        /// lists must list the same permissions in the same order. On get, a value is supplied only
        /// for cells that are editable, so locked cells keep no value. On set, the edited value is
        /// parsed as a bool.
        /// </summary>
        private void uiPermissionsGrid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            PermissionInfo index = (PermissionInfo)Model.RoleEdit.Permissions[e.ListSourceRowIndex];

            if (e.Column.Tag != null)
            {
                // The tag's ToString gives the flag name, for example "Read", which Enum.Parse
                // turns back into AccessControl.Read.
                AccessControl ctype = (LORRIVEX.Framework.Authorization.Entities.AccessControl)Enum.Parse(typeof(LORRIVEX.Framework.Authorization.Entities.AccessControl), e.Column.Tag.ToString());

                if (e.IsGetData && Model.AvailablePermissions[e.ListSourceRowIndex] != null && !CannotEditCellValue(Model.AvailablePermissions[e.ListSourceRowIndex], e.Column))
                {
                    e.Value = Model.RoleEdit.Role.GetPermissionLevel(Model.AvailablePermissions, index.UniquePermissionId, ctype);
                }
                if (e.IsSetData)
                {
                    Model.RoleEdit.Role.SetPermissionLevel(Model.AvailablePermissions, index.UniquePermissionId, ctype, bool.Parse(e.Value.ToString()));
                }
            }
        }

        /// <summary>
        /// Execution-type permissions lock the Read, Create, Update and Delete columns, and all
        /// other permissions lock Execute. Grant is in neither list and goes on to the parent
        /// check. The allowed set starts as all six flags and, if the parent role has this
        /// permission, narrows to the parent's level. For example, with a parent level of
        /// Read|Update, the Delete column gives (Read|Update)&amp;Delete = 0, which is not Delete,
        /// so the cell is locked. A null permission or an untagged column stays editable.
        /// </summary>
        private bool CannotEditCellValue(PermissionInfo permission, DevExpress.Xpf.Grid.GridColumn column)
        {
            bool canNotEditCellValue = false;

            AccessControl accessControl = AccessControl.Grant | AccessControl.Read | AccessControl.Delete | AccessControl.Update | AccessControl.Create | AccessControl.Execute;

            if (permission != null)
            {
                if ((column == colExecute && !permission.ExecutionPermission) ||
                    ((column == colRead ||
                    column == colCreate ||
                    column == colUpdate ||
                    column == colDelete) &&
                      permission.ExecutionPermission))
                {
                    canNotEditCellValue = true;
                }
                else if (permission != null && column.Tag != null)
                {
                    // Without a loaded role there is nothing to check against, so every tagged
                    // cell is locked.
                    if (Model == null || Model.RoleEdit == null || Model.RoleEdit.Role == null)
                    {
                        canNotEditCellValue = true;
                    }
                    else
                    {
                        if (Model.RoleEdit.Role.ParentRole != null && Model.RoleEdit.Role.ParentRole.HasPermission(permission))
                        {
                            accessControl = Model.RoleEdit.Role.ParentRole.GetPermissionLevel(Model.AvailablePermissions, permission.UniquePermissionId);
                        }
                        if ((accessControl & ((AccessControl)column.Tag)) != (AccessControl)column.Tag)
                        {
                            canNotEditCellValue = true;
                        }
                    }
                }
            }

            return canNotEditCellValue;
        }

        private void RoleEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateRole();
        }

        /// <summary>
        /// Applies the same lock rule to editing that CustomUnboundColumnData applies to display,
        /// so a locked cell can neither show nor take a value.
        /// </summary>
        private void uiPermissionsGridView_ShowingEditor(object sender, DevExpress.Xpf.Grid.ShowingEditorEventArgs e)
        {
            PermissionInfo permission = uiPermissionsGrid.GetFocusedRow() as PermissionInfo;

            if (permission != null && CannotEditCellValue(permission, uiPermissionsGrid.CurrentColumn as DevExpress.Xpf.Grid.GridColumn))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Detaches itself before closing, so each editor commits after its first value change and
        /// the handler does not stay attached.
        /// </summary>
        private void ActiveEditor_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            uiPermissionsGridView.ActiveEditor.EditValueChanged -= this.ActiveEditor_EditValueChanged;

            uiPermissionsGridView.CloseEditor();
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription even if ShownEditor fires again
        /// for the same editor.
        /// </summary>
        private void uiPermissionsGridView_ShownEditor(object sender, DevExpress.Xpf.Grid.EditorEventArgs e)
        {
            if (uiPermissionsGridView.ActiveEditor != null)
            {
                uiPermissionsGridView.ActiveEditor.EditValueChanged -= ActiveEditor_EditValueChanged;
                uiPermissionsGridView.ActiveEditor.EditValueChanged += ActiveEditor_EditValueChanged;
            }
        }

        /// <summary>
        /// Chooses the action by the button's Name. Save closes only when validation passes and
        /// Model.Save returns true; otherwise the editor stays open with its error markers shown.
        /// Cancel closes with false and does not save.
        /// </summary>
        private void MainBarItem_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            switch ((sender as DevExpress.Xpf.Bars.BarButtonItem).Name)
            {
                case "mniSaveRole":
                    {
                        if (UserInputValid() && Model.Save())
                        {
                            DialogResult = true;
                            OnEditorCloseRequested();
                        }
                        break;
                    }

                case "mniCancelRole":
                    {
                        DialogResult = false;
                        OnEditorCloseRequested();
                        break;
                    }
            }
        }

        /// <summary>
        /// RefreshData re-reads every unbound cell, so CannotEditCellValue is checked again against
        /// the newly chosen parent role's levels.
        /// </summary>
        private void uiParentRole_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            this.uiPermissionsGrid.RefreshData();
        }
    }
}
