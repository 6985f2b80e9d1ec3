/*
 * Gives observers a per-connection view of a licensed server. License ID, hotel name and slot
 * limit are read live from the owning LicenseHolder. User count, query result and the full flag
 * are set by that holder as packets arrive. After each change the holder calls
 * triggerDetailsChanged with an UpdateType, and it calls serverDisconnect when it leaves the
 * active list.
 */
using System;

namespace SocketTest
{
    public class ButterflyServerDetails
    {
        public delegate void SameTypeEventDelegate(ButterflyServerDetails details);
        public delegate void UpdateDelegate(ButterflyServerDetails details, UpdateType type);

        public event SameTypeEventDelegate OnServerDisconnect;
        public event UpdateDelegate OnServerDetailsChanged;

        private LicenseHolder licenseHolder;
        public String LicenseID { get { return licenseHolder.getLicenseID(); } }
        public String HotelName { get { return licenseHolder.getHotelName(); } }
        public int UserCount { get; set; }
        public int GetMaxUserCount { get { return licenseHolder.getMaxOnline(); } }
        public bool QueryResult { get; set; }
        public bool ServerFull { get; set; }
         
        public ButterflyServerDetails(LicenseHolder licenseHolder)
        {
            this.licenseHolder = licenseHolder;
        }

        internal void triggerDetailsChanged(UpdateType type)
        {
            if (OnServerDetailsChanged != null)
                OnServerDetailsChanged(this, type);
        }

        internal void serverDisconnect() {
            if (OnServerDisconnect != null)
                OnServerDisconnect(this);
        }
    }
}
