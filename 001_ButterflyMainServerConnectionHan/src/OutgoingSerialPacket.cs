/*
 * Builds a SERIAL-opcode packet carrying a user and a serial string.
 */
using System;

using SharedPacketLib;
using SharedPacketLib.DataPackets;

namespace Butterfly.MainServerConnectionHandeling
{
    public class OutgoingSerialPacket : AbstractNoDataPacket
    {
        public OutgoingSerialPacket(String user, String serial) : base(ServerOpCode.SERIAL)
        {
            // User is written before serial, which fixes their order in the payload.
            this.packet.WriteString(user);
            this.packet.WriteString(serial);
        }
    }
}
