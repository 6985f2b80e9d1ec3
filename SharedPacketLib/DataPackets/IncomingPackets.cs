using System.IO;
using System.Text;

namespace SharedPacketLib.DataPackets
{
    /// <summary>
    /// A received frame body: the opcode is read first, the values are read in write order.
    /// </summary>
    public abstract class AbstractIncomingPacket
    {
        private readonly BinaryReader reader;
        protected readonly int code;

        protected AbstractIncomingPacket(byte[] body)
        {
            reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
            code = reader.ReadInt32();
        }

        public int ReadInt()
        {
            return reader.ReadInt32();
        }

        public string ReadString()
        {
            return reader.ReadString();
        }

        public bool ReadBoolean()
        {
            return reader.ReadBoolean();
        }
    }

    /// <summary>
    /// Received by a game server.
    /// </summary>
    public class ClientIncomingPacket : AbstractIncomingPacket
    {
        public ClientIncomingPacket(byte[] body) : base(body) { }

        public ClientOpCode Opcode { get { return (ClientOpCode)code; } }
    }

    /// <summary>
    /// Received by the licence server.
    /// </summary>
    public class ServerIncomingPacket : AbstractIncomingPacket
    {
        public ServerIncomingPacket(byte[] body) : base(body) { }

        public ServerOpCode Opcode { get { return (ServerOpCode)code; } }
    }
}
