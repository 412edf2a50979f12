/*
 * Asks the instrument for its list of stored templates with a template-management request whose
 * body is only the command character. When WaitReply is set, it deserializes the reply into a list
 * of TemplateInfo, or null for an empty body.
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
    public class TemplateQueryProtocol : BaseProtocol
    {
        //result (x)
        public List<TemplateInfo> TemplateQueryResult { get; set; }
        public bool WaitReply { get; set; }

        public TemplateQueryProtocol()
            : base(ProtocolTypes.TemplateManage)
        {
            
        }
        protected override void ExecuteLogic()
        {
            // The whole body is 'a' encoded as two bytes by BitConverter; no template ID is
            // needed.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('a'));              //61
               

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);

                // An empty reply gives null rather than an empty list, so callers must handle both
                // cases.
                if (replyPacket.Body.Count() == 0)
                    this.TemplateQueryResult = null;
                else
                    this.TemplateQueryResult = SerializationHelper.Deserialize<List<TemplateInfo>>(replyPacket.Body);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
