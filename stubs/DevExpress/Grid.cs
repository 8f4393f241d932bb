// Stand-in for the DevExpress WPF grid and tree list (not the real library): only the types and
// members LORRIVEX.Framework.UI.WPF uses. The grid hosts a WPF DataGrid; a row handle is the row's
// index among the shown (sorted and filtered) rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public enum UnboundColumnType
    {
        Bound,
        Boolean,
        String,
        Integer,
        Decimal,
        DateTime,
        Object
    }

    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew
    }

    public class GridColumnDataEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }

        public int ListSourceRowIndex { get; internal set; }

        public bool IsGetData { get; internal set; }

        public bool IsSetData => !IsGetData;

        public object Value { get; set; }
    }

    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    public class RowAllowEventArgs : RoutedEventArgs
    {
        public bool Allow { get; set; } = true;
    }

    public delegate void RowAllowEventHandler(object sender, RowAllowEventArgs e);

    public class AutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public AutoGeneratingColumnEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; }
    }

    public delegate void AutoGeneratingColumnEventHandler(object sender, AutoGeneratingColumnEventArgs e);

    public class ItemsSourceChangedEventArgs : EventArgs
    {
        public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource)
        {
            OldItemsSource = oldItemsSource;
            NewItemsSource = newItemsSource;
        }

        public object OldItemsSource { get; }

        public object NewItemsSource { get; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(object oldRow, object newRow)
        {
            OldRow = oldRow;
            NewRow = newRow;
        }

        public object OldRow { get; }

        public object NewRow { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class ShowingEditorEventArgs : CancelEventArgs
    {
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    public class EditorEventArgs : RoutedEventArgs
    {
    }

    public delegate void EditorEventHandler(object sender, EditorEventArgs e);

    /// <summary>
    /// A sort on one field.
    /// </summary>
    public class GridSortInfo
    {
        public GridSortInfo(string fieldName, ListSortDirection sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder;
        }

        public string FieldName { get; }

        public ListSortDirection SortOrder { get; }
    }

    public class GridSortInfoCollection : ObservableCollection<GridSortInfo>
    {
        public void AddRange(IEnumerable<GridSortInfo> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }

    /// <summary>
    /// A data row: the grid's row container; Row is its item.
    /// </summary>
    public class RowData : DataGridRow
    {
        public object Row => Item;
    }

    /// <summary>
    /// What a group row shows: the first row of the group.
    /// </summary>
    public class GridGroupValueData
    {
        public GridGroupValueData(RowData rowData)
        {
            RowData = rowData;
        }

        public RowData RowData { get; }
    }

    /// <summary>
    /// The element of one cell.
    /// </summary>
    public class LightweightCellEditor : ContentControl
    {
    }

    public class TableViewHitInfo
    {
        public int RowHandle { get; internal set; } = DataControlBase.InvalidRowHandle;

        public GridColumn Column { get; internal set; }
    }

    /// <summary>
    /// Base of the grid and the tree list.
    /// </summary>
    public class DataControlBase : ContentControl
    {
        public const int InvalidRowHandle = int.MinValue;
    }

    /// <summary>
    /// A grid column: bound to FieldName, or unbound and filled through CustomUnboundColumnData.
    /// </summary>
    public class GridColumn : DataGridColumn
    {
        private object _autoFilterValue;

        public string Name { get; set; }

        public string FieldName { get; set; }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public UnboundColumnType UnboundType { get; set; }

        public object Tag { get; set; }

        public object AutoFilterValue
        {
            get
            {
                return _autoFilterValue;
            }

            set
            {
                _autoFilterValue = value;
                Owner?.ApplyFilter();
            }
        }

        internal GridControl Owner { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var editor = new LightweightCellEditor();
            if (UnboundType == UnboundColumnType.Bound)
            {
                var text = new TextBlock();
                text.SetBinding(TextBlock.TextProperty, new Binding(FieldName));
                editor.Content = text;
            }
            else if (UnboundType == UnboundColumnType.Boolean)
            {
                var check = new CheckBox { IsChecked = Owner.GetUnboundValue(this, dataItem) as bool?, IsEnabled = !IsReadOnly };
                check.PreviewMouseLeftButtonDown += (s, e) => e.Handled = !Owner.CanEdit(this, dataItem);
                check.Click += (s, e) =>
                {
                    Owner.SetUnboundValue(this, dataItem, check.IsChecked == true);
                    Owner.RefreshRow(Owner.DataGrid.Items.IndexOf(dataItem));
                };
                editor.Content = check;
            }
            else
            {
                editor.Content = new TextBlock { Text = Convert.ToString(Owner.GetUnboundValue(this, dataItem)) };
            }

            return editor;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => this.FirstOrDefault(x => x.FieldName == fieldName);
    }

    /// <summary>
    /// The grid's table view: focus, editors and hit tests.
    /// </summary>
    public class TableView : Control
    {
        private bool _allowEditing = true;
        private Style _rowStyle;
        private Style _cellStyle;

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public event ShowingEditorEventHandler ShowingEditor;

        public event EditorEventHandler ShownEditor;

        /// <summary>
        /// AutoWidth and ShowGroupPanel are only stored and change nothing here. In DevExpress,
        /// AutoWidth fits the columns to the view's width and ShowGroupPanel shows the group panel.
        /// </summary>
        public bool AutoWidth { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool AllowEditing
        {
            get { return _allowEditing; }
            set { _allowEditing = value; Apply(); }
        }

        /// <summary>
        /// Gets or sets the style of the rows (RowData).
        /// </summary>
        public Style RowStyle
        {
            get { return _rowStyle; }
            set { _rowStyle = value; Apply(); }
        }

        /// <summary>
        /// Gets or sets the style of the cells.
        /// </summary>
        public Style CellStyle
        {
            get { return _cellStyle; }
            set { _cellStyle = value; Apply(); }
        }

        /// <summary>
        /// Gets or sets the template of a group row's value (a GridGroupValueData).
        /// </summary>
        public DataTemplate GroupValueTemplate { get; set; }

        /// <summary>
        /// Gets the open cell editor; cells here edit in place, so there is none.
        /// </summary>
        public BaseEdit ActiveEditor => null;

        public int FocusedRowHandle
        {
            // With no row selected, this stub gives -1 from the DataGrid's SelectedIndex.
            // DevExpress gives InvalidRowHandle when no row is focused.
            get { return Grid.DataGrid.SelectedIndex; }
            set { Grid.DataGrid.SelectedIndex = value; }
        }

        internal GridControl Grid { get; set; }

        /// <summary>
        /// Hands the view's settings to the grid; a view in XAML is set before its own properties.
        /// </summary>
        internal void Apply()
        {
            if (Grid != null)
            {
                Grid.DataGrid.IsReadOnly = !AllowEditing;
                Grid.DataGrid.RowStyle = RowStyle;
                Grid.DataGrid.CellStyle = CellStyle;
            }
        }

        public void CloseEditor()
        {
            Grid.DataGrid.CommitEdit();
        }

        public TableViewHitInfo CalcHitInfo(DependencyObject source)
        {
            var hitInfo = new TableViewHitInfo();
            for (var element = source; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is DataGridCell cell && hitInfo.Column == null)
                {
                    hitInfo.Column = cell.Column as GridColumn;
                }

                if (element is DataGridRow row)
                {
                    hitInfo.RowHandle = Grid.DataGrid.Items.IndexOf(row.Item);
                    break;
                }
            }

            return hitInfo;
        }

        public int GetRowHandleByMouseEventArgs(MouseEventArgs e)
        {
            return CalcHitInfo(e.OriginalSource as DependencyObject).RowHandle;
        }

        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, GridColumn column)
        {
            return rowHandle >= 0 && rowHandle < Grid.VisibleRowCount ? column.GetCellContent(Grid.GetRow(rowHandle)) : null;
        }

        public void ScrollIntoView(object rowOrHandle)
        {
            var row = rowOrHandle is int handle ? (handle >= 0 && handle < Grid.VisibleRowCount ? Grid.GetRow(handle) : null) : rowOrHandle;
            if (row != null)
            {
                Grid.DataGrid.ScrollIntoView(row);
            }
        }

        /// <summary>
        /// Only the check box cells of unbound Boolean columns call this, through CanEdit.
        /// DevExpress raises ShowingEditor before any cell editor opens.
        /// </summary>
        internal bool RaiseShowingEditor()
        {
            var args = new ShowingEditorEventArgs();
            ShowingEditor?.Invoke(this, args);
            if (!args.Cancel)
            {
                ShownEditor?.Invoke(this, new EditorEventArgs());
            }

            return !args.Cancel;
        }

        internal void RaiseFocusedRowChanged(object oldRow, object newRow)
        {
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(oldRow, newRow));
        }
    }

    /// <summary>
    /// The grid: a WPF DataGrid over ItemsSource whose rows are RowData.
    /// </summary>
    public class GridControl : DataControlBase, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(GridControl), new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        private TableView _view;

        public GridControl()
        {
            DataGrid = new RowDataGrid { AutoGenerateColumns = false, CanUserAddRows = false, SelectionMode = DataGridSelectionMode.Extended };
            Content = DataGrid;
            View = new TableView();
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (GridColumn column in e.NewItems ?? new GridColumn[0])
                {
                    column.Owner = this;
                    DataGrid.Columns.Add(column);
                }

                foreach (GridColumn column in e.OldItems ?? new GridColumn[0])
                {
                    DataGrid.Columns.Remove(column);
                }
            };
            SortInfo.CollectionChanged += (s, e) => ApplySort();
            DataGrid.SelectionChanged += (s, e) =>
            {
                View.RaiseFocusedRowChanged(e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null, DataGrid.SelectedItem);
            };
            DataGrid.PreviewMouseDown += (s, e) =>
            {
                // A right click focuses the row under the mouse unless it is selected already.
                var row = GetRow(View.CalcHitInfo(e.OriginalSource as DependencyObject).RowHandle);
                if (e.ChangedButton == MouseButton.Right && row != null && !DataGrid.SelectedItems.Contains(row))
                {
                    DataGrid.SelectedItem = row;
                }

                View.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = MouseDownEvent, Source = e.OriginalSource });
            };
            DataGrid.PreviewKeyDown += (s, e) =>
            {
                // Enter and Delete neither move nor delete rows: they reach the grid's KeyDown.
                if (e.Key == Key.Enter || e.Key == Key.Delete)
                {
                    e.Handled = true;
                    RaiseEvent(new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = KeyDownEvent });
                }
            };
        }

        public event GridColumnDataEventHandler CustomUnboundColumnData;

        /// <summary>
        /// This stub never raises this event. DevExpress raises it before a group row collapses,
        /// and setting Allow to false keeps the row expanded.
        /// </summary>
        public event RowAllowEventHandler GroupRowCollapsing;

        public event AutoGeneratingColumnEventHandler AutoGeneratingColumn;

        public event RoutedEventHandler FilterChanged;

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public GridSortInfoCollection SortInfo { get; } = new GridSortInfoCollection();

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        public TableView View
        {
            get
            {
                return _view;
            }

            set
            {
                _view = value;
                _view.Grid = this;
                _view.Apply();
            }
        }

        public GridColumn CurrentColumn => DataGrid.CurrentColumn as GridColumn;

        public int VisibleRowCount => DataGrid.Items.Count;

        public IList SelectedItems => DataGrid.SelectedItems;

        public object SelectedItem
        {
            get { return DataGrid.SelectedItem; }
            set { DataGrid.SelectedItem = value; }
        }

        /// <summary>
        /// Gets the filter of the columns' auto filter values, empty without one.
        /// </summary>
        public string FilterString => string.Join(" And ", Columns.Where(x => x.AutoFilterValue != null).Select(x => "StartsWith([" + x.FieldName + "], '" + x.AutoFilterValue + "')"));

        internal DataGrid DataGrid { get; }

        private ICollectionView CollectionView => ItemsSource == null ? null : CollectionViewSource.GetDefaultView(ItemsSource);

        public object GetFocusedRow()
        {
            return DataGrid.SelectedItem;
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < VisibleRowCount ? DataGrid.Items[rowHandle] : null;
        }

        public int GetRowHandleByListIndex(int listIndex)
        {
            return DataGrid.Items.IndexOf(ItemsSource.Cast<object>().ElementAt(listIndex));
        }

        public int[] GetSelectedRowHandles()
        {
            return DataGrid.SelectedItems.Cast<object>().Select(x => DataGrid.Items.IndexOf(x)).ToArray();
        }

        public void SelectItem(int rowHandle)
        {
            if (rowHandle >= 0 && rowHandle < VisibleRowCount)
            {
                DataGrid.SelectedItems.Add(DataGrid.Items[rowHandle]);
            }
        }

        public void GroupBy(GridColumn column, bool immediateUpdateColumnsLayout)
        {
            var view = CollectionView;
            if (view != null && !view.GroupDescriptions.OfType<PropertyGroupDescription>().Any(x => x.PropertyName == column.FieldName))
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription(column.FieldName));
                var header = new FrameworkElementFactory(typeof(ContentPresenter));
                header.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new GroupValueDataConverter() });
                header.SetValue(ContentPresenter.ContentTemplateProperty, View.GroupValueTemplate);
                DataGrid.GroupStyle.Clear();
                DataGrid.GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = header } });
            }
        }

        /// <summary>
        /// This does nothing here, unlike DevExpress, which expands every group row.
        /// </summary>
        public void ExpandAllGroups()
        {
        }

        /// <summary>
        /// This does nothing here, unlike DevExpress, which expands the given group row and, with
        /// recursive set, its child groups too.
        /// </summary>
        public void ExpandGroupRow(int groupRowHandle, bool recursive)
        {
        }

        public void RefreshData()
        {
            CollectionView?.Refresh();
            OnPropertyChanged("VisibleRowCount");
        }

        public void RefreshRow(int rowHandle)
        {
            // The rowHandle argument is ignored, and every row is refreshed. DevExpress refreshes
            // only the row at that handle.
            RefreshData();
        }

        /// <summary>
        /// Starts a batch of changes; rows stay readable until EndDataUpdate refreshes them once.
        /// </summary>
        public void BeginDataUpdate()
        {
        }

        /// <summary>
        /// BeginDataUpdate is empty here, so changes show as they happen and this call only
        /// refreshes once more. DevExpress holds the grid's updates from BeginDataUpdate until this
        /// call.
        /// </summary>
        public void EndDataUpdate()
        {
            RefreshData();
        }

        internal object GetUnboundValue(GridColumn column, object dataItem)
        {
            var args = new GridColumnDataEventArgs { Column = column, ListSourceRowIndex = IndexInSource(dataItem), IsGetData = true };
            CustomUnboundColumnData?.Invoke(this, args);
            return args.Value;
        }

        internal void SetUnboundValue(GridColumn column, object dataItem, object value)
        {
            var args = new GridColumnDataEventArgs { Column = column, ListSourceRowIndex = IndexInSource(dataItem), IsGetData = false, Value = value };
            CustomUnboundColumnData?.Invoke(this, args);
        }

        internal bool CanEdit(GridColumn column, object dataItem)
        {
            DataGrid.SelectedItem = dataItem;
            DataGrid.CurrentCell = new DataGridCellInfo(dataItem, column);
            return View.AllowEditing && !column.IsReadOnly && View.RaiseShowingEditor();
        }

        internal void ApplyFilter()
        {
            var view = CollectionView;
            if (view != null)
            {
                var filters = Columns.Where(x => x.AutoFilterValue != null).ToList();
                view.Filter = filters.Count == 0 ? (Predicate<object>)null : item => filters.All(c =>
                    Convert.ToString(item.GetType().GetProperty(c.FieldName)?.GetValue(item), CultureInfo.InvariantCulture)
                        .StartsWith(Convert.ToString(c.AutoFilterValue, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase));
            }

            FilterChanged?.Invoke(this, new RoutedEventArgs());
            OnPropertyChanged("VisibleRowCount");
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            if (grid.AutoGenerateColumns == AutoGenerateColumnsMode.AddNew && e.NewValue != null)
            {
                var itemType = e.NewValue.GetType().GetInterfaces().Concat(new[] { e.NewValue.GetType() })
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    .Select(x => x.GetGenericArguments()[0]).FirstOrDefault();
                foreach (var property in itemType?.GetProperties() ?? new System.Reflection.PropertyInfo[0])
                {
                    if (grid.Columns[property.Name] == null)
                    {
                        var args = new AutoGeneratingColumnEventArgs(new GridColumn { Name = property.Name, FieldName = property.Name, Header = property.Name });
                        grid.AutoGeneratingColumn?.Invoke(grid, args);
                        if (!args.Cancel)
                        {
                            grid.Columns.Add(args.Column);
                        }
                    }
                }
            }

            grid.DataGrid.ItemsSource = (IEnumerable)e.NewValue;
            grid.ApplySort();
            grid.ApplyFilter();
            grid.ItemsSourceChanged?.Invoke(grid, new ItemsSourceChangedEventArgs(e.OldValue, e.NewValue));
        }

        private int IndexInSource(object dataItem)
        {
            return ItemsSource.Cast<object>().ToList().IndexOf(dataItem);
        }

        private void ApplySort()
        {
            var view = CollectionView;
            if (view != null)
            {
                view.SortDescriptions.Clear();
                foreach (var sortInfo in SortInfo)
                {
                    view.SortDescriptions.Add(new SortDescription(sortInfo.FieldName, sortInfo.SortOrder));
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A DataGrid whose row containers are RowData.
        /// </summary>
        private class RowDataGrid : DataGrid
        {
            protected override DependencyObject GetContainerForItemOverride()
            {
                return new RowData();
            }
        }

        /// <summary>
        /// Turns a group into the value data of its first row.
        /// </summary>
        private class GroupValueDataConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var group = value as CollectionViewGroup;
                return group == null || group.ItemCount == 0 ? null : new GridGroupValueData(new RowData { Item = group.Items[0] });
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// A column of the tree list, showing FieldName.
    /// </summary>
    public class TreeListColumn
    {
        public string FieldName { get; set; }
    }

    /// <summary>
    /// A node of the tree list.
    /// </summary>
    public class TreeListNode
    {
        public object Content { get; internal set; }

        public TreeListNode ParentNode { get; internal set; }
    }

    /// <summary>
    /// The tree list's view: which fields link a row to its parent.
    /// </summary>
    public class TreeListView
    {
        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        /// <summary>
        /// This is only stored and changes nothing here, since the tree shows text blocks that
        /// cannot be edited. In DevExpress it controls cell editing in the tree list.
        /// </summary>
        public bool AllowEditing { get; set; }

        internal TreeListControl Tree { get; set; }

        public void ExpandAllNodes()
        {
            // This rebuilds the whole tree, whose items are all created expanded, so it also drops
            // any collapsing or selection made since the last rebuild. DevExpress only expands the
            // existing nodes.
            Tree.Rebuild();
        }
    }

    /// <summary>
    /// A tree list over a flat ItemsSource: a WPF TreeView whose nodes are linked by the view's
    /// key and parent fields.
    /// </summary>
    public class TreeListControl : DataControlBase
    {
        private readonly TreeView _tree = new TreeView();
        private TreeListView _view;
        private IEnumerable _itemsSource;

        public TreeListControl()
        {
            Content = _tree;
        }

        public ObservableCollection<TreeListColumn> Columns { get; } = new ObservableCollection<TreeListColumn>();

        public TreeListView View
        {
            get
            {
                return _view;
            }

            set
            {
                _view = value;
                _view.Tree = this;
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return _itemsSource;
            }

            set
            {
                _itemsSource = value;
                if (value is System.Collections.Specialized.INotifyCollectionChanged changed)
                {
                    changed.CollectionChanged += (s, e) => Rebuild();
                }

                Rebuild();
            }
        }

        public object SelectedItem => (_tree.SelectedItem as TreeViewItem)?.Tag;

        /// <summary>
        /// This gives at most one node, because the WPF TreeView selects a single item. DevExpress
        /// returns every selected node.
        /// </summary>
        public TreeListNode[] GetSelectedNodes()
        {
            var item = _tree.SelectedItem as TreeViewItem;
            return item == null ? new TreeListNode[0] : new[] { NodeOf(item) };
        }

        internal void Rebuild()
        {
            _tree.Items.Clear();
            var items = (_itemsSource ?? new object[0]).Cast<object>().ToList();
            var containers = items.ToDictionary(x => Field(x, View.KeyFieldName), x => new TreeViewItem { Tag = x, IsExpanded = true, Header = Header(x) });
            foreach (var item in items)
            {
                var parentKey = Field(item, View.ParentFieldName);
                if (parentKey != null && containers.TryGetValue(parentKey, out var parent) && !Equals(parentKey, Field(item, View.KeyFieldName)))
                {
                    parent.Items.Add(containers[Field(item, View.KeyFieldName)]);
                }
                else
                {
                    _tree.Items.Add(containers[Field(item, View.KeyFieldName)]);
                }
            }
        }

        private StackPanel Header(object item)
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var column in Columns)
            {
                var text = new TextBlock { Margin = new Thickness(0, 0, 8, 0) };
                text.SetBinding(TextBlock.TextProperty, new Binding(column.FieldName) { Source = item });
                header.Children.Add(text);
            }

            return header;
        }

        private static object Field(object item, string fieldName)
        {
            return item.GetType().GetProperty(fieldName)?.GetValue(item);
        }

        private static TreeListNode NodeOf(TreeViewItem item)
        {
            var parent = ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;
            return new TreeListNode { Content = item.Tag, ParentNode = parent == null ? null : NodeOf(parent) };
        }
    }
}
