using System;
using System.Threading;
using ClientSide;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;

namespace ClientImplementation.ConnectionClasses
{
    /// <summary>
    /// Owns one socket wrapper and one packet processor, forwarding the wrapper's events to
    /// subscribers and registered handlers; reset swaps both for fresh instances on the same
    /// address.
    /// </summary>
    public class ClientConnectionManager : IDisposable
    {
        #region Fields

        /// <summary>
        /// The processor.
        /// </summary>
        PacketProcessor processor;

        /// <summary>
        /// The connection.
        /// </summary>
        ClientSocketInformation connection;

        /// <summary>
        /// True when we are connecting to the server.
        /// </summary>
        bool isConnecting;

        string ip;

        int port;

        #endregion

        #region Delegates

        /// <summary>
        /// Handles the networking state in the system.
        /// </summary>
        /// <param name="state"></param>
        public delegate void connectionChanged(ConnectionState state);

        /// <summary>
        /// Fired when the system gets a new connection state.
        /// </summary>
        public event connectionChanged OnConnectionChange;

        #endregion
        /// <summary>
        /// The address is stored so reset can build a new connection to the same server.
        /// </summary>
        public ClientConnectionManager(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
            connection = new ClientSocketInformation(ip, port, true);
            connection.connectionChanged += reportNewConnectionState;
            connection.packetArrival += packetArrival;

            processor = new PacketProcessor();
        }

        /// <summary>
        /// Drops every registered handler and any queued packets, because a new processor replaces
        /// the old one, so callers must register their packets again after a reset.
        /// </summary>
        public void reset()
        {
            connection.Dispose();
            // Unhooking the old wrapper keeps any late events from it out of this manager once it
            // is replaced.
            connection.connectionChanged -= reportNewConnectionState;
            connection.packetArrival -= packetArrival;
            connection = new ClientSocketInformation(ip, port, true);
            connection.connectionChanged += reportNewConnectionState;
            connection.packetArrival += packetArrival;

            processor = new PacketProcessor();
        }

        #region Packet Registration

        /// <summary>
        /// Stes the processor to handle a specified packet.
        /// </summary>
        /// <param name="code">The </param>
        /// <param name="packetFunction"></param>
        public void registerPacket(SharedPacketLib.DataPackets.ClientOpCode code,
            PacketRegistery<ClientOpCode, ClientIncomingPacket>.handlePacket packetFunction, bool handleImmidiate = false)
        {
            processor.registerPacket(code, packetFunction, handleImmidiate);
        }

        public void removePacket(ClientOpCode code)
        {
            processor.removePacket(code);
        }

        #endregion

        #region Connection Setup

        /// <summary>
        /// Called by the connection wrapper when a packet arrives.
        /// </summary>
        private void packetArrival(ClientIncomingPacket packet)
        {
            processor.handlePacket(packet);
        }

        /// <summary>
        /// Connects to the server.
        /// </summary>
        public void openConnection()
        {
            // An already open connection is reported at once instead of starting a second connect.
            if (connection.isConnectedToServer())
            {
                reportNewConnectionState(ConnectionState.Opened);
                return;
            }

            // The flag lets only one background connect run at a time; repeated calls while it is
            // set do nothing.
            if (!isConnecting)
            {
                isConnecting = true;
                // Connecting runs on its own thread so the caller is not blocked while the server
                // is reached.
                System.Threading.Thread tthread = new System.Threading.Thread(connectToServer);
                tthread.Start();
            }
        }

        /// <summary>
        /// Connects to the server.
        /// </summary>
        private void connectToServer()
        {
            connection.ConnectToServer();

            // Cleared only after ConnectToServer returns, so another connect can start from then
            // on.
            isConnecting = false;
        }

        #endregion

        /// <summary>
        /// Reports the connection state to anyone who wants to know.
        /// </summary>
        /// <param name="state"></param>
        private void reportNewConnectionState(ConnectionState state)
        {
            if (OnConnectionChange != null)
                OnConnectionChange(state);
        }

        /// <summary>
        /// Sends data through the socket.
        /// </summary>
        /// <param name="packet">The packet to send.</param>
        public void sendData(SharedPacketLib.DataPackets.ISendable packet)
        {
            connection.sendData(packet.getPacket() as ClientOutgoingPacket);
        }

        /// <summary>
        /// Meant to be called from the main thread; queued handlers run on the calling thread.
        /// </summary>
        public void processSyncedMessages()
        {
            processor.processPackets();
        }


        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
