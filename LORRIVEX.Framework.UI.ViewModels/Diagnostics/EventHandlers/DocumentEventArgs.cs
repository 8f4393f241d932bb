namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.EventHandlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;

    /// <summary>
    /// A location, or a file of a location, to add to the document tree.
    /// </summary>
    public class AddDocumentEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public LogLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the file, null for the location itself.
        /// </summary>
        public FileInfo File { get; set; }

        /// <summary>
        /// Gets or sets the tree id of the file's location.
        /// </summary>
        public int FileParentId { get; set; }

        /// <summary>
        /// Gets or sets the tree id the view gave the new item, -1 when none was added.
        /// </summary>
        public int NewAddedItem { get; set; }
    }

    /// <summary>
    /// Entries appended to a monitored file.
    /// </summary>
    public class DocumentChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the tab id of the file.
        /// </summary>
        public string TabName { get; set; }

        /// <summary>
        /// Gets or sets the appended entries.
        /// </summary>
        public List<LogEntry> NewEntries { get; set; }

        /// <summary>
        /// Gets or sets the file, as it was handed to AddSelectedFile.
        /// </summary>
        public FileInfo ChangedFile { get; set; }
    }
}
