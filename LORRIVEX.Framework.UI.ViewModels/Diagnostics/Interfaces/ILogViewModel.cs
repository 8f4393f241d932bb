namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.EventHandlers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers;

    /// <summary>
    /// The log viewer: collections of log files, their entries, monitoring and packages.
    /// </summary>
    public interface ILogViewModel
    {
        /// <summary>
        /// Raised for each location and file the document tree gets; the view answers with the new item's id.
        /// </summary>
        event EventHandler<AddDocumentEventArgs> AddDocument;

        /// <summary>
        /// Raised with the entries appended to a monitored file.
        /// </summary>
        event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the conversions are offered.
        /// </summary>
        bool ExpertMode { get; set; }

        /// <summary>
        /// Gets or sets the MD5 hash (hex) of the expert mode password.
        /// </summary>
        string ExpertModePassword { get; set; }

        /// <summary>
        /// Gets the opened files' entries by tab id.
        /// </summary>
        Dictionary<string, List<LogEntry>> SelectedFiles { get; }

        /// <summary>
        /// Gets or sets the collection shown in the document tree.
        /// </summary>
        string SelectedCollection { get; set; }

        /// <summary>
        /// Gets the default files with their pattern types.
        /// </summary>
        Dictionary<FileInfo, string> DefaultFiles { get; }

        /// <summary>
        /// Gets the folder of the temporary files.
        /// </summary>
        string TempFilesFolder { get; }

        /// <summary>
        /// Gets or sets how deep a deserialized record tree is shown.
        /// </summary>
        int DeserializeLevels { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether array items are shown.
        /// </summary>
        bool DeserializeShowArrays { get; set; }

        /// <summary>
        /// Gets or sets the seconds around an entry that Mark range marks.
        /// </summary>
        int RangeInSeconds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether messages are converted when shown.
        /// </summary>
        bool AutoUnzipDeserialize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether exception names are explained.
        /// </summary>
        bool ResolveExceptions { get; set; }

        /// <summary>
        /// Gets the names of the collections.
        /// </summary>
        List<string> GetCollections();

        /// <summary>
        /// Parses a file into entries and keeps them under the tab id.
        /// </summary>
        List<LogEntry> AddSelectedFile(string tabId, FileInfo file, string patternType);

        /// <summary>
        /// Drops a file and its monitoring.
        /// </summary>
        void CloseFile(string tabId);

        /// <summary>
        /// Switches the monitoring of a file on or off.
        /// </summary>
        void EnableMonitoring(string tabId, bool enable);

        /// <summary>
        /// Adds a file under the location for files added by hand.
        /// </summary>
        void LoadFileManually(string path);

        /// <summary>
        /// Zips the collection's files (and the temporary ones) into the folder and, if asked, mails the package.
        /// </summary>
        bool SaveCollectionFiles(string path, bool includeTemporalFiles, bool zipAndSend, out bool deleteTempAfterSend);

        /// <summary>
        /// Opens the location folders with the shell.
        /// </summary>
        void OpenLocations();

        /// <summary>
        /// Opens the configuration files with the shell.
        /// </summary>
        void ShowConfigFiles();
    }

    /// <summary>
    /// The details of one entry and its conversions.
    /// </summary>
    public interface IEntryDetailViewModel
    {
        /// <summary>
        /// Converts the shown message.
        /// </summary>
        void ConvertText(ConversionType conversionType, int levels, bool showArrays);
    }
}
