/*
 * Denial reply: the LicenseDenied opcode followed by the reason text, used for unknown and
 * already-active licenses.
 */
using System;
using SharedPacketLib.DataPackets;

namespace SocketTest
{
    public class ServerDenied : SocketTest.Packets.AbstractNoDataPacket
    {
        private String p;

        public ServerDenied(String p) : base(ClientOpCode.LicenseDenied)
        {
            packet.WriteString(p);
        }
    }
}
