namespace LORRIVEX.Framework.Exceptions
{
    using System;

    /// <summary>
    /// An error whose message is meant for the user as it is.
    /// </summary>
    public class FrameworkException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkException"/> class.
        /// </summary>
        /// <param name="message">The message for the user.</param>
        /// <param name="innerException">The cause, if any.</param>
        public FrameworkException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
