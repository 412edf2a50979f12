/*
 * Reads the accumulated run time and converts the four-byte reply into a total number of minutes.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class ReadRunTimeProtocol : BaseProtocol
    {
        public Int32 RunMinutes { get; private  set; }

        public ReadRunTimeProtocol()
            : base(ProtocolTypes.ReadRunTime)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("00");

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 4);
            // (b0*100 + b1) is multiplied by 24, b2 is added, the sum is multiplied by 60 and b3
            // is added; e.g. {1,2,3,4} gives 102 → 2451 → 147064.
            RunMinutes = ((response.Body[0] * 100 + response.Body[1]) * 24 + response.Body[2]) * 60 + response.Body[3];
        }
    }
}
