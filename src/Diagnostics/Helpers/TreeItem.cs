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

        /// <summary>
        /// Gets a value indicating whether the node is a location.
        /// </summary>
        public bool IsLocation { get; }

        /// <summary>
        /// Gets the node's id.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets or sets the id of the location node a file node lies under.
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// Gets or sets the name shown.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the file of a file node.
        /// </summary>
        public FileInfo File { get; set; }

        /// <summary>
        /// Gets or sets the location of a location node.
        /// </summary>
        public LogLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the file's size as shown, e.g. 1.5 KB.
        /// </summary>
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
