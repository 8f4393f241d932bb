namespace LORRIVEX.Framework.Authorization.Entities
{
    using System.Text.Json.Serialization;

    /// <summary>
    /// A permission of an application.
    /// </summary>
    public class PermissionInfo
    {
        /// <summary>
        /// Gets or sets the permission id, unique over all applications.
        /// </summary>
        public int UniquePermissionId { get; set; }

        /// <summary>
        /// Gets or sets the permission name.
        /// </summary>
        public string PermissionName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the permission is executed (Execute and Grant)
        /// rather than handled (Create, Read, Update, Delete and Grant).
        /// </summary>
        public bool ExecutionPermission { get; set; }

        /// <summary>
        /// Gets or sets the id of the application the permission belongs to.
        /// </summary>
        public int ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application the permission belongs to.
        /// </summary>
        [JsonIgnore]
        public Application Application { get; set; }

        /// <summary>
        /// Gets the application's name, which the user grid groups by.
        /// </summary>
        [JsonIgnore]
        public string ApplicationName => Application?.ApplicationName;
    }
}
