// Stand-in for the directory service of the external authentication (not a real directory
// client): answers for the domain, groups and users of a small JSON file.
namespace LORRIVEX.Stubs.Hosts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.Json;
    using LORRIVEX.Framework.Authorization;

    /// <summary>
    /// A directory read from a file: its domain, its groups and its users with the SHA-256 (hex) of
    /// their passwords and the names of their groups.
    /// </summary>
    public class FileDirectory : IDirectory
    {
        private readonly string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDirectory"/> class.
        /// </summary>
        /// <param name="path">The file.</param>
        public FileDirectory(string path)
        {
            _path = path;
        }

        /// <inheritdoc />
        public IList<DirectoryGroup> GetGroups(string domain)
        {
            return Connect(domain).Groups;
        }

        /// <inheritdoc />
        public IList<string> Authenticate(string domain, string userName, string password)
        {
            var user = Connect(domain).Users.FirstOrDefault(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase));
            return user != null && user.PasswordHash == Hash(password) ? user.Groups : null;
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(x => x.ToString("x2")));
            }
        }

        private Data Connect(string domain)
        {
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(_path));
            if (!string.Equals(data.Domain, domain, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("The domain " + domain + " cannot be reached.");
            }

            return data;
        }

        private class Data
        {
            public string Domain { get; set; }

            public List<DirectoryGroup> Groups { get; set; } = new List<DirectoryGroup>();

            public List<DirectoryUser> Users { get; set; } = new List<DirectoryUser>();
        }

        private class DirectoryUser
        {
            public string UserName { get; set; }

            public string PasswordHash { get; set; }

            public List<string> Groups { get; set; } = new List<string>();
        }
    }
}
