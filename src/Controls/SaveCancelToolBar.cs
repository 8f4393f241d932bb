namespace LORRIVEX.Framework.UI.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A tool bar with a Save and a Cancel button.
    /// </summary>
    public class SaveCancelToolBar : ToolBar
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveCancelToolBar"/> class.
        /// </summary>
        public SaveCancelToolBar()
        {
            var save = new Button { Content = "Save" };
            save.Click += (s, e) => Save?.Invoke(this, e);
            var cancel = new Button { Content = "Cancel" };
            cancel.Click += (s, e) => Cancel?.Invoke(this, e);
            Items.Add(save);
            Items.Add(cancel);
        }

        /// <summary>
        /// Raised when Save is clicked.
        /// </summary>
        public event RoutedEventHandler Save;

        /// <summary>
        /// Raised when Cancel is clicked.
        /// </summary>
        public event RoutedEventHandler Cancel;
    }
}
