namespace LORRIVEX.Framework.Authorization
{
    using System;

    /// <summary>
    /// A card reader (a device outside the framework) that reports the UIDs of the cards laid on
    /// it.
    /// </summary>
    public interface ICardReader
    {
        /// <summary>
        /// Raised with the UID of each card read.
        /// </summary>
        event EventHandler<string> CardRead;

        /// <summary>
        /// Starts reading.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops reading.
        /// </summary>
        void Stop();
    }
}
