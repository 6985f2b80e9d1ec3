using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;

namespace ClientSide
{
    /// <summary>
    /// Opened after a connect, Failed when the connect did not get through, Closed when an open
    /// connection is lost.
    /// </summary>
    public enum ConnectionState
    {
        Opened,
        Failed,
        Closed
    }

    /// <summary>
    /// A game server's TCP connection to the licence server: connects, sends frames and raises
    /// each arriving packet from its own reading thread.
    /// </summary>
    public class ClientSocketInformation : IDisposable
    {
        public delegate void ConnectionChanged(ConnectionState state);
        public delegate void PacketArrival(ClientIncomingPacket packet);

        public event ConnectionChanged connectionChanged;
        public event PacketArrival packetArrival;

        private readonly string ip;
        private readonly int port;
        /// <summary>
        /// Whether the reading thread is a background thread, which does not keep the program
        /// running.
        /// </summary>
        private readonly bool backgroundReader;
        private TcpClient client;
        private bool disposed;

        public ClientSocketInformation(string ip, int port, bool backgroundReader)
        {
            this.ip = ip;
            this.port = port;
            this.backgroundReader = backgroundReader;
        }

        public bool isConnectedToServer()
        {
            return client != null && client.Connected;
        }

        /// <summary>
        /// Blocks until the connect succeeds or fails, and reports which.
        /// </summary>
        public void ConnectToServer()
        {
            try
            {
                client = new TcpClient();
                client.Connect(ip, port);
            }
            catch (SocketException)
            {
                reportState(ConnectionState.Failed);
                return;
            }
            reportState(ConnectionState.Opened);
            new Thread(receive) { IsBackground = backgroundReader }.Start();
        }

        private void receive()
        {
            FrameBuffer frames = new FrameBuffer();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    foreach (byte[] body in frames.Add(buffer, count))
                        packetArrival?.Invoke(new ClientIncomingPacket(body));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
            client.Close();
            if (!disposed)
                reportState(ConnectionState.Closed);
        }

        private void reportState(ConnectionState state)
        {
            connectionChanged?.Invoke(state);
        }

        public void sendData(ClientOutgoingPacket packet)
        {
            byte[] frame = packet.getFrame();
            lock (this)
            {
                client.GetStream().Write(frame, 0, frame.Length);
            }
        }

        public void Dispose()
        {
            disposed = true;
            client?.Close();
        }
    }
}
