// Stand-in for the outside ConnectionManager library that the licence server was built against:
// a TCP listener that keeps its connection limits and hands each new connection to its subscribers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ConnectionManager
{
    /// <summary>
    /// Turns the bytes of one connection into packets; each connection gets a clone of its own.
    /// </summary>
    public interface IDataParser : ICloneable
    {
        void handlePacketData(byte[] data, int count);
    }

    public class SocketManager
    {
        public delegate void ConnectionEvent(ConnectionInformation connection);
        public event ConnectionEvent connectionEvent;

        private TcpListener listener;
        private int maxConnections, connectionsPerIp, nextId;
        private IDataParser parser;
        private bool disableNagle;
        private readonly Dictionary<string, int> perIp = new Dictionary<string, int>();

        public void init(int port, int maxConnections, int connectionsPerIp, IDataParser parser, bool disableNagle)
        {
            listener = new TcpListener(IPAddress.Any, port);
            this.maxConnections = maxConnections;
            this.connectionsPerIp = connectionsPerIp;
            this.parser = parser;
            this.disableNagle = disableNagle;
        }

        public void initializeConnectionRequests()
        {
            listener.Start();
            new Thread(acceptConnections) { IsBackground = true }.Start();
        }

        private void acceptConnections()
        {
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                socket.NoDelay = disableNagle;
                string ip = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
                lock (perIp)
                {
                    perIp.TryGetValue(ip, out int count);
                    if (perIp.Values.Sum() >= maxConnections || count >= connectionsPerIp)
                    {
                        socket.Close();
                        continue;
                    }
                    perIp[ip] = count + 1;
                }
                ConnectionInformation connection = new ConnectionInformation(socket, ++nextId, ip, (IDataParser)parser.Clone());
                connection.connectionClosed += connectionClosed;
                connectionEvent?.Invoke(connection);
            }
        }

        private void connectionClosed(ConnectionInformation connection)
        {
            lock (perIp)
            {
                if (--perIp[connection.getIp()] == 0)
                    perIp.Remove(connection.getIp());
            }
        }
    }

    public class ConnectionInformation
    {
        public delegate void ConnectionChange(ConnectionInformation connection);
        /// <summary>
        /// Raised once, when either side closes the connection.
        /// </summary>
        public event ConnectionChange connectionClosed;

        private readonly Socket socket;
        private readonly string ip;
        private int closed;

        public IDataParser parser { get; private set; }
        public int channelID { get; private set; }

        public ConnectionInformation(Socket socket, int channelID, string ip, IDataParser parser)
        {
            this.socket = socket;
            this.channelID = channelID;
            this.ip = ip;
            this.parser = parser;
        }

        public string getIp()
        {
            return ip;
        }

        /// <summary>
        /// Reads on a background thread and hands every read to the parser.
        /// </summary>
        public void startPacketProcessing()
        {
            new Thread(receive) { IsBackground = true }.Start();
        }

        private void receive()
        {
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = socket.Receive(buffer)) > 0)
                    parser.handlePacketData(buffer, count);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
            disconnect();
        }

        public void sendData(byte[] data)
        {
            try
            {
                lock (socket)
                    socket.Send(data);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                disconnect();
            }
        }

        public void disconnect()
        {
            if (Interlocked.Exchange(ref closed, 1) == 1)
                return;
            try { socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
            socket.Close();
            connectionClosed?.Invoke(this);
        }
    }
}
