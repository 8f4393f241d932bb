// Stand-in for the maker's licence server (not the real one): it refuses every licence key and
// activation code, so no licence ever passes.
namespace LORRIVEX.Stubs.Hosts
{
    using LORRIVEX.Framework.Licencing;

    /// <summary>
    /// A licence server that refuses everything.
    /// </summary>
    public class RefusingLicenceServer : ILicenceServer
    {
        /// <inheritdoc />
        public bool AddKey(string key)
        {
            return false;
        }

        /// <inheritdoc />
        public bool Activate(string baseLicenceKey, string hardwareId, string activationCode)
        {
            return false;
        }

        /// <inheritdoc />
        public LicenceState GetState()
        {
            return new LicenceState();
        }
    }
}
