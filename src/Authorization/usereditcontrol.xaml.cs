/*
 * A WPF editor for one user account: its name, display name, id, role, password, card UID and a
 * grid of per-application permissions. The constructor binds the control to an IUserEditViewModel
 * and calls UpdateUser, which enables or hides editors according to who is editing whom;
 * UpdateUser runs again whenever the model raises UserChanged. Grid cells are unbound: they read
 * and write permission levels on the edited user. CannotEditCellValue decides per cell, from the
 * current user's role, whether a level may be changed. Saving validates through the model, marks
 * the failing editors, and reports the result through DialogResult and EditorCloseRequested.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.Grid;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using LORRIVEX.Logging;
using LORRIVEX.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LORRIVEX.Framework.Authorization.UI.ViewModels.Helper;
using ValidationError = LORRIVEX.Framework.Authorization.UI.ViewModels.Helper.ValidationError;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
   public partial class UserEditControl : UserControlBase
   {

      /// <summary>
      /// Raised after a successful save or on cancel; DialogResult is set just before, so a handler
      /// can read true or false.
      /// </summary>
      public event EventHandler EditorCloseRequested;
      /// <summary>
      /// Stays null from construction until a save succeeds (true) or the user cancels (false).
      /// </summary>
      public bool? DialogResult { get; protected set; }
     
     /// <summary>
     /// Set once in the constructor, which also makes it the DataContext for bindings.
     /// </summary>
     protected IUserEditViewModel Model { get; private set; }

     /// <summary>
     /// The getter returns an empty string when there is no edited user or role. The setter assigns
     /// a role only when exactly one role has the given name; no match or several matches clear the
     /// role to null. For example, two roles both named "Admin" leave the user with no role.
     /// </summary>
     public string UserRole
     {
         get
         {
              string retVal = String.Empty;
              if(Model.UserEdit.User != null && Model.UserEdit.User.Role != null)
              {
                  retVal = Model.UserEdit.User.Role.RoleName;
              }
              return retVal;
         }
         set
         {
             if (Model.UserEdit.Roles.Where(x => x.RoleName == value).Count() == 1)
             {
                 Model.UserEdit.User.Role = Model.UserEdit.Roles.Where(x => x.RoleName == value).Single();
             }
             else
             {
                 Model.UserEdit.User.Role = null;
             }
         }
     }

      public UserEditControl(IUserEditViewModel model)
      {
         UserHeaderTextConverter.Model = model;
         CellPermissionBackgroundConverter.Model = model;

         if (model == null)
            throw new ArgumentNullException("model");

         // The column fields tagged below come from the generated InitializeComponent, so it must
         // run before they are used.
         this.InitializeComponent();

         Model = model;
         Model.UserChanged += this.Model_UserChanged;

         this.DataContext = Model;

         // Each permission column carries its AccessControl flag in Tag. Later code reads it back
         // with Enum.Parse(Tag.ToString()), and any column without a Tag is treated as not a
         // permission column.
         this.colUpdate.Tag = AccessControl.Update;
         this.colCreate.Tag = AccessControl.Create;
         this.colExecute.Tag = AccessControl.Execute;
         this.colRead.Tag = AccessControl.Read;
         this.colDelete.Tag = AccessControl.Delete;
         DialogResult = null;
         // UserChanged is subscribed before this first refresh, so later model changes are also
         // shown.
         UpdateUser();
      }

      protected virtual void OnEditorCloseRequested()
      {
         if (EditorCloseRequested != null)
            EditorCloseRequested(this, EventArgs.Empty);
      }

     #region Private Members

     /// <summary>
     /// Computes four access flags and applies them to the editors; if UserEdit is null, nothing
     /// changes. Any exception is logged, and the controls keep their previous state.
     /// </summary>
     private void UpdateUser()
     {
         bool readWriteAccess = false;
         bool readOnlyAccess = false;
         bool roleEditAccess = false;
         bool changedUserEditAccess = false;
        
         try
         {
             if (Model.UserEdit != null)
             {
                 uiCardUidLabel.Visibility = Model.AllowCardReaderLogin ? Visibility.Visible : Visibility.Collapsed;
                 uiCardUidGrid.Visibility = Model.AllowCardReaderLogin ? Visibility.Visible : Visibility.Collapsed;

               uiPermissionsGrid.ItemsSource = Model.UserEdit.Permissions;

               // Role editing is allowed when the edited user has no role. Otherwise it needs a
               // current user whose role the edited user's role IsChildOf.
               roleEditAccess = Model.UserEdit.User.Role != null ? ((Model.CurrentUser != null ) && Model.UserEdit.User.Role.IsChildOf(Model.CurrentUser.Role)) : true;
               // True only when editing your own account.
               readOnlyAccess = ((Model.CurrentUser != null) && (Model.UserEdit.User.UserId == Model.CurrentUser.UserId)) ? true : false;
               readWriteAccess = ((Model.UserEdit.User.UserId != Model.SystemUserId) && !Model.UserEdit.IsSameRole) && roleEditAccess;
               // This equals readWriteAccess or self-editing. For example, a user editing
               // themselves gets name, role, id and permissions disabled, but password, card and
               // password generation enabled.
               changedUserEditAccess = (((Model.UserEdit.User.UserId != Model.SystemUserId) && !Model.UserEdit.IsSameRole) && roleEditAccess) || readOnlyAccess;

               uiUserName.IsEnabled = readWriteAccess;
               uiRole.IsEnabled = readWriteAccess;
               uiDisplayName.IsEnabled = readWriteAccess;
               uiPermissionsGrid.IsEnabled = readWriteAccess;
               uiUserId.IsEnabled = readWriteAccess;

               uiCardUid.IsEnabled = changedUserEditAccess ;
               uiReadCard.IsEnabled = changedUserEditAccess ;
               uiPassword.IsEnabled = changedUserEditAccess ;
               uiPasswordRepeat.IsEnabled = changedUserEditAccess ;
               uiCreatePassword.IsEnabled = changedUserEditAccess;

               // Groups by application and expands every group;
               // uiPermissionsGrid_GroupRowCollapsing keeps them open afterwards.
               this.uiPermissionsGrid.GroupBy(this.colApplication, false);
               this.uiPermissionsGrid.ExpandAllGroups();

               // When there are no permissions, the info text replaces the grid. Hidden, unlike
               // Collapsed, keeps the layout space.
               if (Model.UserEdit.Permissions == null || Model.UserEdit.Permissions.Count == 0)
               {
                   uiInfo.Text = LocalizableStrings.authorization_nograntingpermission;
                   this.uiInfoIcon.Visibility = Visibility.Visible;
                   this.uiInfo.Visibility = Visibility.Visible;
                   this.uiPermissionsGrid.Visibility = Visibility.Hidden;
                   this.uiPermissionsLabel.Visibility = Visibility.Hidden;
                   this.uiExpliciteIcon.Visibility = Visibility.Hidden;
                   this.uiExplicite.Visibility = Visibility.Hidden;
                   
               }
               else
               {
                   this.uiInfoIcon.Visibility = Visibility.Hidden;
                   this.uiInfo.Visibility = Visibility.Hidden;
                   this.uiPermissionsGrid.Visibility = Visibility.Visible;
                   this.uiPermissionsLabel.Visibility = Visibility.Visible;
                   this.uiExpliciteIcon.Visibility = Visibility.Visible;
                   this.uiExplicite.Visibility = Visibility.Visible;
               }
             }
         }
         catch (Exception ex)
         {
            ApplicationLogger.LogError("", ex);
         }
      }
      #endregion

      #region Event Handlers
      /// <summary>
      /// UserChanged may arrive on another thread. The handler then re-enters itself synchronously
      /// on the UI thread through Dispatcher.Invoke, so UpdateUser only touches controls from that
      /// thread.
      /// </summary>
      void Model_UserChanged(object sender, EventArgs e)
      {
         if (!this.CheckAccess())
         {
            this.Dispatcher.Invoke(new Action(()=> { this.Model_UserChanged(sender, e); }));
            return;
         }
         this.UpdateUser();
      }

      private void uiCreatePassword_Click(Object sender, RoutedEventArgs e)
      {
         try
            {
            // Creates a 12-character password from lower case letters, upper case letters and
            // digits.
            string strEntry = new StrongPasswordGenerator(StrongPasswordGenerator.CharacterClass.LowerCase | StrongPasswordGenerator.CharacterClass.UpperCase | StrongPasswordGenerator.CharacterClass.Digits).Generate(12);
            Model.UserEdit.Password = strEntry;
            // Copies the password into the repeat field, so a match check between the two passes.
            Model.UserEdit.PasswordRepeated = Model.UserEdit.Password;

            uiShowGenerated.EditValue = Model.UserEdit.Password;
            // Shows the generated text in place of the password box until
            // uiShowGenerated_LostFocus swaps them back.
            uiPassword.Visibility = Visibility.Hidden;
            uiShowGenerated.Visibility = Visibility.Visible;
            uiShowGenerated.Focus();
         }
         catch (Exception ex)
         {
            ApplicationLogger.LogError("", ex);
         }
      }

      private bool UserInputValid()
      {
         bool inputValid = true;

         try
         {

            // Clears all seven editors' errors first, so errors from an earlier attempt do not
            // remain.
            BaseEditHelper.SetValidationError(this.uiDisplayName, null);
            BaseEditHelper.SetValidationError(this.uiUserName, null);
            BaseEditHelper.SetValidationError(this.uiPassword, null);
            BaseEditHelper.SetValidationError(this.uiPasswordRepeat, null);
            BaseEditHelper.SetValidationError(this.uiCardUid, null);
            BaseEditHelper.SetValidationError(this.uiUserId, null);
            BaseEditHelper.SetValidationError(this.uiRole, null);

            IList<ValidationError> lstInvalidEntries;
            if (!Model.Validate(out lstInvalidEntries))
            {
               if (lstInvalidEntries != null)
               {
                  foreach (ValidationError error in lstInvalidEntries)
                  {
                     // InvalidValue holds the model property name that maps to an editor. Names
                     // not listed mark no editor but still make the result false.
                     switch (error.InvalidValue)
                     {
                        case "DisplayName":
                           BaseEditHelper.SetValidationError(this.uiDisplayName, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "UserName":
                           BaseEditHelper.SetValidationError(this.uiUserName, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "Password":
                           BaseEditHelper.SetValidationError(this.uiPassword, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "PasswordRepeated":
                           BaseEditHelper.SetValidationError(this.uiPasswordRepeat, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "CardUID":
                           BaseEditHelper.SetValidationError(this.uiCardUid, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "UserId":
                           BaseEditHelper.SetValidationError(this.uiUserId, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                        case "UserRole":
                           BaseEditHelper.SetValidationError(this.uiRole, new DevExpress.Xpf.Editors.Validation.BaseValidationError(error.ErrorDescription));
                           break;
                     }
                  }
               }
               inputValid = false;
            }
         }
         catch (Exception ex)
         {
            ApplicationLogger.LogError("", ex);
            // A failure during validation counts as invalid input, so save does not proceed.
            inputValid = false;
         }

         return inputValid;

      }

      /// <summary>
      /// Supplies and stores the values of unbound permission columns. The row comes from
      /// UserEdit.Permissions, and AvailablePermissions is read with the same ListSourceRowIndex,
      /// so the two lists are taken as aligned by position.
      /// </summary>
      private void uiPermissionsGrid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
      {
         PermissionInfo permission;
         LightweightCellEditor cellEditor = null;
         permission = Model.UserEdit.Permissions[e.ListSourceRowIndex];

         if (e.Column.Tag != null)
         {
            AccessControl aC = (AccessControl)Enum.Parse(typeof(AccessControl), e.Column.Tag.ToString());

            // Values are supplied only for cells that can be edited; a locked cell receives no
            // value here.
            if (e.IsGetData && Model.AvailablePermissions[e.ListSourceRowIndex] != null && !CannotEditCellValue(Model.AvailablePermissions[e.ListSourceRowIndex], e.Column))
            {
               bool hasGrantPermission;
               e.Value = Model.UserEdit.User.GetPermissionLevel(Model.AvailablePermissions, permission.UniquePermissionId, aC, out hasGrantPermission);

               int rowHandle;            
               // When the level carries no grant permission, the cell gets a highlight brush;
               // otherwise its background is reset.
               if (!hasGrantPermission)
               {
                 rowHandle =this.uiPermissionsGrid.GetRowHandleByListIndex(e.ListSourceRowIndex);
                 // The cast yields null when no LightweightCellEditor is found for the cell, and
                 // then no brush is applied.
                 cellEditor = this.uiPermissionsGridView.GetCellElementByRowHandleAndColumn(rowHandle, e.Column) as LightweightCellEditor; 
                  
                 if (cellEditor != null)
                  cellEditor.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF0E68C"));
               }
               else
               {
                 rowHandle = this.uiPermissionsGrid.GetRowHandleByListIndex(e.ListSourceRowIndex);
                 cellEditor = this.uiPermissionsGridView.GetCellElementByRowHandleAndColumn(rowHandle, e.Column) as LightweightCellEditor; 
                  
                 if (cellEditor != null)
                  cellEditor.Background = null;
               }
              
            }
            if (e.IsSetData)
            {
               // The written value is parsed as a bool, so the column edits carry true or false.
               Model.UserEdit.User.SetPermissionLevel(Model.AvailablePermissions, permission.UniquePermissionId, aC, bool.Parse(e.Value.ToString()));
            }
         }
      }

      /// <summary>
      /// Returns true when a cell must stay read-only; a null permission or an untagged column
      /// returns false.
      /// </summary>
      private bool CannotEditCellValue(PermissionInfo permission, GridColumn column)
      {
         bool retVal = false;
         // This default covers every column except Execute. It is used when the current role lacks
         // this permission, so in that case the CRUD columns stay open and Execute is locked.
         AccessControl granterRights = AccessControl.Read | AccessControl.Update | AccessControl.Create | AccessControl.Grant | AccessControl.Delete;

         if (permission != null)
         {
            // if the permission is an execute permission
            if ((column == colExecute && !permission.ExecutionPermission) ||((column == colRead || column == colCreate || column == colUpdate || column == colDelete) && permission.ExecutionPermission))
            {
               // An Execute cell on a non-execution permission, or a Read/Create/Update/Delete
               // cell on an execution permission, is always locked.
               retVal = true;
            }
            else if (permission != null && column.Tag != null)
            {
              
               if ( Model == null || Model.CurrentUser == null || Model.CurrentUser.Role == null)
               {
                  // With no current user or role, nothing can be granted, so every tagged cell is
                  // locked.
                  retVal = true;
               }
               else
               {

                  if (Model.CurrentUser.Role != null && Model.CurrentUser.Role.HasPermission(permission))
                     granterRights = Model.CurrentUser.Role.GetPermissionLevel(Model.AvailablePermissions, permission.UniquePermissionId);

                  AccessControl aCColumn = (AccessControl)Enum.Parse(typeof(AccessControl), column.Tag.ToString());

                  // The column's flag must be fully contained in the granter's rights. For
                  // example, a role holding Read|Update for this permission locks the Create and
                  // Delete cells.
                  if ((granterRights & aCColumn) != aCColumn)
                  {
                     retVal = true;
                  }
               }
            }
         }

         return retVal;
      }

      private void MainBarItem_Click(object sender, ItemClickEventArgs e)
      {
         // Dispatches by the BarButtonItem's Name. The control closes on save only when validation
         // and Model.Save both succeed; otherwise it stays open.
         switch ((sender as BarButtonItem).Name)
         {
            case "mniSaveUser":
               try
               {
                  if (UserInputValid() && Model.Save())
                  {
                     this.DialogResult = true;
                     this.OnEditorCloseRequested();
                  }
               }
               catch (Exception ex)
               {
                  ApplicationLogger.LogError("", ex);
               }
               break;

            case "mniCancelUser":
               // Cancel closes without validating.
               this.DialogResult = false;
               this.OnEditorCloseRequested();
               break;
         }
      }

      private void uiRole_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
      {
         // A role change can alter levels and editability, so unbound cells are read again.
         uiPermissionsGrid.RefreshData();
      }

      private void uiPermissionsView_MouseDown(object sender, System.Windows.Input.MouseEventArgs e)
      {   
         TableViewHitInfo hitInfo = this.uiPermissionsGridView.CalcHitInfo(e.OriginalSource as DependencyObject);
         // Acts only on a right click over a tagged permission cell of a real PermissionInfo row;
         // Int32.MinValue is taken as no row.
         if ((hitInfo.RowHandle != Int32.MinValue && hitInfo.Column != null && hitInfo.Column.Tag != null) && e.RightButton == MouseButtonState.Pressed && uiPermissionsGrid.GetRow(hitInfo.RowHandle) is PermissionInfo permission)
         {
            //restliche Permissions löschen
             AccessControl ac = ((AccessControl)Enum.Parse(typeof(AccessControl), hitInfo.Column.Tag.ToString()));
             // Clears the user's level for this column. It is then read back only to recolour the
             // cell the same way as the unbound-data handler.
             Model.UserEdit.User.ClearPermissionLevel(permission.UniquePermissionId, ac);
           
               bool hasGrantPermission;
               Model.UserEdit.User.GetPermissionLevel(Model.AvailablePermissions, permission.UniquePermissionId, ac, out hasGrantPermission);
               if (!hasGrantPermission)
               {
                  LightweightCellEditor le =  this.uiPermissionsGridView.GetCellElementByRowHandleAndColumn(hitInfo.RowHandle, hitInfo.Column) as LightweightCellEditor; ;
                 
                  if (le != null)
                   le.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF0E68C"));
               }
               else
               {
                  LightweightCellEditor le = this.uiPermissionsGridView.GetCellElementByRowHandleAndColumn(hitInfo.RowHandle, hitInfo.Column) as LightweightCellEditor; ;
                 
                  if (le != null)
                   le.Background = null;
               }
            uiPermissionsGrid.RefreshData();
         }

      }

      private void uiReadCard_Click(object sender, RoutedEventArgs e)
      {
         Model.GetCardUid();
      }

      private void uiPermissionsGridView_ShowingEditor(object sender, ShowingEditorEventArgs e)
      {
         PermissionInfo permission = uiPermissionsGrid.GetFocusedRow() as PermissionInfo;
         // A second gate besides the unbound-data check, so a locked cell cannot open an editor
         // even when focused.
         if (permission != null && CannotEditCellValue(permission, uiPermissionsGrid.CurrentColumn as GridColumn))
         {
            e.Cancel = true;
         }
      }

      /// <summary>
      /// Unsubscribes itself, then closes the editor on the first value change so it is applied at
      /// once through the unbound set path. The row refresh then recomputes its values and colours.
      /// </summary>
      void ActiveEditor_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
      {
         uiPermissionsGridView.ActiveEditor.EditValueChanged -= new DevExpress.Xpf.Editors.EditValueChangedEventHandler(ActiveEditor_EditValueChanged);
         uiPermissionsGridView.CloseEditor();
         uiPermissionsGrid.RefreshRow(uiPermissionsGridView.FocusedRowHandle);
      }

      private void uiPermissionsGridView_ShownEditor(object sender, EditorEventArgs e)
      {
         if (uiPermissionsGridView.ActiveEditor != null)
         {
            // Removing before adding keeps at most one subscription on the active editor.
            uiPermissionsGridView.ActiveEditor.EditValueChanged -= new DevExpress.Xpf.Editors.EditValueChangedEventHandler(ActiveEditor_EditValueChanged);
            uiPermissionsGridView.ActiveEditor.EditValueChanged += new DevExpress.Xpf.Editors.EditValueChangedEventHandler(ActiveEditor_EditValueChanged);
         }
      }

      private void uiShowGenerated_LostFocus(object sender, RoutedEventArgs e)
      {
         // Reacts only when the lost-focus event came from an inner element; it then hides the
         // generated password, clears its text and restores the password box.
         if (e.OriginalSource != e.Source)
         {
            uiPassword.Visibility = Visibility.Visible;
            uiShowGenerated.Visibility = Visibility.Hidden;
            uiShowGenerated.Text = String.Empty;
         }
      }

      private void uiPermissionsGrid_GroupRowCollapsing(object sender, RowAllowEventArgs e)
      {
         // Blocks every collapse, so all groups stay expanded.
         e.Allow = false;
         e.Handled = true;
      }

      private void uiUserName_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
      {
         // The display name follows the user name only while the two are equal. For example, with
         // both "jdoe", typing "jdoe2" updates the display name; a display name of "John" is left
         // alone.
         if (Equals(uiDisplayName.EditValue, e.OldValue))
         {
            uiDisplayName.EditValue = e.NewValue;
         }
      }
      #endregion
   }
}
