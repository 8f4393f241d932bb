namespace LORRIVEX.Framework.UI.ViewModels.Helpers
{
    using System;

    /// <summary>
    /// The parameters and result of a file choice.
    /// </summary>
    public static class FilePicker
    {
        /// <summary>
        /// Whether a file is saved or opened.
        /// </summary>
        public enum FilePickerTypeEnum
        {
            Save,
            Open
        }

        /// <summary>
        /// What the view asks the user for.
        /// </summary>
        public class FilePickerParameters
        {
            /// <summary>
            /// Gets or sets the type of the choice.
            /// </summary>
            public FilePickerTypeEnum Type { get; set; }

            /// <summary>
            /// Gets or sets the file filter, e.g. <c>XML Files|*.xml</c>.
            /// </summary>
            public string Filter { get; set; }
        }

        /// <summary>
        /// What the user chose.
        /// </summary>
        public class FilePickerResult
        {
            /// <summary>
            /// Gets or sets the chosen path.
            /// </summary>
            public string FilePath { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the choice was cancelled.
            /// </summary>
            public bool IsCanceled { get; set; }
        }
    }

    /// <summary>
    /// Lets view models ask for a file through the handler the view attaches.
    /// </summary>
    public static class FilePickerServiceHelper
    {
        /// <summary>
        /// Raised for each choice; the handler asks the user and returns the result.
        /// </summary>
        public static event Func<FilePicker.FilePickerParameters, FilePicker.FilePickerResult> FilePickerRequestEvent;

        /// <summary>
        /// Asks for a file; without a handler the choice counts as cancelled.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The result.</returns>
        public static FilePicker.FilePickerResult PickFile(FilePicker.FilePickerParameters parameters)
        {
            var handler = FilePickerRequestEvent;
            return handler == null ? new FilePicker.FilePickerResult { IsCanceled = true } : handler(parameters);
        }
    }
}
