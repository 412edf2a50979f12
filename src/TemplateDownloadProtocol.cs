/*
 * Requests one template's file content by TemplateId in a template-management request. When
 * WaitReply is set, it stores the raw reply body as the result, or null when the body is empty;
 * otherwise it sends without reading a reply.
 */
using System;
using System.Linq;
using System.Text;
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models.Serialization;

namespace Qualero.LineGene.Communications
{
    public class TemplateDownloadProtocol : BaseProtocol
    {
        //x
        public int TemplateId { get; set; }

        //result (x.cmp)
        public byte[] TemplateDownloadResult { get; set; }
        public bool WaitReply { get; set; }

        public TemplateDownloadProtocol()
            : base(ProtocolTypes.TemplateManage)
        {
            
        }
        protected override void ExecuteLogic()
        {
            // The body is 'b' as a two-byte char followed by the four-byte TemplateId.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('b')            //62
               .Concat(BitConverter.GetBytes(this.TemplateId)).ToArray());
               

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                // An empty body is turned into null, so callers test for null rather than for a
                // zero-length array. Any other body is kept unparsed.
                if (replyPacket.Body.Count() == 0)
                    this.TemplateDownloadResult = null;
                else
                    this.TemplateDownloadResult = replyPacket.Body;
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
