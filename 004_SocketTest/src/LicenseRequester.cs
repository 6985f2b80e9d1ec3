/*
 * Tracks live connections and active licenses. Each new socket connection gets a
 * ConnectionHandeler that is filed under its IP and started. On disconnection it is removed from
 * that IP's list, and the list is dropped once empty. License lookups go to the database loader.
 * The active list maps each license ID to the single LicenseHolder currently using it.
 */
using System.Collections.Generic;
using ConnectionManager;
using SocketTest.Packets;
using Database_Manager.Database;

namespace SocketTest
{
    public class LicenseRequester
    {
        private SocketManager con;
        private Dictionary<string, List<ConnectionHandeler>> liveConnections = new Dictionary<string, List<ConnectionHandeler>>();
        private Dictionary<string, ILicenseable> liveLicenses = new Dictionary<string,ILicenseable>();
        private Dictionary<string, LicenseHolder> activeList = new Dictionary<string, LicenseHolder>();

        public LicenseRequester(SocketManager ipcon)
        {
            this.con = ipcon;
            // Subscribing here means this object must exist before connection requests are
            // started, which Main arranges.
            con.connectionEvent += newConnectionRequest;
        }

        private void newConnectionRequest(ConnectionInformation connection)
        {
            // Disconnection is subscribed before Start, so a drop right after starting is still
            // handled.
            ConnectionHandeler handler = new ConnectionHandeler(connection);
            handler.Disconnection += serverDisconnected;
            AddConnection(handler);
            handler.Start();
        }

        private void serverDisconnected(ConnectionHandeler handeler)
        {
            RemoveConnection(handeler);
            handeler.Disconnection -= serverDisconnected;
        }

        /// <summary>
        /// Several connections from one IP share a single list.
        /// </summary>
        private void AddConnection(ConnectionHandeler connection)
        {
            if (!liveConnections.ContainsKey(connection.getIp()))
            {
                liveConnections.Add(connection.getIp(), new List<ConnectionHandeler>());
            }
            liveConnections[connection.getIp()].Add(connection);
        }

        private void RemoveConnection(ConnectionHandeler connection)
        {
            if (liveConnections.ContainsKey(connection.getIp()))
            {
                liveConnections[connection.getIp()].Remove(connection);

                if(liveConnections[connection.getIp()].Count == 0)
                    liveConnections.Remove(connection.getIp());
            }
        }

        //Database stuff
        internal License GetLicense(string username, string license)
        {
            // A null from the loader means no matching license.
            License l = LicenseLoader.getLicenseWithID(username, license);
            if (l == null)
            {
                throw new InvalidLicenseException();
            }
            return l;
        }

        internal bool AddActiveLicense(LicenseHolder licenseHolder)
        {
            try
            {
                // Dictionary.Add throws on a duplicate key; the catch turns a second holder for
                // the same license ID into false.
                activeList.Add(licenseHolder.getLicenseID(), licenseHolder);
                return true;
            }
            catch {
                return false;
            }
        }

        internal void RemoveActiveLicense(LicenseHolder licenseHolder)
        {
            activeList.Remove(licenseHolder.getLicenseID());
        }
    }
}
