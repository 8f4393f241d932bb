namespace LORRIVEX.Framework.UI.ViewModels.Helpers
{
    using System;

    /// <summary>
    /// The kinds of messages a view model asks the view to show.
    /// </summary>
    public enum MessageType
    {
        Error,
        Information,
        Warning,
        YesNoWarning,
        YesNo,
        Question
    }

    /// <summary>
    /// The user's answer to a message.
    /// </summary>
    public enum MessageResult
    {
        OK,
        Yes,
        No
    }

    /// <summary>
    /// Lets view models show messages through the handler the view attaches.
    /// </summary>
    public static class MessageServiceHelper
    {
        /// <summary>
        /// Raised for each message; the handler shows it and returns the answer.
        /// </summary>
        public static event Func<string, MessageType, Exception, MessageResult> MessageRequestedEvent;

        /// <summary>
        /// Shows a message; without a handler the answer is OK.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <param name="exception">The exception whose text follows the message.</param>
        /// <returns>The answer.</returns>
        public static MessageResult ShowMessage(string message, MessageType type, Exception exception = null)
        {
            var handler = MessageRequestedEvent;
            return handler == null ? MessageResult.OK : handler(message, type, exception);
        }
    }

    /// <summary>
    /// Lets view models restart the application through the handler the view attaches.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Raised when the application is to restart.
        /// </summary>
        public static event Action ApplicationRestartEvent;

        /// <summary>
        /// Restarts the application; nothing happens without a handler.
        /// </summary>
        public static void RestartApplication()
        {
            ApplicationRestartEvent?.Invoke();
        }
    }
}
