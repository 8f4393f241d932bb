/*
 * Code-behind for a grid of export mappings that lets the user reorder rows. The up and down
 * handlers swap the selected item with its neighbour directly in the grid's bound list, so the new
 * order is kept in that list, not only in the grid.
 */
using LORRIVEX.Framework.UI.ViewModels.ImportExport;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    public partial class ExportControl : UserControl
    {
        public ExportControl()
        {
            InitializeComponent();
        }

        private void ButtonMappingUp_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedItem != null)
            {
                var list = dataGrid1.ItemsSource as IList<ExportMappingViewModel>;
                var i = dataGrid1.SelectedIndex;
                // Index 0 is already first, so nothing moves; for i = 3 the items at 3 and 2 trade
                // places.
                if (i > 0)
                {
                    var temp = list[i];
                    list[i] = list[i - 1];
                    list[i - 1] = temp;
                }
            }
        }

        private void ButtonMappingDown_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedItem != null)
            {
                var list = dataGrid1.ItemsSource as IList<ExportMappingViewModel>;
                var i = dataGrid1.SelectedIndex;
                // The last row, at index Count - 1, cannot move lower.
                if (i < list.Count - 1)
                {
                    var temp = list[i];
                    list[i] = list[i + 1];
                    list[i + 1] = temp;
                }
            }
        }
    }
}
