/*
 * Hosts the log viewer: a workspace tab, a tree of log locations and files, and one tab per opened
 * log file. The control is its own data context and relays user actions to an ILogViewModel. It
 * also reacts to the model's AddDocument and DocumentChanged events, which it subscribes to on
 * first load. The _pages map ties each tab to its DocumentPage and is the shared state that
 * opening, closing, moving entries and change notifications all read. Files reach a tab only
 * through OpenFile; manual loads and drops go to the model, which reports new tree items back
 * through AddDocument.
 */
namespace LORRIVEX.Framework.UI.WPF.Diagnostics
{
    using LORRIVEX.Framework.Diagnostics.UI.WPF.EventHandlers;
    using LORRIVEX.Framework.Diagnostics.UI.WPF.Helpers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.EventHandlers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.IO;
    using Forms = System.Windows.Forms;
    using System.Windows.Media.Imaging;
    using Logger = LORRIVEX.Logging.ApplicationLogger;
    using LORRIVEX.Framework.UI.WPF.Helpers;

    public partial class LogViewer : UserControl, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Guards UserControl_Loaded so model event subscriptions and collection setup happen once,
        /// even if Loaded is raised again.
        /// </summary>
        private bool _isLoaded;
        private ILogViewModel _model;
        private bool _expertModeVisible;
        /// <summary>
        /// Flat list behind uiDocumentsTree: location nodes and file nodes together, linked by Id
        /// and ParentId; cleared whenever another collection is selected.
        /// </summary>
        private ObservableCollection<TreeItem> _dataSource = new ObservableCollection<TreeItem>();

        /// <summary>
        /// Maps each tab to its page: the workspace tab is added by SetupWorkspace and each file
        /// tab by OpenFile. Tab-close removes file tabs but never the workspace.
        /// </summary>
        private Dictionary<DXTabItem, DocumentPage> _pages = new Dictionary<DXTabItem, DocumentPage>();
        #endregion

        #region Properties

        public ILogViewModel Model { get { return _model; } }

        /// <summary>
        /// Controls whether the expert mode option is shown; raises PropertyChanged only on a real
        /// change so bindings are not refreshed needlessly.
        /// </summary>
        public bool ExpertModeVisible
        {
            get { return _expertModeVisible; }
            set
            {
                if (_expertModeVisible != value)
                {
                    _expertModeVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Ctors
        /// <summary>
        /// The expertModePassword argument selects one of three modes: null, empty or any other
        /// string, each handled below.
        /// </summary>
        public LogViewer(ILogViewModel model, string expertModePassword)
        {
            if (model == null) throw new ArgumentNullException("model");

            InitializeComponent();

            _model = model;

            // Binding to the control itself lets the XAML reach ExpertModeVisible and Model
            // directly.
            DataContext = this;

            // Must run after InitializeComponent, because it fills uiWorkspaceTab, and after
            // _model is set, because the workspace page is built from it.
            SetupWorkspace();

            // Set Password
            if (expertModePassword == null)
            {
                // With no password given, a fixed built-in password is used and expert mode can
                // still be entered through the menu.
                _model.ExpertModePassword = "<EXPERT_MODE_PASSWORD_HASH>";
                ExpertModeVisible = true;
            }
            else if (expertModePassword == "")
            {
                // An empty password turns expert mode on at once and hides the option, since there
                // is nothing to ask for.
                _model.ExpertModePassword = "";
                _model.ExpertMode = true;
                ExpertModeVisible = false;
            }
            else
            {
                // Any other string becomes the password the expert mode dialog checks against.
                _model.ExpertModePassword = expertModePassword;
                ExpertModeVisible = true;
            }

            // set documents list data source
            uiDocumentsTree.ItemsSource = _dataSource;
        }

        public LogViewer(ILogViewModel model, string expertModePassword, CustomMessageParserDelegate customMessageParser)
            : this(model, expertModePassword)
        {
            // Sets a static parser on LogEntry, so it applies to every viewer. OpenFile enables
            // AllowParseData on new pages only when this parser is non-null.
            LogEntry.CustomMessageParser = customMessageParser;
        }
        #endregion

        #region Methods

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so ExpertModeVisible raises the
        /// event with its own name without passing it.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Private Methods

        /// <summary>
        /// Inicializa el WorkSpace
        /// </summary>
        void SetupWorkspace()
        {
            // The workspace page is marked by Tag "Workspace", which newPage_MoveToWorkspace
            // searches for, and by IsWorkspace, which stops tab closing from removing it.
            DocumentPage docPage = new DocumentPage(_model);
            docPage.Tag = "Workspace";
            docPage.IsWorkspace = true;
            this.uiWorkspaceTab.Content = docPage;
            _pages.Add(uiWorkspaceTab, docPage);
        }

        /// <summary>
        /// Handles the model's DocumentChanged: appends new entries to the tab whose Tag equals
        /// e.TabName, updates its glyph and scrolls to the end. It then refreshes the size shown
        /// for the changed file in the tree. Errors are logged, not rethrown.
        /// </summary>
        private void Instance_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            try
            {
                foreach (KeyValuePair<DXTabItem, DocumentPage> item in _pages)
                {
                    // File tabs use the file's full path as Tag, so e.TabName must be that path to
                    // match; only the first match is updated because of the break below.
                    if (item.Key.Tag as string == e.TabName)
                    {
                        if (item.Value.DataSource == null)
                        {
                            // A page with no data yet gets a new collection; otherwise entries are
                            // appended so existing rows stay.
                            item.Value.DataSource = new ObservableCollection<LogEntry>(e.NewEntries);
                        }
                        else
                        {
                            item.Value.AddToDataSource(e.NewEntries, false);
                        }

                        // Dar formato a la pestaña si tiene mensaje de error, advertencia o critico
                        if (item.Value.CriticalErrors > 0)
                            item.Key.Glyph = Properties.Resources.critical_16x16.GetBitmapImage();
                        else if (item.Value.Errors > 0)
                            item.Key.Glyph = Properties.Resources.error_16x16.GetBitmapImage();
                        else if (item.Value.Warnings > 0)
                            item.Key.Glyph = Properties.Resources.warning_16x16.GetBitmapImage();

                        item.Value.ScrollToEnd();
                        break;
                    }
                }

                // The tree item is found by reference equality of the FileInfo, so only the same
                // instance the tree was built with is updated.
                if (e.ChangedFile != null)
                {
                    var updatedItem = (uiDocumentsTree.ItemsSource as ObservableCollection<TreeItem>)
                        .FirstOrDefault(x => x.File == e.ChangedFile);
                    if (updatedItem != null)
                    {
                        updatedItem.FileSize = GetFileSize(e.ChangedFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("", ex);
            }
        }
        
        /// <summary>
        /// Handles the model's AddDocument and reports the new tree item's Id back through
        /// args.NewAddedItem. A location without a file adds a root node. A location with a file
        /// adds a child under the item whose Id is args.FileParentId.
        /// </summary>
        private void Instance_AddDocument(object sender, AddDocumentEventArgs args)
        {
            // Set to -1 first so the caller sees -1 when neither branch applies or an exception
            // stops the add.
            args.NewAddedItem = -1;
            try
            {
                if (args.Location != null && args.File == null)
                {
                    int newItemId;
                    // Ids are the current maximum plus one, e.g. existing Ids 1, 2 and 5 give 6;
                    // an empty list starts at 1, so removed Ids are not reused while higher ones
                    // remain.
                    if (_dataSource.Count > 0)
                        newItemId = _dataSource.Max(x => x.Id) + 1;
                    else
                        newItemId = 1;
                    _dataSource.Add(new TreeItem(true, newItemId) { Name = args.Location.Name, Location = args.Location });
                    args.NewAddedItem = newItemId;
                }
                else if (args.Location != null && args.File != null)
                {
                    int newItemId;
                    if (_dataSource.Count > 0)
                        newItemId = _dataSource.Max(x => x.Id) + 1;
                    else
                        newItemId = 1;
                    // The parent is looked up by the Id the model passed, which must be an Id
                    // already reported through NewAddedItem.
                    var parentItem = _dataSource.FirstOrDefault(x => x.Id == args.FileParentId);
                    _dataSource.Add(new TreeItem(false, newItemId)
                        {
                            Name = args.File.Name,
                            File = args.File,
                            FileSize = GetFileSize(args.File),
                            ParentId = parentItem.Id
                        });
                    args.NewAddedItem = newItemId;
                }
                // Expands every node after each add so new files are visible without clicking.
                uiDocumentsTree.View.ExpandAllNodes();
            }
            catch (Exception ex)
            {
                Logger.LogError("", ex);
            }
        }

        /// <summary>
        /// Devuelve el tamaño del archivo parceado a una cadena con su unidad, ej. 150 KB, 1.5 MB.
        /// 
        /// Si el informador es nulo devuelve cadena vacía.
        /// </summary>
        private string GetFileSize(FileInfo file)
        {
            // Uses 1024-byte units and one decimal place: 500 gives "500 B", 1536 gives "1.5 KB"
            // and 2097152 gives "2.0 MB"; anything at or above 1048576 bytes stays in MB.
            string fileSize = string.Empty;
            if (file != null)
            {
                if (file.Length < 1024)
                    fileSize = file.Length.ToString() + " B";
                else if (file.Length >= 1024 && file.Length < 1048576)
                    fileSize = ((double)file.Length / 1024).ToString("f1") + " KB";
                else
                    fileSize = ((double)file.Length / 1024 / 1024).ToString("f1") + " MB";
            }
            return fileSize;
        }

        /// <summary>
        /// Abre archivo de log en una Nueva Pestaña.
        /// </summary>
        private void OpenFile(FileInfo fileToOpen, string patternType)
        {
            // Opens a log file in its own tab, or switches to its tab if the model already lists
            // it in SelectedFiles. The wait cursor is reset in finally, even when an exception is
            // logged.
            this.Cursor = Cursors.Wait;
            try
            {
                string tabIdentifier = fileToOpen.FullName;
                DocumentPage newPage;
                string tabHeader = fileToOpen.Name;
                DXTabItem newTab;

                // The full path is the key shared by SelectedFiles, the tab Tag and the page
                // identifier, so the same file is never opened in two tabs.
                if (_model.SelectedFiles != null && _model.SelectedFiles.ContainsKey(tabIdentifier))
                {
                    KeyValuePair<DXTabItem, DocumentPage> existing = _pages.FirstOrDefault(x => x.Key.Tag as string == tabIdentifier);
                    if (existing.Key != null)
                    {
                        uiTabControl.SelectedContainer = existing.Key;
                    }
                }
                else
                {
                   
                    // Crear Pestaña
                    newTab = new DXTabItem();
                    newTab.Header = tabHeader;
                    newTab.Tag = tabIdentifier;
                    newTab.AllowHide = DevExpress.Utils.DefaultBoolean.False;

                    // Crear control de pestaña e inicializar
                    newPage = new DocumentPage(_model);
                    newPage.AllowParseData = LogEntry.CustomMessageParser != null ? true : false;
                    // AddSelectedFile registers the file under the tab's Tag with the model and
                    // returns the entries that fill the page.
                    newPage.DataSource = new ObservableCollection<LogEntry>(_model.AddSelectedFile(newTab.Tag as string, fileToOpen, patternType));
                    newPage.LogFileName = tabHeader;
                    newPage.TabPageIdentifier = tabIdentifier;
                    // These page events route back to this control: entries copied to the
                    // workspace, monitoring toggled in the model, and the detail window opened.
                    newPage.MoveToWorkspace += newPage_MoveToWorkspace;
                    newPage.MonitorChanges += newPage_MonitorChanges;
                    newPage.LogEntryShowDetail += newPage_LogEntryShowDetail;

                    // Dar formato a la pestaña si tiene mensaje de error, advertencia o critico
                    if (newPage.CriticalErrors > 0)
                        newTab.Glyph = Properties.Resources.critical_16x16.GetBitmapImage();
                    else if (newPage.Errors > 0)
                        newTab.Glyph = Properties.Resources.error_16x16.GetBitmapImage();
                    else if (newPage.Warnings > 0)
                        newTab.Glyph = Properties.Resources.warning_16x16.GetBitmapImage();
                    else
                        newTab.Glyph = null;

                    // Registered in _pages before the tab is shown, so DocumentChanged and tab
                    // closing can find it.
                    _pages.Add(newTab, newPage);
                    newTab.Content = newPage;
                    uiTabControl.Items.Add(newTab);
                    uiTabControl.SelectedContainer = newTab;
                }
                
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void newPage_LogEntryShowDetail(object sender, LogEntryShowDetailEventArgs args)
        {
            // Forwards a page's detail request so every tab opens the same kind of detail window.
            ShowEntryDetailView(args.LogEntry);
        }

        private void newPage_MonitorChanges(object sender, MonitorChangesEventArgs args)
        {
            // The tab's identifier, its file's full path, tells the model which file to start or
            // stop watching.
            _model.EnableMonitoring(args.TabPageIdentifier, args.Enable);
        }

        private void newPage_MoveToWorkspace(object sender, MoveToWorkspaceEventArgs args)
        {
            try
            {
                // Finds the workspace by its page Tag; if missing, nothing happens and the current
                // tab stays selected.
                KeyValuePair<DXTabItem, DocumentPage> workspace = _pages.FirstOrDefault(x => x.Value.Tag as string == "Workspace");
                if (workspace.Key != null)
                {
                    // Entries are appended to what the workspace already holds, then the workspace
                    // tab is brought to the front.
                    if (workspace.Value.DataSource == null)
                        workspace.Value.DataSource = new ObservableCollection<LogEntry>(args.LogEntries);
                    else
                        workspace.Value.AddToDataSource(args.LogEntries, false);

                    uiTabControl.SelectedContainer = workspace.Key;
                }

            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        #region Main Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Subscribing before setting the collection means any AddDocument or
                // DocumentChanged events raised while the collection loads are handled.
                if (!_isLoaded)
                {
                    _model.AddDocument += Instance_AddDocument;
                    _model.DocumentChanged += Instance_DocumentChanged;

                    List<string> collections = _model.GetCollections();
                    // With exactly one collection the selector is hidden and that collection is
                    // loaded at once; with none or several the user must pick one.
                    if (collections != null && collections.Count == 1)
                    {
                        this.Cursor = Cursors.Wait;
                        try
                        {
                            uiCollectionSelector.Visibility = Visibility.Collapsed;
                            // Blocking call
                            _model.SelectedCollection = collections[0];
                        }
                        finally
                        {
                            this.Cursor = Cursors.Arrow;
                        }
                    }
                    else
                    {
                        // GetCollections is called again here rather than reusing the list above.
                        uiCollectionSelector.Visibility = Visibility.Visible;
                        uiCollectionSelector.ItemsSource = _model.GetCollections();
                    }
                 
                    _isLoaded = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("", ex);
            }
        }

        /// <summary>
        /// Switching collection clears the tree first so items from the previous collection do not
        /// mix with the new ones; the cursor is reset even if loading throws.
        /// </summary>
        private void uiCollectionSelector_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Blocking call
            this.Cursor = Cursors.Wait;
            try
            {
                _dataSource.Clear();
                _model.SelectedCollection = uiCollectionSelector.Text;
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void uiDocumentsTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only file nodes open a tab (location nodes have a Location); the pattern type comes
            // from the parent location node of the first selected node.
            if (uiDocumentsTree.SelectedItem != null && uiDocumentsTree.SelectedItem is TreeItem && (uiDocumentsTree.SelectedItem as TreeItem).Location == null)
                OpenFile((uiDocumentsTree.SelectedItem as TreeItem).File,
                    ((uiDocumentsTree.GetSelectedNodes()[0].ParentNode.Content) as TreeItem).Location.PatternType);
        }

        private void uiTabControl_TabHiding(object sender, TabControlTabHidingEventArgs e)
        {
            try
            {
                // File tabs are closed in the model and dropped from _pages; the workspace page is
                // left in place when its tab is hidden.
                DXTabItem tabToHide = uiTabControl.GetTabItem(e.TabIndex);
                if (_pages.ContainsKey(tabToHide) && !_pages[tabToHide].IsWorkspace)
                {
                    _model.CloseFile(_pages[tabToHide].TabPageIdentifier);
                    _pages.Remove(tabToHide);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        private void LoadFile()
        {
            try
            {
                // Each chosen path is handed to the model, which decides whether to add it to the
                // tree via AddDocument.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true;
                // ShowDialog returns a nullable bool; only an explicit true with file names
                // continues.
                if (openFileDialog.ShowDialog().Value && openFileDialog.FileNames != null)
                {
                    for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                    {
                        string fileToOpen = openFileDialog.FileNames[i];
                        _model.LoadFileManually(fileToOpen);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        private void OpenDefaultFiles()
        {
            try
            {
                // DefaultFiles pairs each file with its pattern type, passed straight to OpenFile,
                // so already open files just get their tab selected.
                if (_model.DefaultFiles != null)
                {
                    foreach (KeyValuePair<FileInfo, string> x in _model.DefaultFiles)
                    {
                        OpenFile(x.Key, x.Value);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        /// <summary>
        /// Builds a diagnostic package after two questions: whether to include temporary files, and
        /// whether to zip and send. Without sending, the user picks a folder. With sending, a new
        /// folder under the model's temp folder is used.
        /// </summary>
        private void SaveToPackage()
        {
            bool includeTemporalFiles = true;
            bool incluidFileToSend = false;
            bool deleteTempAfterSend;
            string path = string.Empty;

            // incluir temporales, zip y send
            if (MessageHandlerHelper.ShowMessage(Framework.Resources.LocalizableStrings.diagnostics_savetopackagemessage,
                UI.ViewModels.Helpers.MessageType.YesNo, null) == UI.ViewModels.Helpers.MessageResult.No)
            {
                includeTemporalFiles = false;
            }

            if (MessageHandlerHelper.ShowMessage(Framework.Resources.LocalizableStrings.diagnostics_zipandsendmessage,
              UI.ViewModels.Helpers.MessageType.YesNo, null) == UI.ViewModels.Helpers.MessageResult.Yes)
            {
                incluidFileToSend = true;
            }
            
            // Cancelling the folder dialog leaves path empty, which skips saving altogether below.
            if (!incluidFileToSend)
            {
                // Elegir Carpeta
                Forms.FolderBrowserDialog folderBrower = new Forms.FolderBrowserDialog();
                folderBrower.ShowNewFolderButton = true;
                if (folderBrower.ShowDialog() == Forms.DialogResult.OK)
                {
                    path = folderBrower.SelectedPath;
                }
            }
            else
            {
                // The folder name is "Output" followed by year, month, day, hour, minute and
                // second digits, so saves in different seconds get separate folders.
                path = Path.Combine(_model.TempFilesFolder, 
                    "Output" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                Directory.CreateDirectory(path);
            }
            

            if (!string.IsNullOrEmpty(path))
            {
                // Blocking call
                this.Cursor = Cursors.Wait;
                try
                {
                    // compress all included temp files in the output folder
                    if (_model.SaveCollectionFiles(path, includeTemporalFiles, incluidFileToSend, out deleteTempAfterSend))
                    {
                        // Outcomes: sent and kept gives a warning and opens the folder; sent and
                        // marked for deletion removes the folder and opens nothing; not sent just
                        // opens the chosen folder. A failed save shows a warning only.
                        if (incluidFileToSend && !deleteTempAfterSend)
                            MessageHandlerHelper.ShowMessage(Framework.Resources.LocalizableStrings.diagnostics_zipandsenderror, 
                                UI.ViewModels.Helpers.MessageType.Warning, null);
                        else if (incluidFileToSend && deleteTempAfterSend)
                        {
                            // Deletes the temporal folder
                            try
                            {
                                // A failure deleting the temporary folder is logged and does not
                                // stop the save from counting as done.
                                Directory.Delete(path, true);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError("", ex);
                            }
                        }
                        // Open the folder
                        if (!incluidFileToSend || !deleteTempAfterSend)
                            System.Diagnostics.Process.Start(path);
                    }
                    else
                        MessageHandlerHelper.ShowMessage(Framework.Resources.LocalizableStrings.diagnostics_savetopackageerror, 
                            UI.ViewModels.Helpers.MessageType.Warning, null);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void OpenLocations()
        {
            // Both actions are delegated to the model under a wait cursor, which is reset in
            // finally even if the model throws.
            this.Cursor = Cursors.Wait;
            try
            {
                _model.OpenLocations();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void ShowConfigFiles()
        {
            this.Cursor = Cursors.Wait;
            try
            {
                _model.ShowConfigFiles();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }



        #endregion
        #endregion

        #region Private Methods


        #region Menu Events

        /// <summary>
        /// Menu handlers only forward to the matching private method, which does its own error
        /// handling.
        /// </summary>
        private void mniAddLogFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            LoadFile();
        }

        private void mniOpenDefaultFiles_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenDefaultFiles();
        }

        private void mniSaveToPackage_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveToPackage();
        }

        private void mniOpenLocations_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenLocations();
        }

        private void mniShowConfigFiles_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowConfigFiles();
        }

        private void uiDocumentsTree_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Advertises copy only for file drops, so other dragged data is rejected.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effects = DragDropEffects.Copy;
                else
                    e.Effects = DragDropEffects.None;
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        private void uiDocumentsTree_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // FileDrop data is a string array; each path goes to the model's manual load, as
                // with the open dialog.
                Array dropFiles = (System.Array)e.Data.GetData(DataFormats.FileDrop);
                if (dropFiles != null)
                {
                    for (int i = 0; i < dropFiles.Length; i++)
                    {
                        string fileToOpen = dropFiles.GetValue(i).ToString();
                        _model.LoadFileManually(fileToOpen);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        private void mniExpertMode_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ExpertModeView expertModeView = new ExpertModeView(_model);
                expertModeView.SetParent(this);
                // Confirming the dialog turns expert mode on; cancelling or closing it turns
                // expert mode off, even if it was on before.
                if (expertModeView.ShowDialog().Value)
                    _model.ExpertMode = true;
                else
                    _model.ExpertMode = false;
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        }

        private void ShowEntryDetailView(LogEntry entry)
        {
            try
            {
                EntryDetailViewModel entryDetailVM = new EntryDetailViewModel();
                entryDetailVM.Entry = entry;
                // The detail window gets the expert mode value current at opening time; later
                // changes do not reach an open window.
                entryDetailVM.ExpertMode = _model.ExpertMode;
                EntryDetailView entryView = new EntryDetailView(entryDetailVM, _model);
                // Show is non-modal, so several detail windows can be open beside the viewer at
                // once.
                entryView.Show();
            }
            catch (Exception exception)
            {
                Logger.LogError("", exception);
            }
        } 
        #endregion
        #endregion
        #endregion

    }
}
