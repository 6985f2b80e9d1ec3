using ConnectionManager;

namespace SocketTest
{
    public interface ILicenseable
    {
        /// <summary>
        /// Gets the licensekey used for the license lookup.
        /// </summary>
        string getLicenseID();

        /// <summary>
        /// Gives the connection the licence belongs to.
        /// </summary>
        ConnectionInformation getConnection();
    }
}
