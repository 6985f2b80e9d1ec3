/*
 * Packet with only the ServerVersionNotOk opcode and no payload at all.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class VersionOutOfDatePacket : AbstractNoDataPacket
    {
        public VersionOutOfDatePacket() : base(ClientOpCode.ServerVersionNotOk)
        {
        }
    }
}
