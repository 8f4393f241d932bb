namespace LORRIVEX.Framework.UI.WPF.Helpers
{
    using System.Windows;

    /// <summary>
    /// Finds and sets the windows controls belong to.
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// Finds the window that hosts the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The window, or null.</returns>
        public static Window FindParentWindow(this DependencyObject element)
        {
            return Window.GetWindow(element);
        }

        /// <summary>
        /// Makes the window that hosts the element the owner of the window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="parent">The element.</param>
        public static void SetParent(this Window window, DependencyObject parent)
        {
            window.Owner = parent.FindParentWindow();
        }
    }
}
