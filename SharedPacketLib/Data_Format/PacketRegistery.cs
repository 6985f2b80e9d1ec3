using System.Collections.Concurrent;

namespace SharedPacketLib.Data_Format
{
    /// <summary>
    /// One handler per opcode; handlers may be added, removed and looked up from any thread.
    /// </summary>
    public class PacketRegistery<TOpCode, TPacket>
    {
        public delegate void handlePacket(TPacket packet);

        private readonly ConcurrentDictionary<TOpCode, handlePacket> handelers = new ConcurrentDictionary<TOpCode, handlePacket>();

        /// <summary>
        /// Replaces any handler the opcode had.
        /// </summary>
        public void registerPacket(TOpCode code, handlePacket handeler)
        {
            handelers[code] = handeler;
        }

        public void removePacket(TOpCode code)
        {
            handelers.TryRemove(code, out _);
        }

        /// <summary>
        /// Null when the opcode has no handler.
        /// </summary>
        public handlePacket getHandeler(TOpCode code)
        {
            handelers.TryGetValue(code, out handlePacket handeler);
            return handeler;
        }
    }
}
