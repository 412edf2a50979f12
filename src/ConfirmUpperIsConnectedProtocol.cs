/*
 * Checks whether the other side reports itself connected by sending a short string body and, when
 * WaitReply is set, reading the answer as a flag.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class ConfirmUpperIsConnectedProtocol : BaseProtocol
    {
        public Boolean IsConnected { get; set; }
        public bool WaitReply { get; set; }

        public ConfirmUpperIsConnectedProtocol() : base(ProtocolTypes.ConfirmUpperIsConnected) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket("00");

            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // Only an Int32 value of exactly 1 in the first four body bytes counts as
                // connected; 0 or any other number gives false.
                IsConnected = (BitConverter.ToInt32(packetreply.Body, 0) == 1);
            }
            else Connection.Send(packet);
        }
    }
}
