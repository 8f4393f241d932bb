namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Explains the exceptions a log message names.
    /// </summary>
    public class ExceptionHelper
    {
        private static readonly Regex _typeName = new Regex(@"\b(?:[A-Za-z_]\w*\.)+[A-Za-z_]\w*Exception\b");

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ExceptionHelper Instance { get; } = new ExceptionHelper();

        /// <summary>
        /// Finds the first full exception type name in the message that names a loaded exception
        /// type.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="text">The type's name and its default message.</param>
        /// <param name="url">The type's API documentation page.</param>
        /// <returns>True when one was found.</returns>
        public bool AppendExceptionDescription(string message, out string text, out string url)
        {
            text = null;
            url = null;
            foreach (Match match in _typeName.Matches(message ?? string.Empty))
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(match.Value, false)).FirstOrDefault(x => x != null && typeof(Exception).IsAssignableFrom(x));
                if (type != null)
                {
                    string defaultMessage;
                    try
                    {
                        defaultMessage = ((Exception)Activator.CreateInstance(type)).Message;
                    }
                    catch (Exception)
                    {
                        defaultMessage = string.Empty;
                    }

                    text = type.FullName + ": " + defaultMessage;
                    url = "https://learn.microsoft.com/dotnet/api/" + type.FullName.ToLowerInvariant();
                    return true;
                }
            }

            return false;
        }
    }
}
