/*
 * Runs a blocking TCP command loop that takes one connection at a time, checks the caller's
 * address against a semicolon-separated list from Config, reads one message and acts on it. A
 * message is a command name, optionally followed by the character with code 1 and an argument
 * string. The reply echoes the command name, the same separator and a status text. The restart and
 * stop commands set the shared Config.autoRestart flag, then start a separate thread that shuts
 * the emulator down through RConClient or AppController.killIt.
 */
using System;
using System.Net;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace emuMonitor
{
    class RConServer {
        /// <summary>
        /// Read once, when the class is first used, so a later change to Config.RemotePort has no
        /// effect until the process restarts.
        /// </summary>
        private static int port = System.Convert.ToInt32(Config.RemotePort);
        public void StartListening() {
            string[] allowedIPs = Config.RemoteAllowedIPs.Split(';');
            IPAddress remoteAddress = IPAddress.Any;
            TcpListener listener = new TcpListener(remoteAddress, port);
            listener.Start();
            ConsoleWriter.writeIt("Remote Server is running", 7, System.ConsoleColor.White, true);
            ConsoleWriter.writeIt("Listening on port " + port, 7, System.ConsoleColor.White, true);
            ConsoleWriter.writeIt("Waiting for connections...", 7, System.ConsoleColor.White, true);
            // This loop never exits, so StartListening blocks its calling thread for good. Each
            // pass handles one socket: one read, at most one reply, then Close.
            while (true) {
                Socket s = listener.AcceptSocket();
                IPEndPoint ipEndPoint = s.RemoteEndPoint as IPEndPoint;
                if (allowedIPs.Contains(ipEndPoint.Address.ToString()))
                {
                    byte[] b = new byte[65535];
                    // A single Receive returns whatever arrived in one read, up to 65535 bytes. If
                    // the peer closes without sending, k is 0 and the empty string skips all
                    // handling.
                    int k =s.Receive(b);
                    string data = Encoding.Default.GetString(b, 0, k);
                    if (data.Length > 0)
                    {
                        string cmd = "";
                        string m = "";
                        // With a separator, the text before the first code-1 character is the
                        // command and the text after it is the argument. For example, "stop", then
                        // char 1, then "now" gives cmd "stop" and m "now". Without a separator the
                        // whole message is the command.
                        if (data.IndexOf(Convert.ToChar(1)) != -1)
                        {
                            cmd = data.Split(Convert.ToChar(1))[0];
                            m = data.Split(Convert.ToChar(1))[1];
                        }
                        else
                        {
                            cmd = data;
                            m = "";
                        }
                        string[] args = m.Split(' ');

                        // Matching ignores case. An unknown command hits default, gets no reply,
                        // and the socket is simply closed.
                        switch (cmd.ToLower())
                        {
                            case "harestart":
                                ConsoleWriter.writeIt("Remote restart requested.", 7, System.ConsoleColor.Red, true);
                                ASCIIEncoding asciiResult1 = new ASCIIEncoding();
                                s.Send(asciiResult1.GetBytes("harestart" + Convert.ToChar(1) + "Shutdown command executed."));
                                Config.autoRestart = true;
                                // When RConClient reports a live connection, shutdown goes through
                                // RconShutdown; otherwise it goes through AppController.killIt.
                                // Either runs on a new thread so the accept loop continues without
                                // waiting for it.
                                if (RConClient.rconConnection == true)
                                {
                                    RConClient rCon = new RConClient();
                                    ThreadStart shutdownServer = new ThreadStart(rCon.RconShutdown);
                                    Thread rconShutdownThread = new Thread(shutdownServer);
                                    rconShutdownThread.Start();
                                }
                                else
                                {
                                    AppController MyController1 = new AppController();
                                    ThreadStart killEmu1 = new ThreadStart(MyController1.killIt);
                                    Thread Emu1 = new Thread(killEmu1);
                                    Emu1.Start();
                                }

                                break;
                            case "restart":
                                // Unlike harestart, this always shuts down via
                                // AppController.killIt and never via RConClient.
                                Config.autoRestart = true;
                                ASCIIEncoding asciiResult = new ASCIIEncoding();
                                s.Send(asciiResult.GetBytes("restart" + Convert.ToChar(1) + "Shutdown command executed."));
                                AppController MyController = new AppController();
                                ThreadStart killEmu = new ThreadStart(MyController.killIt);
                                Thread Emu = new Thread(killEmu);
                                Emu.Start();
                                break;
                            case "stop":
                                
                                ASCIIEncoding asciiResult2 = new ASCIIEncoding();
                                s.Send(asciiResult2.GetBytes("stop" + Convert.ToChar(1) + "Stop command executed."));
                                // Stop is the only command here that sets autoRestart to false;
                                // both restart variants set it true.
                                Config.autoRestart = false;
                                AppController MyController2 = new AppController();
                                ThreadStart killEmu2 = new ThreadStart(MyController2.killIt);
                                Thread Emu2 = new Thread(killEmu2);
                                Emu2.Start();

                                break;
                            case "getusage":
                                ASCIIEncoding usageAscii = new ASCIIEncoding();
                                // The reply is "usage", the separator, then CPU usage, memory
                                // usage and the running state, separated by single spaces.
                                s.Send(usageAscii.GetBytes("usage" + Convert.ToChar(1) + CPUusage.curCPU + " " + CPUusage.curMEM + " " + AppController.isRunning()));
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // A denied caller gets plain text with no separator, and its message is never
                    // read.
                    ASCIIEncoding asciiAcces = new ASCIIEncoding();
                    s.Send(asciiAcces.GetBytes("Access denied!"));
                    ConsoleWriter.writeIt("Connection denied from " + ipEndPoint.Address, 7, System.ConsoleColor.White, true);
                }
                // Reached on every path, including denied and unknown commands, so each connection
                // gets exactly one exchange.
                s.Close();
            }

        }

        private static void Process(string data)
        {
        }   
    }

}
