using SharedPacketLib;
using SharedPacketLib.DataPackets;

namespace Butterfly.MainServerConnectionHandeling
{
    /// <summary>
    /// The message carries only the type code followed by the version number as a single int.
    /// </summary>
    public class ServerVersionResponse : AbstractNoDataPacket
    {
        /// <summary>
        /// Builds the version response packet for the main server
        /// </summary>
        public ServerVersionResponse(int versionNumber) : base(ServerOpCode.SERVER_VERSION_RESPONSE)
        {
            this.packet.WriteInt(versionNumber);
        }
    }
}
