/*
 * Deletes a stored template by sending a template-management request that names TemplateId. When
 * WaitReply is set, it reads an integer result from the reply; otherwise it sends and returns.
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
    public class TemplateDeleteProtocol : BaseProtocol
    {
        //x
        public int TemplateId { get; set; }
        public int TemplateDeleteResult { get; set; }
        public bool WaitReply { get; set; }


        public TemplateDeleteProtocol()
            : base(ProtocolTypes.TemplateManage)
        {
            
        }
        protected override void ExecuteLogic()
        {
            // The body is 'c' as a two-byte char followed by the four-byte TemplateId, both in
            // BitConverter's machine byte order.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('c')            //63
               .Concat(BitConverter.GetBytes(this.TemplateId)).ToArray());
               

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                // Reads the first four bytes of the reply; with WaitReply false this property
                // keeps its previous value.
                this.TemplateDeleteResult = BitConverter.ToInt32(replyPacket.Body, 0);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
