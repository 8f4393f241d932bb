namespace LORRIVEX.Framework.Licencing
{
    /// <summary>
    /// One entry of the licence: what it grants and until when.
    /// </summary>
    public class LicenceEntry
    {
        /// <summary>
        /// Gets or sets the description key of what the entry grants.
        /// </summary>
        public string DetailDescription { get; set; }

        /// <summary>
        /// Gets or sets until when the entry is valid (a description key or a date).
        /// </summary>
        public string ValidUntil { get; set; }
    }
}
