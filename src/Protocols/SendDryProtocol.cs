/*
 * Sends the dry command with body "00" and waits for the reply, which is checked with a count of
 * 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SendDryProtocol : BaseProtocol
    {
        public SendDryProtocol()
            :base(ProtocolTypes.SendDry)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("00");

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }
    }
}
