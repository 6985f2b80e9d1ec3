/*
 * Opcode-only packet asking a newly connected server for its license; sent by the LicenseHolder
 * constructor.
 */
using SharedPacketLib.DataPackets;

namespace SocketTest.Packets
{
    public class LicenseRequest : AbstractNoDataPacket
    {
        public LicenseRequest() : base(ClientOpCode.GetLicense){ }
    }
}
