/*
 * Sends the start-run command with the fixed string payload "00" and requires a two-byte reply.
 */
using Qualero.LineGene.Commons;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class StartRunProtocol : BaseProtocol
    {

        public StartRunProtocol()
            : base(ProtocolTypes.StartRun)
        {
        }


     

        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreatePacket("00");

            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
            this.ValidatePacket(replyPacket, 2);
        }
    }
}
