/*
 * Packet with only the ServerVersionOk opcode and no payload.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class VersionAproved : AbstractNoDataPacket
    {
        public VersionAproved() : base(ClientOpCode.ServerVersionOk){   }
    }
}
