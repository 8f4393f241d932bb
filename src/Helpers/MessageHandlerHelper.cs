/*
 * Shows messages and exceptions as WPF message boxes on behalf of view models. It maps the
 * framework's MessageType to a caption, button set and icon, and maps the clicked button back to a
 * MessageResult. The exception overload builds the text and delegates to the string overload. That
 * overload runs the box on the application's dispatcher, owned by the active window or else the
 * last open window, and translates the outcome after Invoke returns.
 */
namespace LORRIVEX.Framework.UI.WPF.Helpers
{
    using System;
    using System.Linq;
    using System.Windows;
    using LORRIVEX.Framework.Exceptions;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;

    /// <summary>
    /// MessageHandlerHelper
    /// </summary>
    public static class MessageHandlerHelper
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // Method group conversion picks whichever ShowMessage overload matches the event's
            // delegate type; each Initialize call adds another subscription.
            MessageServiceHelper.MessageRequestedEvent += ShowMessage;
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="ex">The ex to show.</param>
        /// <returns>Message result.</returns>
        public static MessageResult ShowMessage(System.Exception ex)
        {
            // FrameworkException messages are shown as they are; any other exception gets the
            // localized unexpected-error text first, then a newline, then its own message.
            var message = ex is FrameworkException ? ex.Message : LocalizableStrings.global_errorunexpected + System.Environment.NewLine + ex.Message;

            return ShowMessage(message, MessageType.Error);
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <returns>Message result.</returns>
        /// <param name="ex">The ex.</param>
        public static MessageResult ShowMessage(string message, MessageType type = MessageType.Information, System.Exception ex = null)
        {
            // The lambda captures this value and sets it on the UI thread; it stays None when no
            // case below matches the type.
            MessageBoxResult innerResult = MessageBoxResult.None;
            // The OK default covers a type with no case and any box result other than OK, Yes or
            // No.
            MessageResult result = MessageResult.OK;

            // Invoke blocks the caller until the box closes, so a caller on a worker thread still
            // gets the user's answer; on the UI thread the delegate runs directly.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Prefers the window that is currently active so the box appears over what the
                // user is looking at.
                var selectedWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);

                // if active window found, show messagebox bound to active window
                if (selectedWindow == null)
                {
                    // Falls back to the last window in Application.Windows; the result is null
                    // only when no window is open.
                    selectedWindow = Application.Current.Windows.OfType<Window>().LastOrDefault();
                }

                if (ex != null)
                {
                    // Adds the exception's message on a new line; the exception overload passes no
                    // exception here, so its message is not repeated.
                    message = message + System.Environment.NewLine + ex.Message;
                }

                // With an owner the box is modal to that window; otherwise the ownerless overloads
                // below are used with the same caption, button and icon choices.
                if (selectedWindow != null)
                {
                    switch (type)
                    {
                        case MessageType.Error:
                            innerResult = MessageBox.Show(selectedWindow, message, LocalizableStrings.global_error, MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessageType.Information:
                            innerResult = MessageBox.Show(selectedWindow, message, LocalizableStrings.global_information, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;

                        case MessageType.Warning:
                            innerResult = MessageBox.Show(selectedWindow, message, LocalizableStrings.global_warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;

                        case MessageType.YesNoWarning:
                            // YesNoWarning uses the question caption but the warning icon.
                            innerResult = MessageBox.Show(selectedWindow, message, LocalizableStrings.global_question, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            break;

                        case MessageType.YesNo:
                        // YesNo and Question share one box with Yes and No buttons and the
                        // question icon.
                        case MessageType.Question:
                            innerResult = MessageBox.Show(selectedWindow, message, LocalizableStrings.global_question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            break;
                    }
                }
                else
                {
                    // no active window found
                    switch (type)
                    {
                        case MessageType.Error:
                            innerResult = MessageBox.Show(message, LocalizableStrings.global_error, MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessageType.Information:
                            innerResult = MessageBox.Show(message, LocalizableStrings.global_information, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;

                        case MessageType.Warning:
                            innerResult = MessageBox.Show(message, LocalizableStrings.global_warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;

                        case MessageType.YesNoWarning:
                            innerResult = MessageBox.Show(message, LocalizableStrings.global_question, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            break;

                        case MessageType.YesNo:
                        case MessageType.Question:
                            innerResult = MessageBox.Show(message, LocalizableStrings.global_question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            break;
                    }
                }
            }));

            // For example, Yes becomes MessageResult.Yes; None and any unlisted value leave result
            // at OK.
            switch (innerResult)
            {
                case MessageBoxResult.OK:
                    result = MessageResult.OK;
                    break;

                case MessageBoxResult.Yes:
                    result = MessageResult.Yes;
                    break;

                case MessageBoxResult.No:
                    result = MessageResult.No;
                    break;
            }

            return result;
        }
    }
}
