using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SharedPacketLib.Data_Format;
using SharedPacketLib.DataPackets;

namespace ClientImplementation.ConnectionClasses
{
    /// <summary>
    /// After an income packet arives it queues the packet and then calls the appropiate handeler when the main thread processes the packet.
    /// </summary>
    public class PacketProcessor
    {
        #region Fields

        PacketRegistery<ClientOpCode, ClientIncomingPacket> immidiateHandeler;
        PacketRegistery<ClientOpCode, ClientIncomingPacket> queueHandeler;
        Queue packetQueue;

        #endregion

        /// <summary>
        /// Handlers are kept in two registries: immediate ones run on the arrival thread, the rest
        /// run when processPackets is called.
        /// </summary>
        public PacketProcessor()
        {
            immidiateHandeler = new PacketRegistery<ClientOpCode, ClientIncomingPacket>();
            queueHandeler = new PacketRegistery<ClientOpCode, ClientIncomingPacket>();
            packetQueue = new Queue();
        }

        /// <summary>
        /// Removes a packet from either handel invoker
        /// </summary>
        /// <param name="code"></param>
        public void removePacket(ClientOpCode code)
        {
            // Removed from both registries, since the caller does not say which one holds the
            // code.
            immidiateHandeler.removePacket(code);
            queueHandeler.removePacket(code);
        }

        /// <summary>
        /// Sets the packet handeler to a specified method
        /// </summary>
        /// <param name="opCode"></param>
        /// <param name="handeler"></param>
        public void registerPacket(ClientOpCode opCode, PacketRegistery<ClientOpCode, ClientIncomingPacket>.handlePacket handeler, bool handleImmidiate = false)
        {
            if (handleImmidiate)
            {
                immidiateHandeler.registerPacket(opCode,handeler);
            }
            else
            {
                queueHandeler.registerPacket(opCode, handeler);
            }
        }

        /// <summary>
        /// Handles a received packet and calls the correct handler.
        /// </summary>
        /// <param name="packet">The arrived packet</param>
        public void handlePacket(ClientIncomingPacket packet)
        {
            // A code with an immediate handler never reaches the queue, even if a queued handler
            // is also registered for it.
            PacketRegistery<ClientOpCode, ClientIncomingPacket>.handlePacket handeler = immidiateHandeler.getHandeler(packet.Opcode);

            if (handeler != null)
            {
                // Runs on whichever thread the connection raises the packet on, not the main
                // thread.
                handeler(packet);
            }
            else
            {
                lock (packetQueue.SyncRoot)
                {
                    packetQueue.Enqueue(packet);
                }
            }
        }

        /// <summary>
        /// Calls the queued handlers for every packet waiting in the queue.
        /// </summary>
        public void processPackets()
        {
            // The unlocked count check only skips taking the lock when nothing is waiting; the
            // locked loop rechecks it.
            if (packetQueue.Count > 0)
            {
                lock (packetQueue.SyncRoot)
                {
                    // Handlers run while the lock is held, so packets arriving meanwhile wait
                    // until the queue is drained.
                    while (packetQueue.Count > 0)
                    {
                        ClientIncomingPacket packet = (ClientIncomingPacket)packetQueue.Dequeue();

                        PacketRegistery<ClientOpCode, ClientIncomingPacket>.handlePacket handeler = queueHandeler.getHandeler(packet.Opcode);
                        // A queued packet with no queued handler is dequeued and dropped.
                        if (handeler != null)
                            handeler(packet);
                    }
                }
            }
        }
    }
}
