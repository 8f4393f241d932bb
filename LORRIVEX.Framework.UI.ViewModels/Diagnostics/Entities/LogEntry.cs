namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Turns a log message into the text the parsed data column shows.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <returns>The parsed data.</returns>
    public delegate string CustomMessageParserDelegate(string message);

    /// <summary>
    /// One entry of a log file.
    /// </summary>
    public class LogEntry : INotifyPropertyChanged
    {
        private string _parsedData;
        private TimeSpan _offset;
        private bool _isZeroOffset;
        private byte _isSelectedInRange;
        private bool _regexpressionIsMatch;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the parser of every entry's message, if any.
        /// </summary>
        public static CustomMessageParserDelegate CustomMessageParser { get; set; }

        /// <summary>
        /// Gets or sets the time of the entry.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the thread that wrote it.
        /// </summary>
        public string Thread { get; set; }

        /// <summary>
        /// Gets or sets the level (FATAL, ERROR, WARN, INFO, DEBUG).
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// Gets or sets the logger that wrote it.
        /// </summary>
        public string Logger { get; set; }

        /// <summary>
        /// Gets or sets the message, with its continuation lines.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the file the entry was moved from.
        /// </summary>
        public string OriginalLogFile { get; set; }

        /// <summary>
        /// Gets or sets what the custom parser made of the message.
        /// </summary>
        public string ParsedData
        {
            get { return _parsedData; }
            set { Set(ref _parsedData, value); }
        }

        /// <summary>
        /// Gets or sets the time since the entry marked as zero offset.
        /// </summary>
        public TimeSpan Offset
        {
            get { return _offset; }
            set { Set(ref _offset, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the offsets count from this entry.
        /// </summary>
        public bool IsZeroOffset
        {
            get { return _isZeroOffset; }
            set { Set(ref _isZeroOffset, value); }
        }

        /// <summary>
        /// Gets or sets the range mark: 0 outside, 1 the seed entry, 2 inside the range.
        /// </summary>
        public byte IsSelectedInRange
        {
            get { return _isSelectedInRange; }
            set { Set(ref _isSelectedInRange, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search expression matches the entry.
        /// </summary>
        public bool RegexpressionIsMatch
        {
            get { return _regexpressionIsMatch; }
            set { Set(ref _regexpressionIsMatch, value); }
        }

        /// <summary>
        /// Copies the entry.
        /// </summary>
        public LogEntry Clone()
        {
            var clone = (LogEntry)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>
        /// Sets ParsedData through the custom parser, when one is set.
        /// </summary>
        public void ParseMessage()
        {
            if (CustomMessageParser != null)
            {
                ParsedData = CustomMessageParser(Message);
            }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A folder whose matching files a collection shows, parsed with one pattern type.
    /// </summary>
    public class LogLocation
    {
        /// <summary>
        /// Gets or sets the name shown in the document tree.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the folder; {Temp} stands for the temporary folder.
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Gets or sets the pattern of the files shown.
        /// </summary>
        public string FilePattern { get; set; } = "*.log";

        /// <summary>
        /// Gets or sets the pattern type the files are parsed with.
        /// </summary>
        public string PatternType { get; set; }
    }
}
