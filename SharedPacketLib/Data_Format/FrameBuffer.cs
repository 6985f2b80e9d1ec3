using System;
using System.Collections.Generic;

namespace SharedPacketLib.Data_Format
{
    /// <summary>
    /// Gathers the bytes of one connection and cuts them into frame bodies, whether a frame
    /// arrives split over several reads or several frames arrive in one.
    /// </summary>
    public class FrameBuffer
    {
        private readonly List<byte> pending = new List<byte>();

        /// <summary>
        /// Adds count bytes of data and gives back every frame body that is now whole.
        /// </summary>
        public List<byte[]> Add(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
                pending.Add(data[i]);

            List<byte[]> bodies = new List<byte[]>();
            while (pending.Count >= 4)
            {
                int length = BitConverter.ToInt32(pending.GetRange(0, 4).ToArray(), 0);
                if (pending.Count < 4 + length)
                    break;
                bodies.Add(pending.GetRange(4, length).ToArray());
                pending.RemoveRange(0, 4 + length);
            }
            return bodies;
        }
    }
}
