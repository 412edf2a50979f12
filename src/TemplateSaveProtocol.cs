/*
 * Saves template metadata by sending the serialized TemplateInfo after the command character. When
 * WaitReply is set, it reads an integer result from the first four bytes of the reply; otherwise
 * it only sends.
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
    public class TemplateSaveProtocol : BaseProtocol
    {
        //x (x.cmp)
        public TemplateInfo TemplateInfo { get; set; }

        //result(y)
        public int TemplateSaveResult { get; set; }
        public bool WaitReply { get; set; }

        public TemplateSaveProtocol()
            : base(ProtocolTypes.TemplateManage)
        {
            
        }
        protected override void ExecuteLogic()
        {
            // The body is 'd' as a two-byte char followed by the serialized TemplateInfo, with no
            // length prefix.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('d')            //64
               .Concat(SerializationHelper.Serialize<TemplateInfo>(this.TemplateInfo)).ToArray());
               

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                // Reads the first four bytes of the reply; with WaitReply false this property
                // keeps its previous value.
                this.TemplateSaveResult = BitConverter.ToInt32(replyPacket.Body, 0);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
