using System;

namespace SocketTest
{
    /// <summary>
    /// Dit is de class die de informatie van de licentie bewaard
    /// </summary>
    public class License
    {
        /// <summary>
        /// De geldigheids dag van deze licentie.
        /// </summary>
        public DateTime validUntill { get; private set; }

        /// <summary>
        /// Het aantal slots die deze licentie heeft.
        /// </summary>
        public int amountOfSlots { get; private set; }
        
        /// <summary>
        /// Holds the key in lowercase when made by LicenseLoader.
        /// </summary>
        public string licenseID { get; private set; }

        /// <summary>
        /// Taken from hotel_name in the licence row.
        /// </summary>
        public string HotelName { get; private set; }

        /// <summary>
        /// Een nieuwe Licentie informatie
        /// </summary>
        /// <param name="licenseID">De geheime licentie id</param>
        /// <param name="hotelName">De naam van het hotel</param>
        /// <param name="amountOfSlots">het aantal slots die hier aan gekoppelt zijn</param>
        /// <param name="validUntill">Datum van vervallen</param>
        public License(string licenseID, string hotelName, int amountOfSlots, DateTime validUntill)
        {
            // All properties have private setters, so a License cannot change after construction.
            this.licenseID = licenseID;
            this.HotelName = hotelName;
            this.amountOfSlots = amountOfSlots;
            this.validUntill = validUntill;
        }
    }
}
