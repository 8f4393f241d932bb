namespace LORRIVEX.Logging
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Appends log lines <c>date [thread] LEVEL logger - message</c> (levels FATAL, ERROR, WARN,
    /// INFO, DEBUG) to a file in a folder set once at start; the exception's text follows on the
    /// next lines.
    /// </summary>
    public static class ApplicationLogger
    {
        /// <summary>
        /// The date format of a log line.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss,fff";

        private static readonly object _lock = new object();

        /// <summary>
        /// Gets the default log folder.
        /// </summary>
        public static string DefaultFolder => Path.Combine(Path.GetTempPath(), "LORRIVEX", "Logs");

        /// <summary>
        /// Gets the file the lines are appended to.
        /// </summary>
        public static string LogFile { get; private set; } = Path.Combine(DefaultFolder, "application.log");

        /// <summary>
        /// Sets the folder of the log file.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public static void Configure(string folder)
        {
            LogFile = Path.Combine(folder, "application.log");
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        public static void LogError(string message, Exception exception)
        {
            Log("ERROR", message, exception);
        }

        private static void Log(string level, string message, Exception exception)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0} [{1}] {2} {3} - {4}{5}",
                DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture), Thread.CurrentThread.ManagedThreadId, level,
                exception?.TargetSite?.DeclaringType?.FullName ?? "LORRIVEX", message, Environment.NewLine);
            if (exception != null)
            {
                line += exception + Environment.NewLine;
            }

            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, line);
            }
        }
    }
}
