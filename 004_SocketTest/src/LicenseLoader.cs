/*
 * Looks up one license row by username and license id through a query reactor from the shared
 * manager, and builds a License from it.
 */
using System;
using System.Runtime.CompilerServices;
using ConnectionManager;

namespace SocketTest
{
    public static class LicenseLoader
    {
        public static License getLicenseWithID(string username, string id)
        {
            // The lowercased id is both matched in the query and stored in the returned License.
            id = id.ToLower();

            using (var reactor = AwsomeLicense.manager.getQueryreactor())
            {
                reactor.setQuery("SELECT amount_of_slots, hotel_name, valid_until FROM main_license WHERE username = @username AND license_id = @id LIMIT 1");
                reactor.addParameter("id", id);
                reactor.addParameter("username", username);

                var row = reactor.getRow();
                if (row != null)
                {
                    var amountOfSlots = (int)row[0];
                    var validUntill = DateTime.Parse(row["valid_until"].ToString());
                    var hotelName = (string)row["hotel_name"];

                    return new License(id, hotelName, amountOfSlots, validUntill);
                }
            }

            // Returns null when no row matches the pair.
            return null;
        }
    }
}
