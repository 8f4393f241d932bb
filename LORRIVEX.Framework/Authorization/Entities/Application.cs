namespace LORRIVEX.Framework.Authorization.Entities
{
    /// <summary>
    /// An application whose permissions are administered.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        public int ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return ApplicationName;
        }
    }
}
