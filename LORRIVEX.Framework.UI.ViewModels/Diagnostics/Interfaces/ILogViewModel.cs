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
        event EventHandler<AddDocumentEventArgs> AddDocument;

        event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        bool ExpertMode { get; set; }

        /// <summary>
        /// Gets or sets the MD5 hash (hex) of the expert mode password.
        /// </summary>
        string ExpertModePassword { get; set; }

        /// <summary>
        /// Gets the opened files' entries by tab id.
        /// </summary>
        Dictionary<string, List<LogEntry>> SelectedFiles { get; }

        string SelectedCollection { get; set; }

        Dictionary<FileInfo, string> DefaultFiles { get; }

        string TempFilesFolder { get; }

        int DeserializeLevels { get; set; }

        bool DeserializeShowArrays { get; set; }

        int RangeInSeconds { get; set; }

        bool AutoUnzipDeserialize { get; set; }

        bool ResolveExceptions { get; set; }

        List<string> GetCollections();

        List<LogEntry> AddSelectedFile(string tabId, FileInfo file, string patternType);

        void CloseFile(string tabId);

        void EnableMonitoring(string tabId, bool enable);

        void LoadFileManually(string path);

        bool SaveCollectionFiles(string path, bool includeTemporalFiles, bool zipAndSend, out bool deleteTempAfterSend);

        void OpenLocations();

        void ShowConfigFiles();
    }

    /// <summary>
    /// The details of one entry and its conversions.
    /// </summary>
    public interface IEntryDetailViewModel
    {
        void ConvertText(ConversionType conversionType, int levels, bool showArrays);
    }
}
