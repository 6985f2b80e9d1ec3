/*
 * Holds one outgoing packet tagged with an opcode; subclass constructors append its fields, then
 * getPacket hands it out.
 */
using SharedPacketLib;
using SharedPacketLib.DataPackets;

namespace Butterfly.MainServerConnectionHandeling
{
    public abstract class AbstractNoDataPacket : ISendable
    {
        /// <summary>
        /// Created in the base constructor, so it exists before any subclass writes to it.
        /// </summary>
        protected ClientOutgoingPacket packet;

        public AbstractNoDataPacket(ServerOpCode code)
        {
            this.packet = new ClientOutgoingPacket(code);
        }

        public AbstractOutgoingPacket getPacket()
        {
            return this.packet;
        }
    }
}
