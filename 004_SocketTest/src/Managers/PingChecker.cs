/*
 * Keeps one connection alive by pinging it on a timer and disposing it when a ping goes
 * unanswered. The constructor subscribes to the handler's disconnect event and ping opcode, then
 * starts the timer. Each tick either sends a ping, clears the flags after a reply, or drops the
 * connection. Replies stop a stopwatch whose reading is kept as the last ping time.
 */
using System;
using SharedPacketLib.DataPackets;
using Helpers.Network;
using SocketTest.Packets;
using Helpers;
using System.Timers;
using System.Diagnostics;

namespace SocketTest.Managers
{
    public class PingChecker : IDisposable
    {
        /// <summary>
        /// Alle tijden in seconden
        /// </summary>
        private Timer myPingTimer;
        private ConnectionHandeler handeler;
        private Stopwatch pingResponseTime;
        private bool sendPing = false, receivedPing = false;
        /// <summary>
        /// Reported by getPing until the first reply has been timed.
        /// </summary>
        private long lastResponseTime = 9999;

        ~PingChecker()
        {
            Out.writeSpecialLine("Disposed PingChecker ", Out.logFlags.OPTION_NONE, ConsoleColor.Red, ConsoleColor.Yellow, "Disposer -> ");
        }

        public PingChecker(ConnectionHandeler handeler)
        {
            this.handeler = handeler;
            pingResponseTime = new Stopwatch();

            //het interval van de ping.
            int time = AwsomeLicense.Configuration.getInt("ping.interval");
            //moet minimaal 1 seconde zijn.
            if (time < 1) time = 1;
            // Converts the clamped seconds to the milliseconds the timer expects; for example a
            // configured 0 becomes 1, then 1000 ms.
            time *= 1000;

            //aanmaken ping timer
            myPingTimer = new System.Timers.Timer(time);

            //registreren van de events
            handeler.Disconnection += new ConnectionHandeler.OnDisconnect(userDisconnected);
            handeler.addPacketHandeler(ServerOpCode.OnPing, handleReceivedPing);

            myPingTimer.Elapsed += new ElapsedEventHandler(doPingCheck);
            myPingTimer.Start();
        }

        /// <summary>
        /// Deze methode wordt aangeroepen als de userdisconnect
        /// </summary>
        private void userDisconnected(ConnectionHandeler handeler)
        {
            // Undoes each registration made in the constructor, then releases the timer.
            myPingTimer.Elapsed -= new ElapsedEventHandler(doPingCheck);
            handeler.Disconnection -= new ConnectionHandeler.OnDisconnect(userDisconnected);
            handeler.removeHandeler(ServerOpCode.OnPing);
            myPingTimer.Dispose();
        }

        /// <summary>
        /// One tick sends a ping; the next tick either finds a reply and clears both flags, so the
        /// tick after that sends again, or finds none and disposes the handler. A client therefore
        /// gets between one and two intervals to answer.
        /// </summary>
        private void doPingCheck(object sender, ElapsedEventArgs e)
        {
            if (sendPing && receivedPing)
            {
                sendPing = false;
                receivedPing = false;
            }
            else if (sendPing && !receivedPing)
            {
                Out.writeError("Connection with id " + handeler.ID + " has been disconnected, Took to long to respond", Out.logFlags.SAVE_TO_FILE);
                handeler.Dispose();
            }
            else if (!sendPing)
            {
                sendNewPing();
            }
        }

        private void sendNewPing()
        {
            Out.writeNotification("Sending ping to connection " + handeler.ID);
            sendPing = true;
            receivedPing = false;
            pingResponseTime.Restart();
            handeler.sendPacket(new PingRequestPacket());
        }

        private void handleReceivedPing(ServerIncomingPacket packet)
        {
            // Only the first reply to an outstanding ping is timed; any reply is still
            // acknowledged below.
            if (sendPing && !receivedPing)
            {
                pingResponseTime.Stop();
                lastResponseTime = pingResponseTime.ElapsedMilliseconds;
                Out.writeNotification(string.Format("Connection {0} ping response: ping = {1}ms", handeler.ID, pingResponseTime.ElapsedMilliseconds));

                receivedPing = true;
            }
            handeler.sendPacket(new PingOkPacket());
        }

        public void Dispose()
        {
            if (myPingTimer != null)
                myPingTimer.Dispose();
            sendPing = false;
            receivedPing = false;
        }

        internal long getPing()
        {
            return lastResponseTime;
        }
    }
}
