/*
 * Sends the cover command with an empty string body, waits for the reply, checks it with a count
 * of 1 and stores the whole reply body in IsOpen.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class OpenOrCloseCoverProtocol : BaseProtocol
    {
        public byte[] IsOpen { get; set; }

        public OpenOrCloseCoverProtocol()
            : base(ProtocolTypes.OpenOrCloseCover)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("");

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 1);
            IsOpen = response.Body;
        }
    }
}
