/*
 * Two opcode-only packets for the PingOk and Ping opcodes, neither carrying any payload.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class PingOkPacket : AbstractNoDataPacket
    {
        public PingOkPacket():base(ClientOpCode.PingOk){}
    }

    public class PingRequestPacket : AbstractNoDataPacket
    {
        public PingRequestPacket() : base(ClientOpCode.Ping) { }
    }
}
