/*
 * Packet carrying a query string after the FireQuery opcode; built by LicenseHolder.FireQuery.
 */
using SharedPacketLib.DataPackets;
using System;

namespace SocketTest
{
    using SocketTest.Packets;
    public class RunQueryOnServer : AbstractNoDataPacket
    {
        public RunQueryOnServer(String query) : base(ClientOpCode.FireQuery)
        {
            packet.WriteString(query);
        }
    }
}
