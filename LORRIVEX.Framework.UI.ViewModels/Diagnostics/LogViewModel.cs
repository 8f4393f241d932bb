/*
 * Reads a JSON configuration of named collections, each a list of log locations, and shows the
 * selected collection to the view through AddDocument. AddSelectedFile parses a file with the
 * regex of its pattern type and keeps the entries and a Monitor under the same tab id.
 * EnableMonitoring starts a timer whose Poll appends newly written entries to that list and raises
 * DocumentChanged. CloseFile stops the timer and drops both. SaveCollectionFiles zips the selected
 * collection's files, and optionally the temporary folder, and can mail the package.
 */
namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.Mail;
    using System.Text;
    using System.Text.Json;
    using System.Text.RegularExpressions;
    using System.Threading;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.EventHandlers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;
    using LORRIVEX.Logging;

    /// <summary>
    /// The log viewer: the collections of its configuration file, their files parsed into entries,
    /// monitoring, and packages of the files.
    /// </summary>
    public class LogViewModel : ILogViewModel
    {
        /// <summary>
        /// Kept so that ShowConfigFiles opens this file before the extra ones the configuration
        /// lists.
        /// </summary>
        private readonly string _configurationPath;
        private readonly Configuration _configuration;
        /// <summary>
        /// Keyed by the same tab ids as SelectedFiles: AddSelectedFile fills both, CloseFile
        /// removes both.
        /// </summary>
        private readonly Dictionary<string, Monitor> _monitors = new Dictionary<string, Monitor>();
        /// <summary>
        /// Created on the first LoadFileManually and reset when a collection is selected, so the
        /// next manual file raises a new location node; _manualLocationId is the id the view
        /// returned for it.
        /// </summary>
        private LogLocation _manualLocation;
        private int _manualLocationId;
        private string _selectedCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogViewModel"/> class.
        /// </summary>
        /// <param name="configurationPath">The path of the configuration file.</param>
        public LogViewModel(string configurationPath)
        {
            _configurationPath = configurationPath;
            // Lists and maps absent from the JSON keep the empty values the Configuration classes
            // start with.
            _configuration = JsonSerializer.Deserialize<Configuration>(File.ReadAllText(configurationPath));
        }

        /// <inheritdoc />
        public event EventHandler<AddDocumentEventArgs> AddDocument;

        /// <inheritdoc />
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <inheritdoc />
        public bool ExpertMode { get; set; }

        /// <inheritdoc />
        public string ExpertModePassword { get; set; }

        /// <inheritdoc />
        public Dictionary<string, List<LogEntry>> SelectedFiles { get; } = new Dictionary<string, List<LogEntry>>();

        /// <inheritdoc />
        public Dictionary<FileInfo, string> DefaultFiles => _configuration.DefaultFiles.ToDictionary(x => new FileInfo(Expand(x.Key)), x => x.Value);

        /// <inheritdoc />
        public string TempFilesFolder => Expand(_configuration.TempFilesFolder);

        /// <inheritdoc />
        public int DeserializeLevels { get; set; } = 6;

        /// <inheritdoc />
        public bool DeserializeShowArrays { get; set; }

        /// <inheritdoc />
        public int RangeInSeconds { get; set; } = 5;

        /// <inheritdoc />
        public bool AutoUnzipDeserialize { get; set; }

        /// <inheritdoc />
        public bool ResolveExceptions { get; set; } = true;

        /// <summary>
        /// Gets or sets the collection whose locations and files are shown; setting it raises
        /// AddDocument for each location and then for each of its files.
        /// </summary>
        public string SelectedCollection
        {
            get
            {
                return _selectedCollection;
            }

            set
            {
                // The field is set first because Locations() reads it to find the collection.
                _selectedCollection = value;
                _manualLocation = null;
                foreach (var location in Locations())
                {
                    // A location is raised with no file and parent 0; the id the view returns
                    // becomes the parent of its files, or -1 if no handler set one.
                    var locationId = RaiseAddDocument(location, null, 0);
                    foreach (var file in Files(location))
                    {
                        RaiseAddDocument(location, file, locationId);
                    }
                }
            }
        }

        /// <inheritdoc />
        public List<string> GetCollections()
        {
            // Names are not checked for duplicates; Locations() uses the first collection with the
            // selected name.
            return _configuration.Collections.Select(x => x.Name).ToList();
        }

        /// <inheritdoc />
        public List<LogEntry> AddSelectedFile(string tabId, FileInfo file, string patternType)
        {
            var entries = new List<LogEntry>();
            // The indexer throws for an unknown pattern type. The regex's named groups date,
            // thread, level, logger and message fill the entry; a group the pattern lacks gives an
            // empty value.
            var monitor = new Monitor { File = file, Regex = new Regex(_configuration.PatternTypes[patternType]) };
            Read(monitor, entries);
            // Reusing a tab id replaces both its entries and its monitor.
            SelectedFiles[tabId] = entries;
            _monitors[tabId] = monitor;
            return entries;
        }

        /// <inheritdoc />
        public void CloseFile(string tabId)
        {
            // The timer stops first; a poll already running then finds no list for the tab and
            // adds nothing.
            EnableMonitoring(tabId, false);
            SelectedFiles.Remove(tabId);
            _monitors.Remove(tabId);
        }

        /// <inheritdoc />
        public void EnableMonitoring(string tabId, bool enable)
        {
            // Unknown tab ids are ignored.
            if (_monitors.TryGetValue(tabId, out var monitor))
            {
                // DocumentChanged is raised on the thread that enabled the monitoring (the view's).
                monitor.Context = SynchronizationContext.Current;
                monitor.Timer?.Dispose();
                // Polls every 250 ms after a 250 ms delay. The read position stays on the monitor,
                // so switching off and on resumes where reading stopped.
                monitor.Timer = enable ? new Timer(x => Poll(tabId, monitor), null, 250, 250) : null;
            }
        }

        /// <inheritdoc />
        public void LoadFileManually(string path)
        {
            if (_manualLocation == null)
            {
                // Uses the first pattern type the dictionary enumerates; First throws when none
                // are configured.
                _manualLocation = new LogLocation { Name = "Files added by hand", PatternType = _configuration.PatternTypes.Keys.First() };
                _manualLocationId = RaiseAddDocument(_manualLocation, null, 0);
            }

            // Each call adds a file node, even for a path added before.
            RaiseAddDocument(_manualLocation, new FileInfo(path), _manualLocationId);
        }

        /// <inheritdoc />
        public bool SaveCollectionFiles(string path, bool includeTemporalFiles, bool zipAndSend, out bool deleteTempAfterSend)
        {
            deleteTempAfterSend = false;
            try
            {
                // Only the selected collection's files; with no collection selected the list
                // starts empty.
                var files = Locations().SelectMany(Files).ToList();
                if (includeTemporalFiles && Directory.Exists(TempFilesFolder))
                {
                    // Files under the target folder are left out, so a package folder inside the
                    // temporary folder does not pack earlier packages or the new one.
                    files.AddRange(new DirectoryInfo(TempFilesFolder).GetFiles("*", SearchOption.AllDirectories).Where(x => !x.FullName.StartsWith(Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase)));
                }

                // Nothing to pack: no package is written.
                if (files.Count == 0)
                {
                    return false;
                }

                // The name carries the local time to the second; a second save in the same second
                // finds the file existing, Create mode throws, and the catch returns false.
                var package = Path.Combine(path, "Logs" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".zip");
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        // ReadWrite sharing lets files still open in a logger be read.
                        using (var source = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var target = zip.CreateEntry(file.Directory.Name + "/" + file.Name).Open())
                        {
                            source.CopyTo(target);
                        }
                    }
                }

                if (zipAndSend)
                {
                    // True only when the mail was handed over without an exception.
                    deleteTempAfterSend = Send(package);
                }

                return true;
            }
            catch (Exception exception)
            {
                // Any failure while collecting, zipping or writing is logged and reported as
                // false.
                ApplicationLogger.LogError(string.Empty, exception);
                return false;
            }
        }

        /// <inheritdoc />
        public void OpenLocations()
        {
            // Folders are expanded before the check; missing ones are skipped.
            foreach (var location in Locations().Where(x => Directory.Exists(Expand(x.Folder))))
            {
                Process.Start(new ProcessStartInfo(Expand(location.Folder)) { UseShellExecute = true });
            }
        }

        /// <inheritdoc />
        public void ShowConfigFiles()
        {
            // Existing files only, the viewer's own configuration first.
            foreach (var file in new[] { _configurationPath }.Concat(_configuration.ConfigFiles.Select(Expand)).Where(File.Exists))
            {
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
            }
        }

        private static string Expand(string path)
        {
            // The separator is trimmed so "{Temp}\Logs" keeps a single separator; null stays null.
            return path?.Replace("{Temp}", Path.GetTempPath().TrimEnd('/', '\\'));
        }

        private static IEnumerable<FileInfo> Files(LogLocation location)
        {
            var folder = new DirectoryInfo(Expand(location.Folder ?? string.Empty));
            // Sorted by name so the tree and the package list files in a stable order.
            return folder.Exists ? folder.GetFiles(location.FilePattern).OrderBy(x => x.Name) : Enumerable.Empty<FileInfo>();
        }

        /// <summary>
        /// Parses the lines appended since the last read; a line that does not match continues the
        /// previous entry's message.
        /// </summary>
        private static void Read(Monitor monitor, List<LogEntry> entries)
        {
            string text;
            using (var stream = new FileStream(monitor.File.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Position is the byte offset just after the last complete line already parsed.
                stream.Position = monitor.Position;
                // The byte order mark stays in the text, so that the position counts its bytes.
                text = new StreamReader(stream, new UTF8Encoding(false), false).ReadToEnd();
            }

            // Only text up to the last newline is consumed. For "A\nB", end is 1, the position
            // moves 2 bytes and "B" is read again with the next poll once its line is complete.
            var end = text.LastIndexOf('\n');
            if (end < 0)
            {
                return;
            }

            // Counts bytes, not characters, so multibyte characters and the kept byte order mark
            // move the offset correctly.
            monitor.Position += Encoding.UTF8.GetByteCount(text.Substring(0, end + 1));
            // The final newline is cut off so Split yields no empty trailing line; the mark and
            // carriage returns are removed from the text only.
            foreach (var line in text.Substring(0, end).TrimStart('\uFEFF').Split('\n').Select(x => x.TrimEnd('\r')))
            {
                var match = monitor.Regex.Match(line);
                if (match.Success)
                {
                    // Last survives between reads, so continuation lines in a later poll extend an
                    // entry already in the tab's list.
                    monitor.Last = new LogEntry
                    {
                        Date = ParseDate(match.Groups["date"].Value),
                        Thread = match.Groups["thread"].Value,
                        Level = match.Groups["level"].Value,
                        Logger = match.Groups["logger"].Value,
                        Message = match.Groups["message"].Value,
                    };
                    entries.Add(monitor.Last);
                }
                else if (monitor.Last != null)
                {
                    // Lines before the first matching line have no entry to join and are dropped.
                    monitor.Last.Message += Environment.NewLine + line;
                }
            }
        }

        private static DateTime ParseDate(string text)
        {
            // Tries the logger's own date format, then any invariant-culture date, and falls back
            // to DateTime.MinValue.
            return DateTime.TryParseExact(text, ApplicationLogger.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        private void Poll(string tabId, Monitor monitor)
        {
            // Timer callbacks can overlap; the lock keeps two of them from reading the same range
            // or advancing the position twice.
            lock (monitor)
            {
                try
                {
                    monitor.File.Refresh();
                    // Only a file grown beyond the read position is read.
                    if (monitor.File.Exists && monitor.File.Length > monitor.Position)
                    {
                        var entries = new List<LogEntry>();
                        Read(monitor, entries);
                        // Skipped when the tab was closed meanwhile; otherwise the new entries
                        // join the list SelectedFiles holds.
                        if (entries.Count > 0 && SelectedFiles.TryGetValue(tabId, out var list))
                        {
                            list.AddRange(entries);
                            var args = new DocumentChangedEventArgs { TabName = tabId, NewEntries = entries, ChangedFile = monitor.File };
                            // Without a captured context the event is raised on the timer's
                            // thread.
                            if (monitor.Context == null)
                            {
                                DocumentChanged?.Invoke(this, args);
                            }
                            else
                            {
                                // Post queues the handler on the view's thread and returns without
                                // waiting.
                                monitor.Context.Post(x => DocumentChanged?.Invoke(this, args), null);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors are logged and the timer keeps polling.
                    ApplicationLogger.LogError(string.Empty, exception);
                }
            }
        }

        private bool Send(string package)
        {
            try
            {
                var mail = _configuration.Mail;
                // The subject is fixed and the body is the package's file name.
                using (var message = new MailMessage(mail.From, mail.To, "Log package", Path.GetFileName(package)))
                using (var client = new SmtpClient(mail.SmtpHost, mail.SmtpPort))
                {
                    message.Attachments.Add(new Attachment(package));
                    // With a pickup folder the mail is written there as a file instead of going to
                    // the SMTP host; the folder is created if missing.
                    if (!string.IsNullOrEmpty(mail.PickupDirectory))
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = Expand(mail.PickupDirectory);
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }

                    client.Send(message);
                    return true;
                }
            }
            catch (Exception exception)
            {
                ApplicationLogger.LogError(string.Empty, exception);
                return false;
            }
        }

        private IEnumerable<LogLocation> Locations()
        {
            // An unknown or unset collection yields no locations.
            return _configuration.Collections.FirstOrDefault(x => x.Name == _selectedCollection)?.Locations ?? new List<LogLocation>();
        }

        private int RaiseAddDocument(LogLocation location, FileInfo file, int parentId)
        {
            // NewAddedItem starts at -1, which is returned when no handler sets an id.
            var args = new AddDocumentEventArgs { Location = location, File = file, FileParentId = parentId, NewAddedItem = -1 };
            AddDocument?.Invoke(this, args);
            return args.NewAddedItem;
        }

        /// <summary>
        /// Read state of one open file: its pattern, the byte position reached, the last entry, the
        /// polling timer and the view's context.
        /// </summary>
        private class Monitor
        {
            public FileInfo File { get; set; }

            public Regex Regex { get; set; }

            public long Position { get; set; }

            public LogEntry Last { get; set; }

            public Timer Timer { get; set; }

            public SynchronizationContext Context { get; set; }
        }

        /// <summary>
        /// Mirrors the JSON configuration file that the constructor reads.
        /// </summary>
        private class Configuration
        {
            public List<Collection> Collections { get; set; } = new List<Collection>();

            /// <summary>
            /// Maps a pattern type name to the regular expression that parses its lines.
            /// </summary>
            public Dictionary<string, string> PatternTypes { get; set; } = new Dictionary<string, string>();

            /// <summary>
            /// Maps a file path, which may contain {Temp}, to its pattern type.
            /// </summary>
            public Dictionary<string, string> DefaultFiles { get; set; } = new Dictionary<string, string>();

            public List<string> ConfigFiles { get; set; } = new List<string>();

            public string TempFilesFolder { get; set; }

            public MailSettings Mail { get; set; } = new MailSettings();
        }

        private class Collection
        {
            public string Name { get; set; }

            public List<LogLocation> Locations { get; set; } = new List<LogLocation>();
        }

        private class MailSettings
        {
            public string From { get; set; }

            public string To { get; set; }

            public string SmtpHost { get; set; }

            public int SmtpPort { get; set; } = 25;

            /// <summary>
            /// When set, mails are written to this folder instead of being sent.
            /// </summary>
            public string PickupDirectory { get; set; }
        }
    }
}
