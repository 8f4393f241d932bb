namespace LORRIVEX.Framework.UI.WPF.Controls
{
    using DevExpress.Xpf.PropertyGrid;

    /// <summary>
    /// A property grid that can commit all its open editors.
    /// </summary>
    public class PropertyGridControlEx : PropertyGridControl
    {
        /// <summary>
        /// Commits the values of all open editors to the shown object.
        /// </summary>
        public void CloseAllEditors()
        {
            CommitEditors();
        }
    }
}
