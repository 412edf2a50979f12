/*
 * Asks the peer for the instrument state with an empty body and, when WaitReply is set,
 * deserializes the reply into InstrumentState; without waiting, the property keeps whatever value
 * it already had.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;

namespace Qualero.LineGene.Communications
{
    public class ConfirmInstrumentStateProtocol : BaseProtocol
    {
        public InstrumentState InstrumentState { get; set; }
        public bool WaitReply { get; set; }

        public ConfirmInstrumentStateProtocol() : base(ProtocolTypes.ConfirmInstrumentState) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(string.Empty);
            
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // The reply body is handed whole to the deserializer, with no sub-command prefix
                // to skip.
                InstrumentState = SerializationHelper.Deserialize<InstrumentState>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
