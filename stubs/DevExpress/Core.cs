// Stand-in for the DevExpress WPF core controls (not the real library): only the types and
// members LORRIVEX.Framework.UI.WPF uses, each mapped onto the nearest WPF control.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Utils
{
    /// <summary>
    /// A boolean with a default state.
    /// </summary>
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.Xpf.Core
{
    using DevExpress.Utils;

    /// <summary>
    /// Window stand-in.
    /// </summary>
    public class DXWindow : Window
    {
    }

    /// <summary>
    /// Message box stand-in: shows the WPF message box.
    /// </summary>
    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }

    /// <summary>
    /// Tab item stand-in with a glyph and the right to be hidden.
    /// </summary>
    public class DXTabItem : TabItem
    {
        public ImageSource Glyph { get; set; }

        public DefaultBoolean AllowHide { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>
    /// Arguments of <see cref="DXTabControl.TabHiding"/>.
    /// </summary>
    public class TabControlTabHidingEventArgs : CancelEventArgs
    {
        public TabControlTabHidingEventArgs(int tabIndex)
        {
            TabIndex = tabIndex;
        }

        public int TabIndex { get; }
    }

    public delegate void TabControlTabHidingEventHandler(object sender, TabControlTabHidingEventArgs e);

    /// <summary>
    /// Tab control stand-in: a middle click on a tab that may be hidden raises TabHiding and
    /// removes it.
    /// </summary>
    public class DXTabControl : TabControl
    {
        public event TabControlTabHidingEventHandler TabHiding;

        public DXTabItem SelectedContainer
        {
            get { return SelectedItem as DXTabItem; }
            set { SelectedItem = value; }
        }

        public DXTabItem GetTabItem(int index)
        {
            return Items[index] as DXTabItem;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            var item = ItemsControl.ContainerFromElement(this, e.OriginalSource as DependencyObject) as DXTabItem;
            if (e.ChangedButton == MouseButton.Middle && item != null && item.AllowHide != DefaultBoolean.False)
            {
                var args = new TabControlTabHidingEventArgs(Items.IndexOf(item));
                TabHiding?.Invoke(this, args);
                if (!args.Cancel)
                {
                    Items.Remove(item);
                }
            }
        }
    }
}
