namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics
{
    using System.ComponentModel;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;

    /// <summary>
    /// The details of one log entry: its message and the message converted.
    /// </summary>
    public class EntryDetailViewModel : IEntryDetailViewModel, INotifyPropertyChanged
    {
        private LogEntry _entry;
        private string _convertedText;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the entry.
        /// </summary>
        public LogEntry Entry
        {
            get
            {
                return _entry;
            }

            set
            {
                _entry = value;
                OnPropertyChanged(nameof(OriginalText));
                ConvertedText = value?.Message;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the message may be converted.
        /// </summary>
        public bool ExpertMode { get; set; }

        /// <summary>
        /// Gets the original message.
        /// </summary>
        public string OriginalText => Entry?.Message;

        /// <summary>
        /// Gets the converted message.
        /// </summary>
        public string ConvertedText
        {
            get
            {
                return _convertedText;
            }

            private set
            {
                _convertedText = value;
                OnPropertyChanged(nameof(ConvertedText));
            }
        }

        /// <inheritdoc />
        public void ConvertText(ConversionType conversionType, int levels, bool showArrays)
        {
            if (ExpertMode)
            {
                ConvertedText = EntryDetailHelper.Instance.ConvertText(ConvertedText, conversionType, levels, showArrays);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
