namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
    using LORRIVEX.Framework.UI.WPF.Helpers;
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Dialog to edit a role.
    /// </summary>
    public partial class RoleEditView : ViewBase
    {
        /// <summary>
        /// The control instance for easy access.
        /// </summary>
        private RoleEditControl _control;

        /// <summary>
        /// Gets the view model instance.
        /// </summary>
        private IRoleEditViewModel MyViewModel
        {
            // This is null when ViewModel holds a different type.
            get { return this.ViewModel as IRoleEditViewModel; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleEditView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model instance.</param>
        public RoleEditView(IRoleEditViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.InitializeComponent();

            // This must be set before InitializeControl, which builds the control from
            // MyViewModel.
            this.ViewModel = viewModel;

            this.InitializeControl();
        }

        /// <summary>
        /// Initializes the user control.
        /// </summary>
        private void InitializeControl()
        {
            // Clearing first guarantees the grid hosts exactly one editor control.
            this.uiRoleEditGrid.Children.Clear();

            this._control = new RoleEditControl(this.MyViewModel);
            // The control decides when the dialog ends. The window only mirrors its result.
            this._control.EditorCloseRequested += this._control_EditorCloseRequested;

            this.uiRoleEditGrid.Children.Add(this._control);
        }

        /// <summary>
        /// Event, fired when the editor asks for close.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments.</param>
        private void _control_EditorCloseRequested(object sender, EventArgs e)
        {
            // The window must be opened with ShowDialog, because WPF throws when DialogResult is
            // set on a non-modal window.
            this.DialogResult = _control.DialogResult;
            this.Close();
        }

        /// <summary>
        /// Window closing event, cross check with the control.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Cancel event arguments.</param>
        private void RoleEditView_Closing(object sender, CancelEventArgs e)
        {
            // Every close path, including the title bar, reports the control's result.
            if (this._control != null)
            {
                this.DialogResult = _control.DialogResult;
            }
            else
            {
                // Without a control, closing counts as cancelled.
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Window loaded event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Arguments.</param>
        private void RoleEditView_Loaded(object sender, RoutedEventArgs e)
        {
            // ensure that we are not in design mode
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
            }
        }
    }
}
