/*
 * Accept reply carrying the licensed slot count as one int after the LicenseAccepted opcode.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class ServerAproved : AbstractNoDataPacket
    {
        public ServerAproved(int amountOfSlots) : base(ClientOpCode.LicenseAccepted)
        {
            packet.WriteInt(amountOfSlots);
        }
    }
}
