/*
 * Opcode-only packet with no payload, sent by LicenseHolder.ShutdownServer.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class ForceServerShutdownPacket : AbstractNoDataPacket
    {
        public ForceServerShutdownPacket() : base(ClientOpCode.Shutdown) { }
    }
}
