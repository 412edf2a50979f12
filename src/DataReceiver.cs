/*
 * Collects decoded packets in a shared list that callers poll by predicate or by command. Raw
 * bytes enter through Write into the PacketDecoder, which calls OnPacketReceived for each complete
 * packet; that callback appends the packet, counts it and raises PacketReceived. Every access to
 * the list happens under a lock on the list itself, so the decoder callback and readers never
 * change it at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Communications
{
    public class DataReceiver
    {
        private readonly PacketDecoder _decoder;
        private List<Packet> _receivedPackets;
        private readonly ILogger _logger;


        public event EventHandler PacketReceived;

        public long ReceivedPacketCount { get; private set; }

        public long ReceivedByteCount
        {
            get { return _decoder.ReceivedByteCount; }
        }

        public DataReceiver(ILogger logger, PacketDecoder packetDecoder)
        {
            _logger = logger;
            _decoder = packetDecoder;
            // The callback is wired in the constructor, before any Write can run, so each packet
            // the decoder completes lands in this receiver.
            packetDecoder.SetPacketReceivedAction(OnPacketReceived);
            _receivedPackets = new List<Packet>();
            ReceivedPacketCount = 0;
        }

        public void Write(byte[] values)
        {
            _decoder.Write(values);
        }

        /// <summary>
        /// Returns every stored packet that matches the filter, in arrival order, and removes them
        /// unless keepPacket is true; when nothing matches the result is an empty list.
        /// </summary>
        public IList<Packet> ReadReceivedPackets(Predicate<Packet> filter, bool keepPacket = false)
        {
            lock (_receivedPackets)
            {
                var temp = _receivedPackets.Where(x => filter(x)).ToList();

                if (!keepPacket)
                {
                    foreach (var packet in temp)
                        _receivedPackets.Remove(packet);
                }
                return temp;
            }
        }

        /// <summary>
        /// Takes the oldest stored packet with this command out of the list, or returns null when
        /// none is waiting.
        /// </summary>
        public Packet ReadReceivedPacket(char command)
        {
            lock (_receivedPackets)
            {
                var packet = _receivedPackets.Where(x => x.Command == command).FirstOrDefault();
                if (packet != null)
                    _receivedPackets.Remove(packet);

                return packet;
            }
        }


        public void RemovePackets(Predicate<Packet> predicate)
        {
            lock (_receivedPackets)
            {
                // The index advances only when nothing was removed, because RemoveAt shifts the
                // next packet into position i.
                int i = 0;

                while (i < _receivedPackets.Count)
                {
                    if (predicate(_receivedPackets[i]))
                        _receivedPackets.RemoveAt(i);
                    else i++;
                }
            }
        }

        public void Clear()
        {
            _decoder.Clear();
            lock (_receivedPackets)
            {
                _receivedPackets.Clear();
            }
        }

        protected virtual void OnPacketReceived(Packet packet)
        {
            lock (_receivedPackets)
            {
                // Packets whose ID lags the new one by more than ten are dropped and logged: with
                // a new ID of 25, stored IDs 14 and below go, while 15 stays.
                var removeItems = _receivedPackets.Where(x => x.ID < packet.ID - 10).ToArray();
                foreach (var rmItem in removeItems)
                {
                    _receivedPackets.Remove(rmItem);
                    _logger.Error("Discard old packet(command={0}).", (ProtocolTypes)rmItem.Command);
                }

                _receivedPackets.Add(packet);
                ReceivedPacketCount++;
            }

            // The event is raised after the lock is released, so a handler that reads packets from
            // another thread is not held up by this lock.
            if (PacketReceived != null)
            {
                PacketReceived(this, EventArgs.Empty);
            }
        }
    }
}
