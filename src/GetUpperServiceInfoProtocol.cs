/*
 * Requests service information from the other side with an empty string body and, when WaitReply
 * is set, deserializes the whole reply into UpperServiceInfo.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;

namespace Qualero.LineGene.Communications
{
    public class GetUpperServiceInfoProtocol : BaseProtocol
    {
        public UpperServiceInfo UpperServiceInfo { get; set; }
        public bool WaitReply { get; set; }

        public GetUpperServiceInfoProtocol() : base(ProtocolTypes.GetUpperServiceInfo) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket("");

            Packet packetreply = null;
            // Without WaitReply the request is only sent, and UpperServiceInfo keeps its previous
            // value.
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                UpperServiceInfo = SerializationHelper.Deserialize<UpperServiceInfo>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
