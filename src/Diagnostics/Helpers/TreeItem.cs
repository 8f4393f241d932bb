namespace LORRIVEX.Framework.Diagnostics.UI.WPF.Helpers
{
    using System.ComponentModel;
    using System.IO;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;

    /// <summary>
    /// A node of the log viewer's document tree: a location or one of its files.
    /// </summary>
    public class TreeItem : INotifyPropertyChanged
    {
        private string _fileSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeItem"/> class.
        /// </summary>
        /// <param name="isLocation">Whether the node is a location.</param>
        /// <param name="id">The node's id.</param>
        public TreeItem(bool isLocation, int id)
        {
            IsLocation = isLocation;
            Id = id;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLocation { get; }

        public int Id { get; }

        public int ParentId { get; set; }

        public string Name { get; set; }

        public FileInfo File { get; set; }

        public LogLocation Location { get; set; }

        public string FileSize
        {
            get
            {
                return _fileSize;
            }

            set
            {
                _fileSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FileSize)));
            }
        }
    }
}
