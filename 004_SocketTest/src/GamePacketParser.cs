/*
 * Takes the raw reads of one connection, keeps any partial frame in a FrameBuffer, and raises
 * onNewPacket for each whole frame body.
 */
using ConnectionManager;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;

namespace SocketTest
{
    /// <summary>
    /// Turns the bytes of one connection into ServerIncomingPackets, whole frames only.
    /// </summary>
    public class GamePacketParser : IDataParser
    {
        public delegate void PacketReceived(ServerIncomingPacket packet);
        public event PacketReceived onNewPacket;

        private readonly FrameBuffer frames = new FrameBuffer();

        public void handlePacketData(byte[] data, int count)
        {
            // One read can finish no frame or several.
            foreach (byte[] body in frames.Add(data, count))
                onNewPacket?.Invoke(new ServerIncomingPacket(body));
        }

        public object Clone()
        {
            // Gives a fresh, empty buffer with no subscribers, so connections share neither
            // partial frames nor handlers.
            return new GamePacketParser();
        }
    }
}
