/*
 * Drives a ClientConnectionManager against a plain TcpListener on loopback, with the test acting
 * as the server by hand: it reads the client's frames through FrameBuffer and writes raw frames
 * back. State changes and immediate handler results go into BlockingCollections that Take drains
 * with a timeout. Queued handlers fill their list only when processSyncedMessages is called.
 * FreePort is also used by the other test classes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Butterfly.MainServerConnectionHandeling;
using ClientImplementation.ConnectionClasses;
using ClientSide;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;
using SocketTest;
using SocketTest.Packets;
using Xunit;

namespace Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Blocks for up to 10 seconds for the next item and fails the test if none arrives in
        /// time.
        /// </summary>
        internal static T Take<T>(BlockingCollection<T> items)
        {
            Assert.True(items.TryTake(out T item, 10000), "nothing arrived");
            return item;
        }

        /// <summary>
        /// Port 0 lets the system pick an unused port, and the listener is stopped again so the
        /// caller can use that port afterwards.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ManagerConnectsSendsAndHandsOnArrivingPackets()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ClientConnectionManager manager = new ClientConnectionManager("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            BlockingCollection<ConnectionState> states = new BlockingCollection<ConnectionState>();
            BlockingCollection<int> immediate = new BlockingCollection<int>();
            List<string> queued = new List<string>();
            manager.OnConnectionChange += states.Add;
            manager.registerPacket(ClientOpCode.LicenseAccepted, p => immediate.Add(p.ReadInt()), true);
            manager.registerPacket(ClientOpCode.LicenseDenied, p => queued.Add(p.ReadString()));
            manager.openConnection();
            Socket server = listener.AcceptSocket();
            Assert.Equal(ConnectionState.Opened, Take(states));

            manager.sendData(new OutgoingSerialPacket("user", "serial"));
            FrameBuffer received = new FrameBuffer();
            byte[] buffer = new byte[100];
            List<byte[]> bodies;
            // A frame may arrive over several reads, so reading goes on until FrameBuffer yields
            // at least one whole body.
            do
                bodies = received.Add(buffer, server.Receive(buffer));
            while (bodies.Count == 0);
            Assert.Equal(PacketTests.Body(new OutgoingSerialPacket("user", "serial")), Assert.Single(bodies));

            // One frame split over two reads, then two frames in one.
            byte[] accepted = new ServerAproved(7).getPacket().getFrame();
            server.Send(accepted.Take(3).ToArray());
            // The pause keeps the two halves in separate reads, so the client has to join them
            // itself.
            Thread.Sleep(200);
            server.Send(accepted.Skip(3).ToArray());
            Assert.Equal(7, Take(immediate));
            server.Send(new ServerDenied("no").getPacket().getFrame().Concat(accepted).ToArray());
            // Both frames came in one send: the accepted handler has run, but the denied one waits
            // in the queue until processSyncedMessages.
            Assert.Equal(7, Take(immediate));
            Assert.Empty(queued);
            manager.processSyncedMessages();
            Assert.Equal(new[] { "no" }, queued);

            manager.removePacket(ClientOpCode.LicenseDenied);
            server.Send(new ServerDenied("again").getPacket().getFrame());
            server.Send(accepted);
            // Frames on one connection arrive in order, so once this value shows, the earlier
            // denied frame has been handled too; with its handler removed, nothing more is queued.
            Assert.Equal(7, Take(immediate));
            manager.processSyncedMessages();
            Assert.Single(queued);

            manager.reset();
            manager.openConnection();
            Socket second = listener.AcceptSocket();
            Assert.Equal(ConnectionState.Opened, Take(states));
            second.Send(accepted);
            Thread.Sleep(500);
            // The test expects reset to drop the earlier registrations, so the same frame on the
            // new connection reaches no handler within half a second.
            Assert.Empty(immediate);
            manager.Dispose();
            listener.Stop();
        }

        [Fact]
        public void ConnectToAPortNobodyListensOnIsNotOpened()
        {
            ClientConnectionManager manager = new ClientConnectionManager("127.0.0.1", FreePort());
            BlockingCollection<ConnectionState> states = new BlockingCollection<ConnectionState>();
            manager.OnConnectionChange += states.Add;
            manager.openConnection();
            // Nothing listens on the port, so the first reported state must be something other
            // than Opened.
            Assert.NotEqual(ConnectionState.Opened, Take(states));
        }
    }
}
