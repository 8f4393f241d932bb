namespace LORRIVEX.Framework.Diagnostics.UI.WPF.EventHandlers
{
    using System;
    using System.Collections.Generic;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Entities;

    public delegate void MoveToWorkspaceEventHandler(object sender, MoveToWorkspaceEventArgs args);

    public delegate void MonitorChangesEventHandler(object sender, MonitorChangesEventArgs args);

    public delegate void LogEntryShowDetailEventHandler(object sender, LogEntryShowDetailEventArgs args);

    /// <summary>
    /// Entries a page moves to the workspace.
    /// </summary>
    public class MoveToWorkspaceEventArgs : EventArgs
    {
        public MoveToWorkspaceEventArgs(List<LogEntry> logEntries)
        {
            LogEntries = logEntries;
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        public List<LogEntry> LogEntries { get; }
    }

    /// <summary>
    /// A page switching the monitoring of its file.
    /// </summary>
    public class MonitorChangesEventArgs : EventArgs
    {
        public MonitorChangesEventArgs(string tabPageIdentifier, bool enable)
        {
            TabPageIdentifier = tabPageIdentifier;
            Enable = enable;
        }

        /// <summary>
        /// Gets the tab id of the page's file.
        /// </summary>
        public string TabPageIdentifier { get; }

        /// <summary>
        /// Gets a value indicating whether monitoring is switched on.
        /// </summary>
        public bool Enable { get; }
    }

    /// <summary>
    /// An entry whose details a page asks to show.
    /// </summary>
    public class LogEntryShowDetailEventArgs : EventArgs
    {
        public LogEntryShowDetailEventArgs(LogEntry logEntry)
        {
            LogEntry = logEntry;
        }

        /// <summary>
        /// Gets the entry.
        /// </summary>
        public LogEntry LogEntry { get; }
    }
}
