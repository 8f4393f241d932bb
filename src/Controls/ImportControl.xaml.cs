using DevExpress.Xpf.Grid;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    public partial class ImportControl : UserControl
    {
        public ImportControl()
        {
            InitializeComponent();
        }
        private void GridControl_AutoGeneratingColumn(object sender, AutoGeneratingColumnEventArgs e)
        {
            // Cancelling the event stops the grid from creating a column for this property.
            if (e.Column.Name == "IsModified")
            {
                e.Cancel = true;
            }
            if (e.Column.Name == "IsValid")
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// A new list is built on each read, in this order: code page 1252, then ASCII, UTF-7,
        /// UTF-8, UTF-32, little-endian UTF-16 and big-endian UTF-16.
        /// </summary>
        public List<System.Text.Encoding> EncodingList
        {
            get
            {
                return new List<System.Text.Encoding>()
                {
                    System.Text.Encoding.GetEncoding(1252),
                    System.Text.Encoding.ASCII,
                    System.Text.Encoding.UTF7,
                    System.Text.Encoding.UTF8,
                    System.Text.Encoding.UTF32,
                    System.Text.Encoding.Unicode,
                    System.Text.Encoding.BigEndianUnicode,
                };
            }
        }
    }
}
