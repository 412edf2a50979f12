/*
 * Clears the instrument's accumulated run time by sending the command with body "00" and waiting
 * for the reply, which is checked with a count of 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class ClearRunTimeProtocol : BaseProtocol
    {
        public ClearRunTimeProtocol()
            : base(ProtocolTypes.ClearRunTime)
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
