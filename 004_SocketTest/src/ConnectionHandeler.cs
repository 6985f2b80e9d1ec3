/*
 * Wraps one accepted ConnectionInformation: whole packets from its parser are routed by opcode to
 * handlers added with addPacketHandeler, and sends go out as length-prefixed frames. Start must
 * run once before the handler is used, because it hooks the parser and builds the PingChecker and
 * LicenseHolder before reading starts. When the connection raises connectionClosed, or Dispose is
 * called, everything is torn down once and Disconnection is raised.
 */
using System;
using System.Threading;
using ConnectionManager;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;
using SocketTest.Managers;

namespace SocketTest
{
    /// <summary>
    /// One game server's connection: passes its packets to the registered handlers and owns its
    /// PingChecker and LicenseHolder.
    /// </summary>
    public class ConnectionHandeler : IDisposable
    {
        public delegate void OnDisconnect(ConnectionHandeler handeler);
        public event OnDisconnect Disconnection;

        private readonly ConnectionInformation connection;
        private readonly PacketRegistery<ServerOpCode, ServerIncomingPacket> handelers = new PacketRegistery<ServerOpCode, ServerIncomingPacket>();
        private PingChecker pingChecker;
        private LicenseHolder licenseHolder;
        private int disposed;

        public int ID { get { return connection.channelID; } }

        public ConnectionHandeler(ConnectionInformation connection)
        {
            this.connection = connection;
            // If Dispose's own disconnect raises this event again, the Interlocked guard in
            // Dispose makes that second call return at once.
            connection.connectionClosed += c => Dispose();
        }

        public string getIp()
        {
            return connection.getIp();
        }

        /// <summary>
        /// Creates the PingChecker and LicenseHolder, whose handlers are then in place when
        /// reading begins.
        /// </summary>
        public void Start()
        {
            ((GamePacketParser)connection.parser).onNewPacket += handlePacket;
            // Both helpers are created before startPacketProcessing, so they exist before any
            // packet is read.
            pingChecker = new PingChecker(this);
            licenseHolder = new LicenseHolder(this);
            connection.startPacketProcessing();
        }

        private void handlePacket(ServerIncomingPacket packet)
        {
            // An opcode with no handler gives null, so its packet is dropped.
            handelers.getHandeler(packet.Opcode)?.Invoke(packet);
        }

        public void addPacketHandeler(ServerOpCode code, PacketRegistery<ServerOpCode, ServerIncomingPacket>.handlePacket handeler)
        {
            // Replaces any handler already registered for this opcode.
            handelers.registerPacket(code, handeler);
        }

        public void removeHandeler(ServerOpCode code)
        {
            handelers.removePacket(code);
        }

        public void sendPacket(ISendable packet)
        {
            connection.sendData(packet.getPacket().getFrame());
        }

        public ConnectionInformation getConnection()
        {
            return connection;
        }

        public long getPing()
        {
            // pingChecker stays null until Start has run, so this throws before then.
            return pingChecker.getPing();
        }

        /// <summary>
        /// Closes the connection and disposes both helpers; only the first call does anything.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 1)
                return;
            connection.disconnect();
            // The null checks are needed because both helpers are created only by Start.
            pingChecker?.Dispose();
            licenseHolder?.Dispose();
            // Raised last and at most once, after both helpers are disposed.
            Disconnection?.Invoke(this);
        }
    }
}
