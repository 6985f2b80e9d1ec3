/*
 * Tests the SocketTest license server as a separate mono process. Each server runs in a fresh
 * temporary folder with a copy of the shipped configuration.ini pointed at a free port, and the
 * tests talk to it through ClientConnectionManager. Every state change and received opcode becomes
 * a string in one BlockingCollection, so a test reads the server's side of the conversation in
 * order with ConnectionTests.Take. The last two tests use ConfigurationData and GamePacketParser
 * directly, without a server.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Butterfly.MainServerConnectionHandeling;
using ClientImplementation.ConnectionClasses;
using ClientSide;
using SharedPacketLib.DataPackets;
using SocketTest;
using Xunit;

namespace Tests
{
    public class LicenseServerTests
    {
        /// <summary>
        /// The build output of one of the project's programs, beside this test's own.
        /// </summary>
        internal static string Output(string project)
        {
            // BaseDirectory is this test's own bin/<configuration>/net48 folder, so four parents
            // up is the folder holding all projects; the configuration folder's name is reused so
            // the matching build of the other project is found.
            DirectoryInfo net48 = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            return Path.Combine(net48.Parent.Parent.Parent.Parent.FullName, project, "bin", net48.Parent.Name, "net48");
        }

        internal static string NewFolder()
        {
            // A new Guid as the name keeps each call's folder apart.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Starts SocketTest.exe under mono in a folder of its own, with the shipped settings but
        /// a free port and the ping interval given, and waits until it listens; without settings,
        /// and without waiting, when pingInterval is 0.
        /// </summary>
        private static Process StartServer(int port, int pingInterval)
        {
            string folder = NewFolder();
            if (pingInterval > 0)
            {
                Directory.CreateDirectory(Path.Combine(folder, "Settings"));
                // Only the port and ping interval lines are rewritten; every other line is copied
                // from the shipped file.
                File.WriteAllLines(Path.Combine(folder, "Settings/configuration.ini"),
                    File.ReadAllLines(Path.Combine(Output("004_SocketTest"), "Settings/configuration.ini"))
                        .Select(l => l.StartsWith("con.socket=") ? "con.socket=" + port : l.StartsWith("ping.interval=") ? "ping.interval=" + pingInterval : l));
            }
            Process server = Process.Start(new ProcessStartInfo("mono", Path.Combine(Output("004_SocketTest"), "SocketTest.exe"))
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Standard output is read and discarded as it comes, so the server cannot stall on a
            // full pipe; standard error is left for the test that reads it.
            server.OutputDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            if (pingInterval > 0)
                EmuMonitorTests.WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, 20);
            return server;
        }

        private static ClientConnectionManager Connect(int port, BlockingCollection<string> news)
        {
            ClientConnectionManager client = new ClientConnectionManager("127.0.0.1", port);
            client.OnConnectionChange += state => news.Add(state.ToString());
            foreach (ClientOpCode code in Enum.GetValues(typeof(ClientOpCode)))
                client.registerPacket(code, p => news.Add(p.Opcode == ClientOpCode.LicenseDenied ? p.Opcode + ": " + p.ReadString() : p.Opcode.ToString()), true);
            client.openConnection();
            // The first news must be the opened connection, before any packet.
            Assert.Equal("Opened", ConnectionTests.Take(news));
            return client;
        }

        /// <summary>
        /// A ping answer that carries only its opcode.
        /// </summary>
        private class OnPing : ISendable
        {
            public AbstractOutgoingPacket getPacket()
            {
                return new ClientOutgoingPacket(ServerOpCode.OnPing);
            }
        }

        [Fact]
        public void ServerListensAndEndsOnExit()
        {
            int port = ConnectionTests.FreePort();
            Process server = StartServer(port, 30);
            // The server reads commands from standard input, and exit must end it within 10
            // seconds.
            server.StandardInput.WriteLine("exit");
            Assert.True(server.WaitForExit(10000));
        }

        [Fact]
        public void ServerWithoutSettingsStopsWithTheMessage()
        {
            Process server = StartServer(ConnectionTests.FreePort(), 0);
            // Without a Settings folder the server reports the missing file on standard error;
            // ReadToEnd returns once the process closes that stream.
            Assert.Contains("Unable to locate configuration file at 'Settings/configuration.ini'.", server.StandardError.ReadToEnd());
            Assert.True(server.WaitForExit(10000));
        }

        [Fact]
        public void UnknownLicenseIsDeniedAndTheConnectionClosed()
        {
            int port = ConnectionTests.FreePort();
            Process server = StartServer(port, 30);
            try
            {
                BlockingCollection<string> news = new BlockingCollection<string>();
                ClientConnectionManager client = Connect(port, news);
                // The server asks for a license first.
                Assert.Equal("GetLicense", ConnectionTests.Take(news));
                client.sendData(new OutgoingSerialPacket("nobody", "made-up-key"));
                Assert.Equal("LicenseDenied: License incorrect!", ConnectionTests.Take(news));
                // After the denial, the server closes the connection.
                Assert.Equal("Closed", ConnectionTests.Take(news));
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void AnsweredPingsGetPingOkAndASilentConnectionIsClosed()
        {
            int port = ConnectionTests.FreePort();
            // A one-second ping interval keeps the waits short.
            Process server = StartServer(port, 1);
            try
            {
                BlockingCollection<string> answering = new BlockingCollection<string>();
                ClientConnectionManager client = Connect(port, answering);
                Assert.Equal("GetLicense", ConnectionTests.Take(answering));
                Assert.Equal("Ping", ConnectionTests.Take(answering));
                client.sendData(new OnPing());
                Assert.Equal("PingOk", ConnectionTests.Take(answering));

                BlockingCollection<string> silent = new BlockingCollection<string>();
                // This client never answers the ping, so the server must close it.
                Connect(port, silent);
                Assert.Equal("GetLicense", ConnectionTests.Take(silent));
                Assert.Equal("Ping", ConnectionTests.Take(silent));
                Assert.Equal("Closed", ConnectionTests.Take(silent));
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void ConfigurationSplitsAtTheFirstEqualsAndSkipsComments()
        {
            string file = Path.Combine(NewFolder(), "configuration.ini");
            File.WriteAllText(file, "a=b=c\n# c=d\n\nno equals\nkey=value\n");
            ConfigurationData configuration = new ConfigurationData(file);
            // Only 'a=b=c' and 'key=value' count; the comment, the empty line and the line without
            // '=' are skipped.
            Assert.Equal(2, configuration.data.Count);
            Assert.Equal("b=c", configuration.data["a"]);

            File.WriteAllText(file, "a=1\na=2\n");
            // A repeated key and a missing file both throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new ConfigurationData(file));
            Assert.Throws<ArgumentException>(() => new ConfigurationData(file + ".missing"));
        }

        [Fact]
        public void ParserGivesWholePacketsFromSplitAndJoinedReads()
        {
            // The test works with a clone and subscribes to the clone's onNewPacket event.
            GamePacketParser parser = (GamePacketParser)new GamePacketParser().Clone();
            BlockingCollection<string> packets = new BlockingCollection<string>();
            parser.onNewPacket += p => packets.Add((p.Opcode == ServerOpCode.RequestLicense) + " " + p.ReadString());
            byte[] serial = new OutgoingSerialPacket("user", "key").getPacket().getFrame();
            byte[] both = serial.Concat(serial).ToArray();

            // The first five bytes alone complete no packet.
            parser.handlePacketData(both, 5);
            Assert.Empty(packets);
            // The rest completes the first frame and holds all of the second, so this one call
            // gives both packets; each handler reads only the user string.
            parser.handlePacketData(both.Skip(5).ToArray(), both.Length - 5);
            Assert.Equal(new[] { "True user", "True user" }, packets.ToArray());
        }
    }
}
