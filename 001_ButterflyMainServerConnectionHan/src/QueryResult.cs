/*
 * Builds a QUERY_RESULT-opcode packet whose only payload is the given boolean.
 */
using SharedPacketLib;
using SharedPacketLib.DataPackets;

namespace Butterfly.MainServerConnectionHandeling
{
    public class QueryResult : AbstractNoDataPacket
    {
        public QueryResult(bool p) : base(ServerOpCode.QUERY_RESULT)
        {
            this.packet.WriteBoolean(p);
        }
    }
}
