/*
 * Shows one log's entries in a grid and a detail pane for the focused entry, with counters, time
 * offsets, range marking and filters. AddToDataSource queues incoming entries onto the UI thread,
 * where it optionally parses them, appends them, then recounts the levels and re-anchors the
 * offsets. Focusing a row fills Message, unzipping, deserializing or adding an exception
 * description as the settings in the shared ILogViewModel dictate. Context-menu items read and
 * write those settings. Selected rows can be raised as copies through MoveToWorkspace. A page in
 * workspace mode sorts by date and lets rows be removed. Only the constructor that takes an
 * ILogViewModel sets _model, which the menu and focus handlers read.
 */
using LORRIVEX.Framework.Diagnostics.UI.WPF.EventHandlers;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;
using LORRIVEX.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORRIVEX.Framework.UI.WPF.Diagnostics
{
    /// <summary>
    /// Interaction logic for DocumentPage.xaml
    /// </summary>
    public partial class DocumentPage : UserControl, INotifyPropertyChanged
    {
        #region events
        /// <summary>
        /// Raised by OnMoveToWorkspace with copies of the selected entries; subscribers decide
        /// where they go.
        /// </summary>
        public event MoveToWorkspaceEventHandler MoveToWorkspace;
        /// <summary>
        /// Raised when the monitoring check box toggles; carries TabPageIdentifier so the listener
        /// can tell which page asked.
        /// </summary>
        public event MonitorChangesEventHandler MonitorChanges;
        /// <summary>
        /// Raised on a grid double click with the first selected entry.
        /// </summary>
        public event LogEntryShowDetailEventHandler LogEntryShowDetail;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion events

        #region members
        /// <summary>
        /// Workspace mode: the page holds entries gathered from other pages, sorted by date, and
        /// allows removing them.
        /// </summary>
        private bool _isWorkspace;

        /// <summary>
        /// Level counters; only UpdateStatistics assigns them, through setters that also write the
        /// on-screen labels.
        /// </summary>
        private int _criticalErrors;
        private int _errors;
        private int _warnings;
        private int _entryCount;

        /// <summary>
        /// Shared settings for unzip, deserialize, range width and exception resolving; menu
        /// handlers write it and PopupMenu_Opening reads it back.
        /// </summary>
        private ILogViewModel _model;
        /// <summary>
        /// When true, AddToDataSource calls ParseMessage on every incoming entry before showing it.
        /// </summary>
        private bool _parseData;
        private bool _allowParseData;
        /// <summary>
        /// Row handle of the row chosen as zero offset; reused on each reload so offsets keep the
        /// same anchor.
        /// </summary>
        private int _startIndex; 

        /// <summary>
        /// Text shown in the detail pane; it may be the unzipped or deserialized form of the
        /// entry's message.
        /// </summary>
        private string _message;
        private string _exceptionMessage;
        private string _exceptionUrl;
        private bool _exceptionVisible;
        /// <summary>
        /// Kept so ReselectAfterFilter can bring the row back into view once the filter is cleared.
        /// </summary>
        private LogEntry _lastFocusedEntry;

        /// <summary>
        /// Written by RecalculateOffset with the date of the row flagged as zero offset.
        /// </summary>
        private DateTime _zeroOffsetDate = DateTime.MinValue;
        #endregion members

        #region properties
        /// <summary>
        /// Setting true adds an ascending Date sort to the grid; the change is announced for both
        /// IsWorkspace and IsNormalSpace.
        /// </summary>
        public bool IsWorkspace
        {
            get
            {
                return _isWorkspace;
            }

            set
            {
                _isWorkspace = value;

                if (_isWorkspace)
                {
                    this.uiGrid.SortInfo.AddRange(
                        new DevExpress.Xpf.Grid.GridSortInfo[] { new DevExpress.Xpf.Grid.GridSortInfo("Date", ListSortDirection.Ascending) });
                }

                OnPropertyChanged();
                // IsNormalSpace is derived and has no setter, so its change must be announced here
                // for bindings on it to update.
                OnPropertyChanged("IsNormalSpace");
            }
        }

        public bool IsNormalSpace
        {
            get
            {
                return !_isWorkspace;
            }
        }

        /// <summary>
        /// Detail text; the equality guard keeps repeated assignments of the same text from raising
        /// PropertyChanged.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Exception description found in the message, filled with ExceptionUrl and
        /// ExceptionVisible by the exception-resolving steps.
        /// </summary>
        public string ExceptionMessage
        {
            get
            {
                return _exceptionMessage;
            }
            set
            {
                if (_exceptionMessage != value)
                {
                    _exceptionMessage = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ExceptionUrl
        {
            get
            {
                return _exceptionUrl;
            }
            set
            {
                if (_exceptionUrl != value)
                {
                    _exceptionUrl = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ExceptionVisible
        {
            get
            {
                return _exceptionVisible;
            }
            set
            {
                if (_exceptionVisible != value)
                {
                    _exceptionVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public string LogFileName { get; set; }
        public string TabPageIdentifier { get; set; }

        /// <summary>
        /// The getter returns null whenever ItemsSource is not an
        /// ObservableCollection&lt;LogEntry&gt;, including when it is null; the setter swaps the
        /// grid source and recounts at once.
        /// </summary>
        public ObservableCollection<LogEntry> DataSource
        {
            get
            {
                ObservableCollection<LogEntry> list = null;
                if (uiGrid.ItemsSource is ObservableCollection<LogEntry>)
                {
                    list = (uiGrid.ItemsSource as ObservableCollection<LogEntry>);
                }
                return list;
            }
            set
            {
                uiGrid.ItemsSource = value;
                UpdateStatistics();
            }
        }

        /// <summary>
        /// The protected setters write straight into UI text blocks, so counters may only be
        /// assigned on the UI thread.
        /// </summary>
        public int CriticalErrors
        {
            get
            {
                return _criticalErrors;
            }
            protected set
            {
                _criticalErrors = value;
                uiCriticalAmount.Text = _criticalErrors.ToString();
            }
        }

        public int Errors
        {
            get
            {
                return _errors;
            }
            protected set
            {
                _errors = value;
                uiErrorAmount.Text = _errors.ToString();
            }
        }

        public int Warnings
        {
            get
            {
                return _warnings;
            }
            protected set
            {
                _warnings = value;
                uiWarningAmount.Text = _warnings.ToString();
            }
        }

        /// <summary>
        /// Total entry count; setting it also refreshes the "visible/total" label.
        /// </summary>
        public int EntryCount
        {
            get
            {
                return _entryCount;
            }
            protected set
            {
                _entryCount = value;
                UpdateRowCount();
            }
        }

        /// <summary>
        /// Only stored and announced here; nothing in this class reads it.
        /// </summary>
        public bool AllowParseData
        {
            get
            {
                return _allowParseData;
            }
            set
            {
                if (_allowParseData != value)
                {
                    _allowParseData = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set from the parse check box; AddToDataSource reads the backing field to decide whether
        /// new entries are parsed.
        /// </summary>
        public bool ParseData
        {
            get
            {
                return _parseData;
            }
            set
            {
                if (_parseData != value)
                {
                    _parseData = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion properties

        #region constructors
        /// <summary>
        /// Parameterless constructor for the designer; it leaves _model null.
        /// </summary>
        public DocumentPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentPage"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <exception cref="System.ArgumentNullException">model</exception>
        public DocumentPage(ILogViewModel model)
        {
            // Rejecting null here is what lets the handlers use _model without checks.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            InitializeComponent();
            _model = model;

            // Defaults of 5 seconds for range marking and 6 levels; PopupMenu_Opening overwrites
            // both from the model each time the menu opens.
            this.mniMarkRangeSeconds.EditValue = 5;
            mniLevels.EditValue = 6;
        }
        #endregion constructors

        #region methods
        /// <summary>
        /// Raises MoveToWorkspace only when someone subscribed; the list is passed as built by the
        /// caller.
        /// </summary>
        protected virtual void OnMoveToWorkspace(List<LogEntry> logEntries)
        {
            MoveToWorkspace?.Invoke(this, new MoveToWorkspaceEventArgs(logEntries));
        }

        protected virtual void OnLogEntryShowDetail(LogEntry entry)
        {
            LogEntryShowDetail?.Invoke(this, new LogEntryShowDetailEventArgs(entry));
        }

        protected virtual void OnMonitorChanges(bool enable)
        {
            // Sends the page's TabPageIdentifier together with the requested state.
            MonitorChanges?.Invoke(this, new MonitorChangesEventArgs(TabPageIdentifier, enable));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Work is queued with BeginInvoke, so the method returns before the rows appear. With
        /// justUpdate true the entries are taken to be in the collection already and are only
        /// parsed, counted and re-offset. The order inside matters: parse before adding so the grid
        /// shows parsed data, count after adding, and recalculate offsets last because that walks
        /// the visible rows.
        /// </summary>
        public void AddToDataSource(List<LogEntry> logEntries, bool justUpdate)
        {
            try
            {
                // Exceptions thrown inside the queued delegate surface later on the dispatcher,
                // not in this try block, which only covers scheduling.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (_parseData && logEntries != null)
                    {
                        foreach (LogEntry e in logEntries)
                        {
                            e.ParseMessage();
                        }
                    }
                    if (!justUpdate)
                    {
                        foreach (LogEntry e in logEntries)
                        {
                            this.DataSource.Add(e);
                        }
                    }

                    UpdateStatistics();

                    if (_isWorkspace)
                    {
                        // Workspace pages are grouped, so the first group row is expanded together
                        // with its children to show the new rows.
                        uiGrid.ExpandGroupRow(0, true);
                    }

                    // New rows shift row handles, so offsets are rebuilt from the stored anchor.
                    RecalculateOffset(_startIndex);
                }));
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Queued on the dispatcher; scrolls to the last visible row, e.g. handle 119 when 120 rows
        /// are visible.
        /// </summary>
        public void ScrollToEnd()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.uiGrid.Focus();
                    this.uiGrid.View.ScrollIntoView(this.uiGrid.VisibleRowCount - 1);
                }));
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Walks the visible rows in display order. Rows before startIndex get a zero offset. The
        /// row at startIndex is flagged IsZeroOffset, and every later row gets its date minus the
        /// first dated row from startIndex on. Example: startIndex 2 and rows dated 10:00:00,
        /// 10:00:03, 10:00:05, 10:00:09 give offsets 0, 0, 0 and 4 seconds.
        /// </summary>
        private void RecalculateOffset(int startIndex)
        {
            // DateTime.MinValue marks "anchor not found yet"; the first row at or after startIndex
            // fills it.
            DateTime zeroOffset = DateTime.MinValue;
            LogEntry entry = null;
            for (int rowHandle = 0; rowHandle < this.uiGrid.VisibleRowCount; rowHandle++)
            {
                if (this.uiGrid.GetRow(rowHandle) is LogEntry row)
                {
                    entry = row as LogEntry;
                    // Clearing the flag on every row first means a moved anchor leaves only one
                    // flagged row.
                    entry.IsZeroOffset = false;
                    if (rowHandle >= startIndex)
                    {
                        if (rowHandle == startIndex)
                        {
                            entry.IsZeroOffset = true;
                            _zeroOffsetDate = entry.Date;
                        }

                        if (zeroOffset == DateTime.MinValue)
                        {
                            zeroOffset = entry.Date;
                        }
                        entry.Offset = entry.Date.Subtract(zeroOffset);
                    }
                    else
                    {
                        entry.Offset = new TimeSpan();
                    }
                }
            }
        }

        /// <summary>
        /// FATAL and ERROR must match exactly, while warnings match by prefix, so both "WARN" and
        /// "WARNING" count. Levels FATAL, ERROR, WARNING, INFO give 1, 1, 1 and an entry count of
        /// 4. A null source resets everything to 0.
        /// </summary>
        private void UpdateStatistics()
        {
            if (DataSource != null)
            {
                CriticalErrors = DataSource.Count(x => x.Level == "FATAL");
                Errors = DataSource.Count(x => x.Level == "ERROR");
                Warnings = DataSource.Count(x => x.Level.StartsWith("WARN"));
                EntryCount = this.DataSource.Count;
            }
            else
            {
                CriticalErrors = 0;
                Errors = 0;
                Warnings = 0;
                EntryCount = 0;
            }
        }

        /// <summary>
        /// Shows visible rows over total entries, e.g. "12/300" while a filter hides the rest; also
        /// called when the grid reports a new VisibleRowCount.
        /// </summary>
        private void UpdateRowCount()
        {
            uiAmount.Text = uiGrid.VisibleRowCount.ToString() + "/" + _entryCount.ToString();
        }
        #endregion methods

        #region eventhandlers on control events
        /// <summary>
        /// The first selected row handle becomes the new anchor and is stored, so later reloads
        /// keep it; RefreshData redraws because only the row objects changed.
        /// </summary>
        private void mniSetZeroOffset_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (this.uiGrid.GetSelectedRowHandles().Length > 0)
                {
                    _startIndex = this.uiGrid.GetSelectedRowHandles()[0];
                    RecalculateOffset(_startIndex);
                    this.uiGrid.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Recomputes from row 0 without changing _startIndex, so the next AddToDataSource or
        /// ItemsSource change re-anchors at the earlier selection.
        /// </summary>
        private void mniResetZeroOffset_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (uiGrid.VisibleRowCount > 0)
                {
                    RecalculateOffset(0);
                    uiGrid.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Marks every visible row whose date lies within the seed row's date plus or minus the
        /// configured seconds, both ends inclusive. The seed row gets 1, other rows in the window
        /// 2, and rows outside 0. With 5 seconds and a seed at 12:00:10 the window is 12:00:05 to
        /// 12:00:15. BeginDataUpdate and EndDataUpdate batch the changes into one refresh, and
        /// finally guarantees the grid is released even on error.
        /// </summary>
        private void mniMarkRange_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            uiGrid.BeginDataUpdate();
            try
            {
                if (uiGrid.SelectedItems.Count > 0)
                {
                    DateTime seedDate = (this.uiGrid.GetRow(this.uiGrid.GetSelectedRowHandles()[0]) as LogEntry).Date;
                    int focusedIndex = this.uiGrid.GetSelectedRowHandles()[0];

                    // The seed is the first selected row, and its row handle decides which row
                    // gets the value 1.
                    DateTime beginDate = seedDate.Subtract(new TimeSpan(0, 0, Convert.ToInt32((this.mniMarkRangeSeconds.EditValue).ToString())));
                    DateTime endDate = seedDate.AddSeconds(Convert.ToDouble((this.mniMarkRangeSeconds.EditValue).ToString()));

                    LogEntry entry = null;
                    for (int rowHandle = 0; rowHandle < this.uiGrid.VisibleRowCount; rowHandle++)
                    {
                        if (this.uiGrid.GetRow(rowHandle) is LogEntry row)
                        {
                            entry = row as LogEntry;
                            if (entry.Date >= beginDate && entry.Date <= endDate)
                            {
                                entry.IsSelectedInRange = (byte)(rowHandle == focusedIndex ? 1 : 2);
                            }
                            else
                            {
                                entry.IsSelectedInRange = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
            finally
            {
                uiGrid.EndDataUpdate();
            }
        }

        /// <summary>
        /// Clears the range marks on all visible rows; it acts only while some row is selected.
        /// </summary>
        private void mniUnmarkRange_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            uiGrid.BeginDataUpdate();
            try
            {
                if (uiGrid.SelectedItems.Count > 0)
                {
                    for (int rowHandle = 0; rowHandle < this.uiGrid.VisibleRowCount; rowHandle++)
                    {
                        if (this.uiGrid.GetRow(rowHandle) is LogEntry)
                        {
                            (this.uiGrid.GetRow(rowHandle) as LogEntry).IsSelectedInRange = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
            finally
            {
                uiGrid.EndDataUpdate();
            }
        }

        /// <summary>
        /// Stores the new range width in the model so the next popup shows it.
        /// </summary>
        private void mniMarkRangeSeconds_EditValueChanged(object sender, RoutedEventArgs e)
        {
            _model.RangeInSeconds = Convert.ToInt32((((sender as DevExpress.Xpf.Bars.BarEditItem).EditValue).ToString()));
        }


        /// <summary>
        /// Each selected row is cloned before OriginalLogFile and IsZeroOffset are set, so those
        /// edits go to the returned copies that are sent with MoveToWorkspace.
        /// </summary>
        private void mniMoveToWorkspace_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            List<LogEntry> entries = null;
            try
            {
                if (this.uiGrid.SelectedItems.Count > 0)
                {
                    entries = new List<LogEntry>();
                    LogEntry en;
                    foreach (int selectedIndex in this.uiGrid.GetSelectedRowHandles())
                    {

                        en = (this.uiGrid.GetRow(selectedIndex) as LogEntry).Clone() ;
                        en.OriginalLogFile = LogFileName;
                        en.IsZeroOffset = false;
                        entries.Add(en);
                    }
                    OnMoveToWorkspace(entries);
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Only for workspace pages. The rows are collected first and removed afterwards, because
        /// removing items changes row handles while they are still being read. Then the grid is
        /// refreshed and the counters rebuilt.
        /// </summary>
        private void mniRemoveFromWorkspace_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            List<LogEntry> entries = null;
            try
            {
                if (_isWorkspace && this.uiGrid.GetSelectedRowHandles().Length > 0)
                {
                    entries = new List<LogEntry>();
                    foreach (int selectedIndex in this.uiGrid.GetSelectedRowHandles())
                    {
                        entries.Add(this.uiGrid.GetRow(selectedIndex) as LogEntry);
                    }

                    foreach (LogEntry e1 in entries)
                    {
                        (this.uiGrid.ItemsSource as ObservableCollection<LogEntry>).Remove(e1);
                    }

                    uiGrid.RefreshData();
                    UpdateStatistics();
                    if (uiGrid.VisibleRowCount > 0)
                    {
                        this.uiGrid.SelectItem(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Converts the detail text in place with the model's level and array settings; the entry's
        /// own Message is left as it was.
        /// </summary>
        private void mniUnzip_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Message = EntryDetailHelper.Instance.ConvertText(Message, ConversionType.Unzip,
                                                             _model.DeserializeLevels,
                                                             _model.DeserializeShowArrays);
        }

        private void mniDeserialize_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Message = EntryDetailHelper.Instance.ConvertText(Message, ConversionType.Deserialize,
                                                             _model.DeserializeLevels,
                                                             _model.DeserializeShowArrays);
        }

        /// <summary>
        /// Turning the option on converts the current detail text at once, testing for zipped
        /// content before serialized content. Turning it off keeps the converted text until another
        /// row is focused.
        /// </summary>
        private void mniAutoUnzipAndDeserialize_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            _model.AutoUnzipDeserialize = (sender as DevExpress.Xpf.Bars.BarCheckItem).IsChecked.Value;

            if (_model.AutoUnzipDeserialize)
            {
                if (EntryDetailHelper.Instance.MessageIsZipped(Message))
                {
                    Message = EntryDetailHelper.Instance.ConvertText(Message, ConversionType.Unzip, _model.DeserializeLevels, _model.DeserializeShowArrays);
                }
                else if (EntryDetailHelper.Instance.MessageIsBinarySerialized(Message))
                {
                    Message = EntryDetailHelper.Instance.ConvertText(Message, ConversionType.Deserialize, _model.DeserializeLevels, _model.DeserializeShowArrays);
                }
            }
        }

        /// <summary>
        /// Only stored; it affects the next unzip or deserialize.
        /// </summary>
        private void mniShowArrays_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            _model.DeserializeShowArrays = (sender as DevExpress.Xpf.Bars.BarCheckItem).IsChecked.Value;
        }

        /// <summary>
        /// Depth used by later deserialize conversions.
        /// </summary>
        private void mniLevels_EditValueChanged(object sender, RoutedEventArgs e)
        {
            _model.DeserializeLevels = Convert.ToInt32(((sender as DevExpress.Xpf.Bars.BarEditItem).EditValue).ToString());
        }

        /// <summary>
        /// When turned on with text present, the exception description is looked up at once and
        /// shown only if one is found; turning it off hides the panel.
        /// </summary>
        private void mniResolveExceptions_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            _model.ResolveExceptions = (sender as DevExpress.Xpf.Bars.BarCheckItem).IsChecked.Value;
            if (_model.ResolveExceptions)
            {
                if (!string.IsNullOrEmpty(Message))
                {
                    string text, exceptionUrl;
                    if (ExceptionHelper.Instance.AppendExceptionDescription(Message, out text, out exceptionUrl))
                    {
                        ExceptionVisible = true;
                        ExceptionMessage = text;
                        ExceptionUrl = exceptionUrl;
                    }
                    else
                    {
                        ExceptionVisible = false;
                    }
                }
            }
            else
            {
                ExceptionVisible = false;
            }
        }
        #endregion eventhandlers on control events

        /// <summary>
        /// Opens ExceptionUrl through the shell when the exception text is clicked and a URL is
        /// present.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ExceptionUrl))
            {
                System.Diagnostics.Process.Start(ExceptionUrl);
            }
        }

        /// <summary>
        /// Keeps the "visible/total" label in step with filtering.
        /// </summary>
        private void uiGrid_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VisibleRowCount")
            {
                UpdateRowCount();
            }
        }

        /// <summary>
        /// Occurs when focused row is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableView_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            // Remembers the entry, picks the display text (unzip if zipped, else deserialize if
            // serialized, else the raw message), runs the exception lookup on that converted text,
            // and sets Message last. Entries with a null message leave the detail pane unchanged.
            try
            {
                if (e.NewRow != null)
                {
                    string parsedMessage, text, exceptionUrl;
                    if (e.NewRow is LogEntry entry && entry.Message != null)
                    {
                        _lastFocusedEntry = entry;

                        if (_model.AutoUnzipDeserialize)
                        {
                            if (EntryDetailHelper.Instance.MessageIsZipped(entry.Message))
                            {
                                parsedMessage = EntryDetailHelper.Instance.ConvertText(entry.Message,
                                                                                       ConversionType.Unzip,
                                                                                       _model.DeserializeLevels,
                                                                                       _model.DeserializeShowArrays);
                            }
                            else if (EntryDetailHelper.Instance.MessageIsBinarySerialized(entry.Message))
                            {
                                parsedMessage = EntryDetailHelper.Instance.ConvertText(entry.Message,
                                                                                       ConversionType.Deserialize,
                                                                                       _model.DeserializeLevels,
                                                                                       _model.DeserializeShowArrays);
                            }
                            else
                            {
                                parsedMessage = entry.Message;
                            }
                        }
                        else
                        {
                            parsedMessage = entry.Message;
                        }

                        if (_model.ResolveExceptions)
                        {
                            if (ExceptionHelper.Instance.AppendExceptionDescription(parsedMessage, out text, out exceptionUrl))
                            {
                                ExceptionVisible = true;
                                ExceptionMessage = text;
                                ExceptionUrl = exceptionUrl;
                            }
                            else
                            {
                                ExceptionVisible = false;
                            }
                        }
                        else
                        {
                            if (ExceptionVisible)
                            {
                                ExceptionVisible = false;
                            }
                        }

                        Message = parsedMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// A new source reorders row handles, so offsets are rebuilt from the stored anchor.
        /// </summary>
        private void uiGrid_ItemsSourceChanged(object sender, DevExpress.Xpf.Grid.ItemsSourceChangedEventArgs e)
        {
            try
            {
                RecalculateOffset(_startIndex);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        // Fix selection
        private void uiGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // If the clicked row is not part of the current selection, it becomes the selection,
            // so menu actions apply to the clicked row; clicking inside a multi-selection keeps
            // it.
            try
            {
                DevExpress.Xpf.Grid.TableViewHitInfo hitInfo = ((DevExpress.Xpf.Grid.TableView)uiGrid.View).CalcHitInfo(e.OriginalSource as DependencyObject);
                if (!this.uiGrid.GetSelectedRowHandles().Contains(hitInfo.RowHandle))
                    this.uiGrid.SelectItem(hitInfo.RowHandle);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Forwards the check box state as the monitoring request.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnMonitorChanges((sender as CheckBox).IsChecked.Value);
        }

        /// <summary>
        /// Enabling parsing parses every current entry under a wait cursor; errors are ignored, and
        /// the cursor is restored afterwards in both cases.
        /// </summary>
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                ParseData = (sender as CheckBox).IsChecked.Value;
                if (ParseData && DataSource != null)
                {
                    foreach (LogEntry e1 in DataSource)
                    {
                        e1.ParseMessage();
                    }
                }
            }
            catch
            {
            }
            this.Cursor = Cursors.Arrow;
        }

        // Finding the right event to send and responding to the mouse double click was the trick
        private void uiGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the first selected row is shown in detail.
            if (this.uiGrid.SelectedItems.Count > 0)
            {
                OnLogEntryShowDetail(this.uiGrid.GetRow(this.uiGrid.GetSelectedRowHandles()[0]) as LogEntry);
            }
        }

        /// <summary>
        /// Toggles the Level auto-filter: if the current value contains FATAL it is cleared,
        /// otherwise it becomes FATAL. With "ERROR" active, a double click switches straight to
        /// FATAL.
        /// </summary>
        private void uiCriticalIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (uiGrid.Columns["Level"].AutoFilterValue != null && (uiGrid.Columns["Level"].AutoFilterValue as string).Contains("FATAL"))
                {
                    uiGrid.Columns["Level"].AutoFilterValue = null;
                }
                else
                {
                    uiGrid.Columns["Level"].AutoFilterValue = "FATAL";
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Same toggle as the critical icon, for ERROR.
        /// </summary>
        private void uiErrorIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (uiGrid.Columns["Level"].AutoFilterValue != null && (uiGrid.Columns["Level"].AutoFilterValue as string).Contains("ERROR"))
                {
                    uiGrid.Columns["Level"].AutoFilterValue = null;
                }
                else
                {
                    uiGrid.Columns["Level"].AutoFilterValue = "ERROR";
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Same toggle, for WARN.
        /// </summary>
        private void uiWarningIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (uiGrid.Columns["Level"].AutoFilterValue != null && (uiGrid.Columns["Level"].AutoFilterValue as string).Contains("WARN"))
                {
                    uiGrid.Columns["Level"].AutoFilterValue = null;
                }
                else
                {
                    uiGrid.Columns["Level"].AutoFilterValue = "WARN";
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Any filter change tries to bring the last focused row back.
        /// </summary>
        private void uiGrid_FilterChanged(object sender, RoutedEventArgs e)
        {
            ReselectAfterFilter();
        }

        /// <summary>
        /// somehow the scrolling is not working after the filtering with the grid
        /// </summary>
        private void ReselectAfterFilter()
        {
            // Acts only when no filter string remains, so a cleared filter returns to the last
            // focused entry; failures to select or scroll are ignored.
            if (_lastFocusedEntry != null && string.IsNullOrEmpty(this.uiGrid.FilterString))
            {
                try
                {
                    this.uiGrid.SelectedItem = _lastFocusedEntry;
                    uiGrid.View.ScrollIntoView(_lastFocusedEntry);
                }
                catch
                {
                }
            }
        }

        // execute regular expression filter on data. Some preparations are mandatory
        private void uiRegexSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // On Enter, every entry's RegexpressionIsMatch flag is set from a case-insensitive
            // match on its message, or on ParsedData when a custom parser is set. The column
            // filter is cleared first and set to "True" only after all flags are written. With
            // empty text the filter stays cleared and the last focused row is reselected. An
            // invalid pattern throws in the Regex constructor, so the filter stays cleared, the
            // cursor is restored and the error logged.
            try
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    this.Cursor = Cursors.Wait;
                    // 1. trick: for some reasons, we need two "different" values to make the filtering working
                    // reset value
                    uiGrid.Columns["RegexpressionIsMatch"].AutoFilterValue = null;

                    if (!string.IsNullOrEmpty(uiRegexSearch.Text))
                    {
                        if (DataSource != null)
                        {
                            Regex regex = new Regex(uiRegexSearch.Text, RegexOptions.IgnoreCase);

                            foreach (LogEntry entry in DataSource)
                            {
                                if (entry.Message != null && regex.IsMatch(entry.Message))
                                {
                                    entry.RegexpressionIsMatch = true;
                                }
                                else if (LogEntry.CustomMessageParser != null && !string.IsNullOrEmpty(entry.ParsedData) && regex.IsMatch(entry.ParsedData))
                                {
                                    entry.RegexpressionIsMatch = true;
                                }
                                else
                                {
                                    entry.RegexpressionIsMatch = false;
                                }
                            }

                            // set it
                            uiGrid.Columns["RegexpressionIsMatch"].AutoFilterValue = "True";
                        }
                    }
                    else
                    {
                        ReselectAfterFilter();
                    }
                    this.Cursor = Cursors.Arrow;
                }
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Syncs the menu with the model each time it opens: unzip and deserialize are enabled only
        /// in expert mode and only when the detail text matches that format, and the levels and
        /// arrays items follow the deserialize item's state.
        /// </summary>
        private void PopupMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mniUnzip.IsEnabled = _model.ExpertMode && !string.IsNullOrWhiteSpace(Message) && EntryDetailHelper.Instance.MessageIsZipped(Message);
            mniDeserialize.IsEnabled = _model.ExpertMode && !string.IsNullOrWhiteSpace(Message) && EntryDetailHelper.Instance.MessageIsBinarySerialized(Message);

            this.mniShowArrays.IsChecked = _model.DeserializeShowArrays;
            this.mniLevels.EditValue = _model.DeserializeLevels;
            this.mniLevels.IsEnabled = mniDeserialize.IsEnabled;
            this.mniShowArrays.IsEnabled = mniDeserialize.IsEnabled;
            this.mniMarkRangeSeconds.EditValue = _model.RangeInSeconds;
            this.mniAutoUnzipAndDeserialize.IsChecked = _model.AutoUnzipDeserialize;
            this.mniAutoUnzipAndDeserialize.IsEnabled = _model.ExpertMode; 

            this.mniResolveExceptions.IsChecked = _model.ResolveExceptions;
        }

    }
}
