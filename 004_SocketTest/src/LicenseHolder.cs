/*
 * Handles one connected game server through its license lifecycle. The constructor registers
 * packet handlers and asks the server for its license. The reply is checked against the database,
 * and if that license ID is not already active, the holder is registered, the server is told its
 * slot count and a background thread starts polling user counts. Incoming replies update the
 * shared ButterflyServerDetails and fire its change event. Dispose unregisters the license,
 * signals disconnection and ends the polling loop.
 */
using System;
using SocketTest.Packets;
using SharedPacketLib.DataPackets;
using System.Threading;
using ConnectionManager;

namespace SocketTest
{
    public class LicenseHolder:IDisposable, ILicenseable
    {
        private ConnectionHandeler connectionHandeler;

        private License myLicense;

        private Thread getDataThread;

        private ButterflyServerDetails details;

        public bool IsShown { get; set; }

        /// <summary>
        /// Loop flag for LoopDaLoop; Dispose clears it so the thread exits after its current sleep.
        /// </summary>
        private bool gettingData = true;
        /// <summary>
        /// Set only once this holder wins its entry in the active list; it guards both the start-up
        /// in TriggerUpdate and the removal in Dispose.
        /// </summary>
        private bool addedToMainListDetails = false;

        public LicenseHolder(ConnectionHandeler connectionHandeler) {
            details = new ButterflyServerDetails(this);
            this.connectionHandeler = connectionHandeler;
            // Handlers are registered before the request is sent so the reply cannot arrive
            // unhandled.
            this.connectionHandeler.addPacketHandeler(ServerOpCode.RequestLicense, OnLicenseReceived);
            this.connectionHandeler.addPacketHandeler(ServerOpCode.UserCountResponse, OnUserCountUpdate);
            this.connectionHandeler.addPacketHandeler(ServerOpCode.QueryResult, OnQueryResult);
            this.connectionHandeler.addPacketHandeler(ServerOpCode.ServerFull, OnServerFull);
            this.connectionHandeler.sendPacket(new LicenseRequest());
        }

        private void TriggerUpdate() {
            if (!addedToMainListDetails) {
                // AddActiveLicense returns false when another holder already uses this license ID,
                // so one license serves one server at a time.
                if (AwsomeLicense.licenseRequester.AddActiveLicense(this))
                {
                    sendData(new ServerAproved(myLicense.amountOfSlots));
                    addedToMainListDetails = true;
                    // The thread was created in OnLicenseReceived; it starts only after approval.
                    getDataThread.Start();
                }
                else {
                    sendData(new ServerDenied("Server license is already active!"));
                    connectionHandeler.Dispose();
                }
            }
        }

        public void FireQuery(String query) {
            sendData(new RunQueryOnServer(query));
        }

        public void ShutdownServer(){
            sendData(new ForceServerShutdownPacket());
        }

        private void OnServerFull(ServerIncomingPacket packet) {
            details.ServerFull = true;
            details.triggerDetailsChanged(UpdateType.Server_is_full);
        }

        private void OnQueryResult(ServerIncomingPacket packet) {
            details.QueryResult = packet.ReadBoolean();
            details.triggerDetailsChanged(UpdateType.Query_result_status);
        }

        private void OnUserCountUpdate(ServerIncomingPacket packet) {
            details.UserCount = packet.ReadInt();
            details.triggerDetailsChanged(UpdateType.User_count_update);
        }

        private void OnLicenseReceived(ServerIncomingPacket packet)
        {
            // The handler is removed first, so a second license packet on this connection is
            // ignored.
            connectionHandeler.removeHandeler(ServerOpCode.RequestLicense);
            // Reads the username, then the license key, in that order.
            string username = packet.ReadString();
            string license = packet.ReadString();
            try
            {
                myLicense = AwsomeLicense.licenseRequester.GetLicense(username, license);
                gettingData = true;
                this.getDataThread = new Thread(LoopDaLoop) { IsBackground = true };
                TriggerUpdate();
            }
            catch (InvalidLicenseException){
                connectionHandeler.sendPacket(new ServerDenied("License incorrect!"));
                connectionHandeler.Dispose();
                return;
            }
        }

        public void forceUpdate() {
            sendData(new GetUserCountUpdate());
        }

        /// <summary>
        /// Requests a user count, then sleeps for "request.interval.active" milliseconds when
        /// IsShown is true and "request.interval.idle" otherwise; the choice is made every pass, so
        /// toggling IsShown takes effect after the current sleep.
        /// </summary>
        private void LoopDaLoop() {
            while (gettingData)
            {
                sendData(new GetUserCountUpdate());
                if(IsShown)
                    Thread.Sleep(AwsomeLicense.Configuration.getInt("request.interval.active"));
                else
                    Thread.Sleep(AwsomeLicense.Configuration.getInt("request.interval.idle"));
            }
            getDataThread = null;
        }

        public void Dispose()
        {
            // Only a registered holder removes its ID, so a denied duplicate cannot remove the
            // holder that owns the license.
            if (addedToMainListDetails) { 
                AwsomeLicense.licenseRequester.RemoveActiveLicense(this);
                details.serverDisconnect();   
            }
            // From here on sendData does nothing, since it checks for null.
            connectionHandeler = null;
            gettingData = false;
        }

        public String getLicenseID() {
            return myLicense.licenseID;
        }

        public ConnectionInformation getConnection() {
            return connectionHandeler.getConnection();
        }

        public long getPing(){
            return connectionHandeler.getPing();
        }

        public void sendData(ISendable data) { 
            if(connectionHandeler != null)
                connectionHandeler.sendPacket(data);
        }

        internal string getHotelName()
        {
            return myLicense.HotelName;
        }

        internal int getMaxOnline()
        {
            return myLicense.amountOfSlots;
        }
    }
}
