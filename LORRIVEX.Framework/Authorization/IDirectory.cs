namespace LORRIVEX.Framework.Authorization
{
    using System.Collections.Generic;

    /// <summary>
    /// The directory that authenticates external users (a sign-in service outside the framework).
    /// </summary>
    public interface IDirectory
    {
        /// <summary>
        /// Lists the groups of a domain; throws when the domain cannot be reached.
        /// </summary>
        IList<DirectoryGroup> GetGroups(string domain);

        /// <summary>
        /// Authenticates a user of a domain and gives the names of its groups, or null when name
        /// or password are wrong; throws when the domain cannot be reached.
        /// </summary>
        IList<string> Authenticate(string domain, string userName, string password);
    }

    /// <summary>
    /// A group of the directory.
    /// </summary>
    public class DirectoryGroup
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the distinguished name.
        /// </summary>
        public string DistinguishedName { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The settings of the external authentication, kept with the authorization data.
    /// </summary>
    public class ExternAuthConfiguration
    {
        /// <summary>
        /// Gets or sets a value indicating whether directory users may log in.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets the container (distinguished name) the users are searched in.
        /// </summary>
        public string Container { get; set; }
    }
}
