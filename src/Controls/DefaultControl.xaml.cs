/*
 * Builds an editing form at runtime for whatever object is the DataContext, by reflecting over its
 * public properties. A new data context, or setting IsAdvancedView or AcceptTabs, calls
 * GenerateView, which clears the container and rebuilds everything. Each property that has no
 * index parameters and passes HasDisplayName gets one row in a three-column grid: a label in
 * column 0 and an editor in column 2, chosen by the property's type. Editors bind by property name
 * through GetBinding. ICommand properties become buttons, but only in advanced view. When the data
 * context raises PropertyChanged, command states are re-queried on the UI thread.
 */
using LORRIVEX.Framework.UI.ViewModels;
using LORRIVEX.Framework.UI.WPF.Converters;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for DefaultControl.xaml
    /// </summary>
    public partial class DefaultControl : UserControl
    {

        /// <summary>
        /// The handler is attached after InitializeComponent, so the named container exists by the
        /// time GenerateView runs.
        /// </summary>
        public DefaultControl()
        {
            InitializeComponent();
            this.DataContextChanged += DefaultControl_DataContextChanged;

        }

        private bool _acceptTabs = false;

        /// <summary>
        /// Defaults to true, so the command button panel and the collapsible "Properties" expander
        /// are shown unless this is turned off.
        /// </summary>
        private bool _isAdvancedView = true;
        /// <summary>
        /// Every set rebuilds the whole view, even when the value is unchanged.
        /// </summary>
        public bool IsAdvancedView
        {
            get { return _isAdvancedView; }
            set { _isAdvancedView = value;
                GenerateView();
            }
        }

        /// <summary>
        /// Only the TextEdit editors read this value, and only when they are created, so the setter
        /// rebuilds the view to apply it.
        /// </summary>
        public bool AcceptTabs
        {
            get { return _acceptTabs; }
            set { 
                _acceptTabs = value;
                GenerateView();
            }
        }



        private void DefaultControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {


            // Only notifying objects are watched. Without notifications, command states are not
            // refreshed on data changes. The previous object is no longer watched.
            if (e.OldValue is INotifyPropertyChanged)
            {
                (e.OldValue as INotifyPropertyChanged).PropertyChanged -= DataContext_PropertyChanged;
            }

            if (e.NewValue is INotifyPropertyChanged)
            {
                (e.NewValue as INotifyPropertyChanged).PropertyChanged += DataContext_PropertyChanged;
            }

            // The form is rebuilt for the new object. A null context leaves the container empty.
            GenerateView();
        }

        private void GenerateView()
        {
            // All controls from the previous build are discarded, so nothing is kept between
            // builds.
            container.Children.Clear();
            if (this.DataContext != null)
            {
                PropertyInfo[] properties = this.DataContext.GetType().GetProperties();

                Grid grid = new Grid();
                var ex = new Expander();
                StackPanel panel = new StackPanel();
                // Column 0 holds the labels at auto width. SharedSizeGroup "A" only lines widths
                // up with other grids inside an element that sets Grid.IsSharedSizeScope.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Auto,
                    SharedSizeGroup = "A"
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(5)
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition());


                // One row is added per property, including commands and skipped properties. The
                // row counter below only advances for shown properties, so extra rows stay empty.
                // For example, 5 properties with 1 command give 5 rows with 4 used.
                for (int i = 0; i < properties.Count(); i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition());
                }
                // In advanced view the button panel is placed above the expander that holds the
                // grid. Otherwise only the grid is added and commands get no controls.
                if (IsAdvancedView)
                {
                    panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    panel.Margin = new Thickness(0, 20, 0, 0);
                    container.Children.Add(panel);
                    ex.Header = new TextBlock { Text = "Properties", FontWeight = System.Windows.FontWeights.Bold };
                    ex.Content = grid;
                    ex.IsExpanded = true;
                    container.Children.Add(ex);
                }
                else
                {
                    container.Children.Add(grid);
                }
                int row = 0;
                foreach (var prop in properties)
                {
                    // Indexers are skipped because a binding path made from the bare name cannot
                    // address them.
                    if (prop.GetIndexParameters().Count() <= 0)
                    {
                        // The type is matched exactly, so a property declared as a concrete
                        // command class is not treated as a command and falls through to the
                        // display-name check.
                        if (prop.PropertyType == typeof(System.Windows.Input.ICommand))
                        {
                            if (IsAdvancedView)
                            {
                                panel.Children.Add(MakeCommandProperty(prop));
                            }
                        }
                        else if (prop.HasDisplayName())
                        {
                            if (prop.PropertyType == typeof(string))
                            {
                                MakeStringProperty(prop, grid, row);
                            }
                            else if (prop.PropertyType == typeof(int) ||
                                prop.PropertyType == typeof(int?) ||
                                prop.PropertyType == typeof(double) ||
                                prop.PropertyType == typeof(double?) ||
                                prop.PropertyType == typeof(decimal) ||
                                prop.PropertyType == typeof(decimal?) ||
                                prop.PropertyType == typeof(float) ||
                                prop.PropertyType == typeof(float?))
                            {
                                MakeNumberProperty(prop, grid, row);
                            }
                            else if (prop.PropertyType == typeof(bool))
                            {
                                MakeBoolProperty(prop, grid, row);
                            }
                            else if (prop.PropertyType == typeof(Encoding))
                            {
                                MakeEncodingProperty(prop, grid, row);
                            }
                            else
                            {
                                // Any other type, such as char, bool? or DateTime, gets a text
                                // editor. MakeStringProperty makes it read-only unless the type is
                                // string or char.
                                MakeStringProperty(prop, grid, row);
                            }
                            // Advances only when a row was filled, so shown properties sit in
                            // consecutive rows.
                            row++;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A writable Encoding gets a combo box of seven fixed encodings, shown by EncodingName. No
        /// SelectedValuePath is set, so the selection is the Encoding item itself and matches only
        /// if the source value equals one of these items. A read-only Encoding is shown as text.
        /// </summary>
        private void MakeEncodingProperty(PropertyInfo prop, Grid grid, int row)
        {
            if (prop.CanWrite)
            {
                var cb = new ComboBox();
                cb.Items.Add(Encoding.GetEncoding(1252));
                cb.Items.Add(Encoding.ASCII);
                cb.Items.Add(Encoding.UTF7);
                cb.Items.Add(Encoding.UTF8);
                cb.Items.Add(Encoding.UTF32);
                cb.Items.Add(Encoding.Unicode);
                cb.Items.Add(Encoding.BigEndianUnicode);
                cb.DisplayMemberPath = "EncodingName";
                Binding binding = GetBinding(prop);
                cb.SetBinding(ComboBox.SelectedValueProperty, binding);
                AddToGrid(cb, prop, grid, row);

            }
            else
            {
                var tb = new TextBlock();
                tb.SetBinding(TextBlock.TextProperty, GetBinding(prop));
                AddToGrid(tb, prop, grid, row);
            }
        }

        /// <summary>
        /// The path is resolved against the inherited DataContext. Read/write gives two-way
        /// binding, read-only gives one-way, and write-only pushes to the source only.
        /// </summary>
        private Binding GetBinding(PropertyInfo prop)
        {
            Binding answer = new Binding(prop.Name);

            if (prop.CanRead && prop.CanWrite)
            {
                answer.Mode = BindingMode.TwoWay;
                // The source is written on every change, such as each keystroke, instead of when
                // focus is lost.
                answer.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
            else if (prop.CanRead)
            {
                answer.Mode = BindingMode.OneWay;
            }
            else if (prop.CanWrite)
            {
                answer.Mode = BindingMode.OneWayToSource;
            }
            // Errors reported through IDataErrorInfo by the data object are shown as validation
            // errors on the editor.
            answer.ValidatesOnDataErrors = true;
            return answer;
        }

        /// <summary>
        /// Only non-nullable bool reaches here. The display name becomes the checkbox content in
        /// AddToGrid instead of a separate label.
        /// </summary>
        private void MakeBoolProperty(PropertyInfo prop, Grid grid, int row)
        {
            CheckBox tb = new CheckBox();
            Binding b = GetBinding(prop);


            tb.SetBinding(CheckBox.IsCheckedProperty, b);
            if (!prop.CanWrite)
            {
                tb.IsEnabled = false;
            }
            AddToGrid(tb, prop, grid, row);
        }

        /// <summary>
        /// The button text is the raw property name, not the display name. The caller places the
        /// returned button in the horizontal panel.
        /// </summary>
        private UIElement MakeCommandProperty(PropertyInfo prop)
        {

            Button tb = new Button { Content = prop.Name };
            var bind = new Binding(prop.Name);
            tb.SetBinding(Button.CommandProperty, bind);
            return tb;
        }

        /// <summary>
        /// The number travels as text, so typed text is converted to the property's numeric type by
        /// the binding.
        /// </summary>
        private void MakeNumberProperty(PropertyInfo prop, Grid grid, int row)
        {
            DevExpress.Xpf.Editors.TextEdit tb = new DevExpress.Xpf.Editors.TextEdit();

            tb.AcceptsTab = AcceptTabs;
            tb.SetBinding(DevExpress.Xpf.Editors.TextEdit.TextProperty, GetBinding(prop));

            if (prop.CanWrite)
            {
                tb.IsReadOnly = false;
            }
            else
            {
                tb.IsReadOnly = true;
            }
            AddToGrid(tb, prop, grid, row);
        }

        private void MakeStringProperty(PropertyInfo prop, Grid grid, int row)
        {

            DevExpress.Xpf.Editors.TextEdit tb = new DevExpress.Xpf.Editors.TextEdit();

            tb.AcceptsTab = AcceptTabs;
            tb.MinWidth = 20;
            tb.SetBinding(DevExpress.Xpf.Editors.TextEdit.TextProperty, GetBinding(prop));
            // A writable property of another type still ends up read-only, because its value only
            // round-trips as text for string and char.
            if (prop.CanWrite)
            {
                if (prop.PropertyType == typeof(string) ||
                    prop.PropertyType == typeof(char))
                {
                    tb.IsReadOnly = false;
                }
                else
                {
                    tb.IsReadOnly = true;
                }
            }
            else
            {
                tb.IsReadOnly = true;
            }
            AddToGrid(tb, prop, grid, row);
        }

        /// <summary>
        /// PropertyChanged may be raised on a worker thread. The re-query is then queued
        /// asynchronously to the UI thread.
        /// </summary>
        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateCommands));

            }
            else
            {
                UpdateCommands();

            }
        }


        private void UpdateCommands()
        {
            // Makes every command-bound control, including the generated buttons, ask its
            // command's CanExecute again.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Places the label in column 0 and the editor in column 2 of the given row. Labels of
        /// read-only properties are grey.
        /// </summary>
        private void AddToGrid(FrameworkElement ctrl, PropertyInfo prop, Grid grid, int row)
        {

            TextBlock lbl = new TextBlock();
            lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lbl.HorizontalAlignment = HorizontalAlignment.Left;

            lbl.Foreground = System.Windows.Media.Brushes.Black;
            lbl.Text = prop.GetDisplayName();

            lbl.SetValue(Grid.RowProperty, row);
            if (!prop.CanWrite)
            {
                lbl.Foreground = System.Windows.Media.Brushes.Gray;
            }

            ctrl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // A checkbox carries its own text, so no label is added and column 0 stays empty in
            // that row.
            if (ctrl is CheckBox)
            {
                (ctrl as CheckBox).Content = prop.GetDisplayName();
                ctrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                grid.Children.Add(lbl);
                ctrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            }
            grid.Children.Add(ctrl);
            ctrl.SetValue(Grid.ColumnProperty, 2);
            ctrl.SetValue(Grid.RowProperty, row);


        }





    }

}
