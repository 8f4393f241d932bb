// Stand-in for the DevExpress WPF property grid (not the real library): shows the public
// properties of one object, each in a text box bound to it.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.PropertyGrid
{
    /// <summary>
    /// Shows and edits the properties of SelectedObject.
    /// </summary>
    public class PropertyGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(PropertyGridControl), new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).Build()));

        private readonly System.Windows.Controls.Grid _grid = new System.Windows.Controls.Grid();

        public PropertyGridControl()
        {
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition());
            Content = _grid;
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// Writes the values of the text boxes to the object.
        /// </summary>
        protected void CommitEditors()
        {
            foreach (var box in _grid.Children.OfType<TextBox>())
            {
                box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }

        private void Build()
        {
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            foreach (var property in SelectedObject?.GetType().GetProperties().Where(x => x.CanRead) ?? Enumerable.Empty<System.Reflection.PropertyInfo>())
            {
                _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = property.Name, Margin = new Thickness(2) };
                // Each readable property gets a plain text box, read-only when the property has no
                // setter. The DevExpress grid instead picks an editor by property type, such as a
                // check box for a bool.
                var box = new TextBox { IsReadOnly = !property.CanWrite, Margin = new Thickness(2) };
                box.SetBinding(TextBox.TextProperty, new Binding(property.Name) { Source = SelectedObject, Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                System.Windows.Controls.Grid.SetRow(label, _grid.RowDefinitions.Count - 1);
                System.Windows.Controls.Grid.SetRow(box, _grid.RowDefinitions.Count - 1);
                System.Windows.Controls.Grid.SetColumn(box, 1);
                _grid.Children.Add(label);
                _grid.Children.Add(box);
            }
        }
    }
}
