/*
 * Sends a byte array built by the caller as the body of the set-channel-coefficient command and
 * waits for a reply checked with a count of 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetChannelCoffUpperProtocol : BaseProtocol
    {
        public byte[] body { get; set; }

        public SetChannelCoffUpperProtocol()
            : base(ProtocolTypes.SetChannelCoff)
        {
        }

        protected override void ExecuteLogic()
        {
            var request = CreatePacket(body);

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }
    }
}
