using System;
using System.Threading;
using Butterfly.MainServerConnectionHandeling;
using ClientImplementation.ConnectionClasses;
using ClientSide;
using SharedPacketLib.DataPackets;

namespace LicenseClient
{
    /// <summary>
    /// Plays a game server's part: connects to the licence server, answers GetLicense with the
    /// user and serial given, and prints what the server answers until it closes the connection.
    /// Usage: LicenseClient.exe host port user serial
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            ManualResetEvent finished = new ManualResetEvent(false);
            ClientConnectionManager connection = new ClientConnectionManager(args[0], int.Parse(args[1]));
            connection.OnConnectionChange += state =>
            {
                Console.WriteLine("Connection: " + state);
                if (state != ConnectionState.Opened)
                    finished.Set();
            };
            connection.registerPacket(ClientOpCode.GetLicense, packet =>
            {
                Console.WriteLine("GetLicense: sending user " + args[2] + " and serial " + args[3]);
                connection.sendData(new OutgoingSerialPacket(args[2], args[3]));
            }, true);
            connection.registerPacket(ClientOpCode.LicenseAccepted, packet => Console.WriteLine("LicenseAccepted: " + packet.ReadInt() + " slots"), true);
            connection.registerPacket(ClientOpCode.LicenseDenied, packet => Console.WriteLine("LicenseDenied: " + packet.ReadString()), true);
            connection.openConnection();
            finished.WaitOne();
        }
    }
}
