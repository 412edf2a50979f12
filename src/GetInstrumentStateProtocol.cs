/*
 * Asks the instrument for its state with an empty string payload, waits for the reply, and
 * deserializes the reply body into an InstrumentFaltType stored in Falt.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models.Serialization;

namespace Qualero.LineGene.Communications
{
    public class GetInstrumentStateProtocol : BaseProtocol
    {
        public InstrumentFaltType Falt { get; set; }

        public GetInstrumentStateProtocol()
            : base(ProtocolTypes.GetInstrumentState)
        { }

        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreatePacket("");

            Packet reply = this.Connection.SendThenWaitReply(requestPacket, 0);

            this.Falt = SerializationHelper.Deserialize<InstrumentFaltType>(reply.Body);
        }
    }
}
