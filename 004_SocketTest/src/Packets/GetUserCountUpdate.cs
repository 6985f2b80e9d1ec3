/*
 * Defines a packet with no payload besides its client opcode.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class GetUserCountUpdate : AbstractNoDataPacket
    {
        public GetUserCountUpdate()
            : base(ClientOpCode.GetUserCountUpdate)
        { }
    }
}
