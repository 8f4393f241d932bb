/*
 * Connects the view-model file picker request event to the WPF Save and Open file dialogs. A
 * request's type picks the dialog and its filter configures it, and the chosen path or a cancel
 * flag flows back as the event's result. Initialize must run before any request is handled,
 * because until then ShowFilePicker is not subscribed.
 */
namespace LORRIVEX.Framework.UI.WPF.Helpers
{
    using System;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;
    using Microsoft.Win32;

    /// <summary>
    /// FilePickerHandlerHelper
    /// </summary>
    public static class FilePickerHandlerHelper
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // Each call adds one more subscription; ShowFilePicker is private, so this event is
            // its only way in.
            FilePickerServiceHelper.FilePickerRequestEvent += ShowFilePicker;
        }

        /// <summary>
        /// Shows the file picker.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Result of the file picker.</returns>
        /// <exception cref="NotSupportedException">Unknown file picker type.</exception>
        private static FilePicker.FilePickerResult ShowFilePicker(FilePicker.FilePickerParameters parameters)
        {
            FileDialog dialog = null;
            FilePicker.FilePickerResult result = new FilePicker.FilePickerResult();
            switch (parameters.Type)
            {
                case FilePicker.FilePickerTypeEnum.Save:
                    dialog = new SaveFileDialog();
                    break;
                case FilePicker.FilePickerTypeEnum.Open:
                    dialog = new OpenFileDialog();
                    break;
                default:
                    // Only Save and Open are mapped, and any other type throws before a dialog
                    // exists, so dialog is never null below.
                    throw new NotSupportedException("Type");
            }

            dialog.RestoreDirectory = true;
            dialog.Filter = parameters.Filter;

            // ShowDialog returns a nullable bool and null counts as false, so only a confirmed
            // dialog yields a path; when canceled, FilePath is left unset.
            if (dialog.ShowDialog().GetValueOrDefault(false))
            {
                result.FilePath = dialog.FileName;

                result.IsCanceled = false;
            }
            else
            {
                result.IsCanceled = true;
            }

            return result;
        }
    }
}
