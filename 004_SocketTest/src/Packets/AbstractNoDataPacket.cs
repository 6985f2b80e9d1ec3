/*
 * Base for outgoing packets: the constructor creates a ServerOutgoingPacket with the given opcode,
 * subclasses append their payload to it in their own constructors, and getPacket hands it to the
 * sender.
 */
using SharedPacketLib.DataPackets;
using SharedPacketLib.DataPackets.Helpers;
using SharedPacketLib.Data_Format;

namespace SocketTest.Packets
{
    public class AbstractNoDataPacket : ISendable
    {
        protected ServerOutgoingPacket packet;

        public AbstractNoDataPacket(ClientOpCode code)
        {
            packet = new ServerOutgoingPacket(code);
        }

        public AbstractOutgoingPacket getPacket()
        {
            return this.packet;
        }
    }
}
