/*
 * Requests the lid status with an empty string payload. It requires a one-byte reply and exposes
 * that raw body array as isOpen.
 */
using Qualero.LineGene.Commons;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class GetCoverStatus : BaseProtocol
    {
        public byte[] isOpen { get; private set; }

        public GetCoverStatus()
            : base(ProtocolTypes.GetCoverStatus)
        {
            
        }

        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreatePacket("");

            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);

            // Throws unless the body is exactly one byte, so isOpen always has length 1 after a
            // successful run.
            this.ValidatePacket(replyPacket, 1);
            this.isOpen = replyPacket.Body;
        }
    }
}
