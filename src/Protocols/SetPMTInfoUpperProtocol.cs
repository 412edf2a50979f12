/*
 * Sends a byte array built by the caller as the body of the SetPMTInfo command, and waits for a
 * reply checked with a count of 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetPMTInfoUpperProtocol : BaseProtocol
    {
        public byte[] body { get; set; }

        public SetPMTInfoUpperProtocol()
            :base(ProtocolTypes.SetPMTInfo)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket(body);   

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }
    }
}
