namespace LORRIVEX.Framework.UI.WPF
{
    using DevExpress.Xpf.Core;

    /// <summary>
    /// Base of the framework's windows: holds the view model the derived view works on.
    /// </summary>
    public class ViewBase : DXWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewBase"/> class.
        /// </summary>
        public ViewBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewBase"/> class.
        /// </summary>
        /// <param name="model">The view model.</param>
        public ViewBase(object model)
        {
            ViewModel = model;
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public object ViewModel { get; set; }
    }

    /// <summary>
    /// Base of the framework's editor controls.
    /// </summary>
    public class UserControlBase : System.Windows.Controls.UserControl
    {
    }
}
