// Stand-in for the DevExpress WPF bars (not the real library): only the types and members
// LORRIVEX.Framework.UI.WPF uses. Bars are tool bars docked above the manager's content.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    public enum BarContainerType
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Where a bar is docked.
    /// </summary>
    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; }
    }

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// A bar item: a toggle button that raises ItemClick, with a bindable IsVisible.
    /// </summary>
    public class BarItem : ToggleButton
    {
        public static new readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(BarItem),
            new PropertyMetadata(true, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public event ItemClickEventHandler ItemClick;

        public new bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    /// <summary>
    /// A button item: it does not stay pressed.
    /// </summary>
    public class BarButtonItem : BarItem
    {
        protected override void OnToggle()
        {
        }
    }

    /// <summary>
    /// A check item: IsChecked toggles on each click.
    /// </summary>
    public class BarCheckItem : BarItem
    {
    }

    /// <summary>
    /// An item holding a numeric editor: a labelled text box whose whole number is the EditValue.
    /// </summary>
    public class BarEditItem : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BarEditItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValuePropertyChanged));

        private readonly TextBox _box = new TextBox { MinWidth = 40 };

        public BarEditItem()
        {
            _box.TextChanged += (s, e) =>
            {
                if (int.TryParse(_box.Text, out var value))
                {
                    EditValue = value;
                }
            };
        }

        public event RoutedEventHandler EditValueChanged;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (!(newContent is StackPanel))
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(new TextBlock { Text = Convert.ToString(newContent) });
                panel.Children.Add(_box);
                Content = panel;
            }
        }

        private static void OnEditValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BarEditItem)d;
            if (item._box.Text != Convert.ToString(e.NewValue))
            {
                item._box.Text = Convert.ToString(e.NewValue);
            }

            item.EditValueChanged?.Invoke(item, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// A tool bar.
    /// </summary>
    public class Bar : ToolBar
    {
        public string Caption { get; set; }

        public bool IsMainMenu { get; set; }

        public bool UseWholeRow { get; set; }

        public BarDockInfo DockInfo { get; set; }
    }

    /// <summary>
    /// A context menu that raises Opening before it opens.
    /// </summary>
    public class PopupMenu : ContextMenu
    {
        public event CancelEventHandler Opening;

        protected override void OnOpened(RoutedEventArgs e)
        {
            var args = new CancelEventArgs();
            Opening?.Invoke(this, args);
            IsOpen = !args.Cancel;
            base.OnOpened(e);
        }
    }

    /// <summary>
    /// Docks its bars at the top and fills the rest with its content.
    /// </summary>
    [ContentProperty("Content")]
    public class BarManager : DockPanel
    {
        private UIElement _content;

        public BarManager()
        {
            Bars.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (Bar bar in e.NewItems)
                    {
                        SetDock(bar, Dock.Top);
                        Children.Insert(Bars.IndexOf(bar), bar);
                    }
                }
            };
        }

        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();

        public bool CreateStandardLayout { get; set; }

        public UIElement Content
        {
            get
            {
                return _content;
            }

            set
            {
                Children.Remove(_content);
                _content = value;
                Children.Add(value);
            }
        }
    }
}
