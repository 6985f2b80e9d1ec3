using System;
using System.IO;
using System.Text;

namespace SharedPacketLib.DataPackets
{
    /// <summary>
    /// A packet being written: the opcode, then the values in write order. The frame puts the
    /// length of all that in front.
    /// </summary>
    public abstract class AbstractOutgoingPacket
    {
        private readonly MemoryStream body = new MemoryStream();
        private readonly BinaryWriter writer;

        protected AbstractOutgoingPacket(int opcode)
        {
            writer = new BinaryWriter(body, Encoding.UTF8);
            writer.Write(opcode);
        }

        public void WriteInt(int value)
        {
            writer.Write(value);
        }

        public void WriteString(string value)
        {
            writer.Write(value);
        }

        public void WriteBoolean(bool value)
        {
            writer.Write(value);
        }

        /// <summary>
        /// The bytes to send: the body's length as an int, then the body.
        /// </summary>
        public byte[] getFrame()
        {
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
            body.ToArray().CopyTo(frame, 4);
            return frame;
        }
    }

    /// <summary>
    /// Sent by a game server.
    /// </summary>
    public class ClientOutgoingPacket : AbstractOutgoingPacket
    {
        public ClientOutgoingPacket(ServerOpCode code) : base((int)code) { }
    }

    /// <summary>
    /// Sent by the licence server.
    /// </summary>
    public class ServerOutgoingPacket : AbstractOutgoingPacket
    {
        public ServerOutgoingPacket(ClientOpCode code) : base((int)code) { }
    }
}
