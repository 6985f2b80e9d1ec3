/*
 * Checks packet encoding and dispatch without sockets. Body builds a sendable's frame and unwraps
 * it with FrameBuffer, and the tests read the result back as an incoming packet. PacketRegistery
 * and PacketProcessor are then checked for replacing, removing and dispatching handlers, with
 * queued handlers running only on processPackets.
 */
using System.Collections.Generic;
using Butterfly.MainServerConnectionHandeling;
using ClientImplementation.ConnectionClasses;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;
using SocketTest;
using SocketTest.Packets;
using Xunit;

namespace Tests
{
    public class PacketTests
    {
        internal static byte[] Body(ISendable sendable)
        {
            byte[] frame = sendable.getPacket().getFrame();
            // A whole frame given at once must yield exactly one body.
            return Assert.Single(new FrameBuffer().Add(frame, frame.Length));
        }

        [Fact]
        public void GameServerPacketsReadBackAsTheirOpcodeAndValues()
        {
            ServerIncomingPacket serial = new ServerIncomingPacket(Body(new OutgoingSerialPacket("user", "serial")));
            Assert.Equal(ServerOpCode.RequestLicense, serial.Opcode);
            // Values come back in the order they were written.
            Assert.Equal("user", serial.ReadString());
            Assert.Equal("serial", serial.ReadString());

            ServerIncomingPacket query = new ServerIncomingPacket(Body(new QueryResult(true)));
            Assert.Equal(ServerOpCode.QueryResult, query.Opcode);
            Assert.True(query.ReadBoolean());

            ServerIncomingPacket version = new ServerIncomingPacket(Body(new ServerVersionResponse(42)));
            Assert.Equal(ServerOpCode.SERVER_VERSION_RESPONSE, version.Opcode);
            Assert.Equal(42, version.ReadInt());
        }

        [Fact]
        public void RegistryReplacesRemovesAndLooksUpHandlers()
        {
            PacketRegistery<ClientOpCode, int> registry = new PacketRegistery<ClientOpCode, int>();
            List<string> calls = new List<string>();
            Assert.Null(registry.getHandeler(ClientOpCode.Ping));
            registry.registerPacket(ClientOpCode.Ping, p => calls.Add("first"));
            registry.registerPacket(ClientOpCode.Ping, p => calls.Add("second"));
            registry.getHandeler(ClientOpCode.Ping)(0);
            // A second registration for the same opcode replaces the first.
            Assert.Equal(new[] { "second" }, calls);
            registry.removePacket(ClientOpCode.Ping);
            Assert.Null(registry.getHandeler(ClientOpCode.Ping));
        }

        [Fact]
        public void ProcessorRunsImmediateHandlersAtOnceAndQueuedOnesWhenProcessed()
        {
            PacketProcessor processor = new PacketProcessor();
            List<string> calls = new List<string>();
            processor.registerPacket(ClientOpCode.Ping, p => calls.Add("immediate"), true);
            processor.registerPacket(ClientOpCode.Ping, p => calls.Add("queued ping"));
            processor.registerPacket(ClientOpCode.PingOk, p => calls.Add("queued ok"));

            processor.handlePacket(new ClientIncomingPacket(Body(new PingRequestPacket())));
            processor.handlePacket(new ClientIncomingPacket(Body(new PingOkPacket())));
            // No handler for it: dequeued and dropped.
            processor.handlePacket(new ClientIncomingPacket(Body(new LicenseRequest())));
            // The immediate Ping handler ran as soon as its packet was handled; nothing queued has
            // run yet.
            Assert.Equal(new[] { "immediate" }, calls);
            processor.processPackets();
            // Only the queued PingOk handler runs; the queued Ping registration does not run for
            // that packet.
            Assert.Equal(new[] { "immediate", "queued ok" }, calls);

            processor.removePacket(ClientOpCode.Ping);
            processor.handlePacket(new ClientIncomingPacket(Body(new PingRequestPacket())));
            processor.processPackets();
            // With Ping removed, none of its handlers runs.
            Assert.Equal(2, calls.Count);
        }
    }
}
