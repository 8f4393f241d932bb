namespace LORRIVEX.Framework.Licencing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The maker's licence server: it verifies licence keys and activation codes, and tells what it
    /// accepted.
    /// </summary>
    public interface ILicenceServer
    {
        /// <summary>
        /// Sends a licence key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True when the key was accepted.</returns>
        bool AddKey(string key);

        /// <summary>
        /// Sends an activation code for the base licence key on this hardware.
        /// </summary>
        /// <returns>True when the activation was accepted.</returns>
        bool Activate(string baseLicenceKey, string hardwareId, string activationCode);

        /// <summary>
        /// Gets what was accepted.
        /// </summary>
        LicenceState GetState();
    }

    /// <summary>
    /// The accepted licence.
    /// </summary>
    public class LicenceState
    {
        /// <summary>
        /// Gets or sets the base licence key, null without a licence.
        /// </summary>
        public string BaseLicenceKey { get; set; }

        /// <summary>
        /// Gets or sets the entries.
        /// </summary>
        public List<LicenceEntry> Entries { get; set; } = new List<LicenceEntry>();

        /// <summary>
        /// Gets or sets the activations.
        /// </summary>
        public string[] Activations { get; set; } = new string[0];

        /// <summary>
        /// Gets or sets the start of the validity period.
        /// </summary>
        public DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Gets or sets the end of the validity period.
        /// </summary>
        public DateTime? ValidUntil { get; set; }
    }
}
