namespace SharedPacketLib.DataPackets
{
    /// <summary>
    /// Anything that can hand over a packet to send.
    /// </summary>
    public interface ISendable
    {
        AbstractOutgoingPacket getPacket();
    }
}
