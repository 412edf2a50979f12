/*
 * Reads the accumulated run time under the ReadRunTime command and keeps the four-byte reply body
 * unchanged in RunMinutesData, leaving decoding to the caller.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class ReadRunTimeDataProtocol : BaseProtocol
    {
        public byte[] RunMinutesData { get; private set; }

        public ReadRunTimeDataProtocol()
            : base(ProtocolTypes.ReadRunTime)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("00");

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 4);
            RunMinutesData = response.Body;
        }
    }
}
