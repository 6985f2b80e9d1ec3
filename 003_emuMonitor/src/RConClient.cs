/*
 * Talks to the emulator's RCon port over TCP. checkPort probes the configured address and records
 * the result in the rconConnection flags that Program and CPUusage read. RconShutdown performs a
 * graceful stop: it sends an alert message, waits the configured number of seconds, then sends
 * shutdown, and AppController handles the emulator's exit. Each command opens its own connection.
 */
#region

using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

#endregion

namespace emuMonitor
{
    internal class RConClient
    {
        public static bool rconConnection = false;

        public void checkPort()
        {
            if (TestPort(Config.EmuIP, Config.EmuRconPort))
            {
                // Only the success path sets Program.rconConnection; a failed probe leaves it
                // unchanged.
                rconConnection = true;
                Program.rconConnection = true;
            }
            else
            {
                rconConnection = false;
            }
        }

        private bool TestPort(string ipString, int port)
        {
            ConsoleWriter.writeIt("Checking RCon connection........", 7, ConsoleColor.White, true);
            var ipAddress = System.Net.IPAddress.Parse(ipString);
            var portIsOpen = false;
            try
            {
                using var socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(ipAddress, port);
                if (socket.Connected)
                {
                    portIsOpen = true;
                    ConsoleWriter.writeIt("RCon connection success.", 7, ConsoleColor.White, true);
                }
                socket.Close();
            }
            catch (SocketException)
            {
                portIsOpen = false;
                ConsoleWriter.writeIt("RCon connection Failed.", 7, ConsoleColor.White, true);
            }
            return portIsOpen;
        }

        public void RconShutdown()
        {
            try
            {
                Program.RestartInProgress = true;
                string msg;
                int timer;
                // TimedStartStop.Closing selects the closing message and timer instead of the
                // restart alert; it is reset to false at the end.
                if (!TimedStartStop.Closing)
                {
                    msg = Config.RconHotelAlertMessage;
                    timer = Config.RconHotelAlertTimer;
                }
                else
                {
                    msg = Config.ClosingHaMessage;
                    timer = Config.ClosingHaTimer;
                }

                if (rconConnection)
                {                    
                    if (Program.RestartInProgress)
                    {
                        ConsoleWriter.writeIt("Sending HotelAlert to server.", 7, ConsoleColor.Gray, true);
                        // Command and argument go out as one string separated by the character
                        // with code 1: the alert command, 0x01, then the message.
                        ButteRcon(Config.RconHotelAlertCommand + Convert.ToChar(1) + msg);
                        ConsoleWriter.writeIt("Sending Shutdown in " + timer + " seconds.", 7, ConsoleColor.Gray, true);
                        // Blocks this thread for the whole notice period, so a timer of 60 sleeps
                        // 60,000 ms; that is why callers run this method on its own thread.
                        Thread.Sleep(timer*1000);
                        ConsoleWriter.writeIt("Sending Shutdown to server.", 7, ConsoleColor.Gray, true);
                        ButteRcon("shutdown" + Convert.ToChar(1));
                    }
                }
                // Both flags are cleared after the commands are sent, or at once when there is no
                // connection, so the monitor can trigger again.
                TimedStartStop.Closing = false;
                Program.RestartInProgress = false;
            }
            catch { }
        }

        public void ButteRcon(string command)
        {
            // A failed earlier probe is retried before every command, which also writes the probe
            // messages to the log.
            if (!rconConnection)
            {
                checkPort();
            }
            if (rconConnection)
            {                
                var bytes = new Byte[1024];
                
                try
                {
                    var ie = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Config.EmuIP), Config.EmuRconPort);
                    using var socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        socket.Connect(ie);
                        Byte[] comd = Encoding.ASCII.GetBytes(command);
                        Int32 bytesSent = socket.Send(comd);
                        // A single Receive reads at most 1024 bytes of the reply.
                        Int32 bytesRec = socket.Receive(bytes);

                        if (bytesRec > 0)
                        {
                            ConsoleWriter.writeIt("Server responded : ", 7, ConsoleColor.Gray, true);
                            ConsoleWriter.writeIt(Encoding.ASCII.GetString(bytes, 0, bytesRec), 7, ConsoleColor.Gray, true);
                        }

                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                    }
                    catch (ArgumentNullException) { }
                    catch (SocketException)
                    {
                        ConsoleWriter.writeIt("Could not connect to RCon", 7, ConsoleColor.Red, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }
    }
}
