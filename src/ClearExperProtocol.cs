/*
 * Sends the clear-experiment command in the experiment-management protocol, addressing the
 * experiments listed in ExperIDs. With WaitReply set, it blocks for the instrument's reply and
 * reads an integer result from it. Otherwise it sends the request and returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models.Serialization;

namespace Qualero.LineGene.Communications
{
    public class ClearExperProtocol : BaseProtocol
    {
        public List<int> ExperIDs { get; set; }
        public int ClearExperResult { get; set; }
        public bool WaitReply { get; set; }

        public ClearExperProtocol()
            : base(ProtocolTypes.ExperManage)
        {
            
        }
        protected override void ExecuteLogic()
        {
            // The body is the character 'e' as BitConverter's two-byte char encoding, followed by
            // the serialized ID list.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('e')
               .Concat(SerializationHelper.Serialize<List<int>>(ExperIDs)).ToArray());

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                // Reads the first four bytes of the reply body. When WaitReply is false this
                // property is never assigned and keeps its previous value.
                this.ClearExperResult = BitConverter.ToInt32(replyPacket.Body, 0);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
