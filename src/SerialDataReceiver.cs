/*
 * Extends DataReceiver for serial links by decoding with the Int16 length constant and answering
 * some incoming commands at once. Each packet is first stored by the base class, then a reply is
 * built from its command and sent from the thread pool.
 */
using System;
using System.Threading;

using Qualero.LineGene.Models;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Communications
{
    public class SerialDataReceiver : DataReceiver
    {
        private readonly IConnection _conn;
        private ILogger _logger;

        protected internal SerialDataReceiver(IConnection conn, ILogger logger)
            : base(logger, new PacketDecoder(logger, Constants.ByteLengthOfInt16))
        {
            _conn = conn;
            _logger = logger;
        }

        protected override void OnPacketReceived(Packet packet)
        {

            base.OnPacketReceived(packet);

            Packet packetToReply = null;
            // Command 't' gets no reply. 'l' echoes the third body byte and 'o' the first, so
            // their bodies must hold at least three bytes and one byte. 'v' and 'd' get a fixed
            // two-byte body.
            if (packet.Command == 't')
            {
            }
            else if (packet.Command == 'l')
            {
                packetToReply = new Packet(packet.Command, new byte[]{packet.Body[2]});
            }
            else if (packet.Command == 'o')
            {
                packetToReply = new Packet(packet.Command, new byte[]{packet.Body[0]});
            }
            else if (packet.Command == 'v')
            {
                packetToReply = new Packet(packet.Command, new byte[] { 0x30, 0x30 });
            }
            else if (packet.Command == 'd')
            {
                packetToReply = new Packet(packet.Command, new byte[] { 0x30, 0x30 });
            }

            if (packetToReply != null)
            {
                // Queuing the send keeps it off the thread that delivers decoded packets, and
                // SendReply logs any send error instead of letting it escape.
                ThreadPool.QueueUserWorkItem(SendReply, packetToReply);
            }
        }

        private void SendReply(object args)
        {
            try
            {
                if (_conn != null)
                {
                    var packet = (Packet)args;
                    _conn.Send(packet);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
    }
}
