/*
 * Asks the instrument to skip the current run stage by sending body "00" and waiting for a reply
 * checked with a count of 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SkipCurrentRunStageProtocol : BaseProtocol
    {
        public SkipCurrentRunStageProtocol()
            : base(ProtocolTypes.SkipCurrentRunStage)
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
