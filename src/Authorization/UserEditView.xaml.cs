/*
 * Dialog window that hosts a UserEditControl built from the IUserEditViewModel. The control is
 * placed in a grid. When the control raises EditorCloseRequested, the window copies the control's
 * DialogResult and closes. The Closing handler copies that result again, or sets false if no
 * control exists. A close by any other route therefore still leaves a defined result.
 */
using System;
using System.Windows;
using System.ComponentModel;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    public partial class UserEditView : ViewBase
    {
        private IUserEditViewModel MyViewModel
        {
            get { return ViewModel as IUserEditViewModel; }
        }

        private UserEditControl _control;

        public UserEditView(IUserEditViewModel viewModel)
            : base()
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            InitializeComponent();
            ViewModel = viewModel;

            // This must follow the ViewModel assignment, because InitializeControl reads
            // MyViewModel to build the control.
            InitializeControl();

        }

        private void InitializeControl()
        {
            // The grid is emptied first so that it holds only this one control.
            uiUserEditGrid.Children.Clear();

            _control = new UserEditControl(MyViewModel);
            _control.EditorCloseRequested += new EventHandler(_control_EditorCloseRequested);
            uiUserEditGrid.Children.Add(_control);
        }

        void _control_EditorCloseRequested(object sender, EventArgs e)
        {
            DialogResult = _control.DialogResult;
            Close(); 
        }

        private void UserEditView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        private void UserEditView_Closing(object sender, CancelEventArgs e)
        {
            if (_control!=null)
            {
                // This also runs after the close-request handler has called Close, so the same
                // value is set a second time.
                DialogResult = _control.DialogResult;
            }
            else
            {
                // False is the fallback result when the control was never created.
                DialogResult = false;
            }           
        }
    }
}
