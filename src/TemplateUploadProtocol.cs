/*
 * Uploads a template made of metadata and file bytes in one template-management request. When
 * WaitReply is set, it reads an integer result from the reply; otherwise it only sends.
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
    public class TemplateUploadProtocol : BaseProtocol
    {
        //x.cmp
        public byte[] TemplateFileBinary { get; set; }
        //x
        public TemplateInfo templateInfo { get; set; }

        //y
        public int TemplateUploadResult { get; set; }
        public bool WaitReply { get; set; }




        public TemplateUploadProtocol()
            : base(ProtocolTypes.TemplateManage)
        {
            
        }
        protected override void ExecuteLogic()
        {

            // The metadata is serialized first so that its byte count can be written ahead of it.
            byte[] templateInfo = SerializationHelper.Serialize<TemplateInfo>(this.templateInfo);
            int templateInfoLen = templateInfo.Count();

            // The body is 'e' as two bytes, then the four-byte metadata length, then the metadata,
            // then the file bytes. The length prefix marks where the metadata ends and the file
            // begins. A null TemplateFileBinary makes Concat throw ArgumentNullException.
            Packet requestPacket = CreatePacket(BitConverter.GetBytes('e')            //65
               .Concat(BitConverter.GetBytes(templateInfoLen)) //sizeof(x)
               .Concat(templateInfo)  //x
               .Concat(TemplateFileBinary) //x.cmp
               .ToArray());
               

            Packet replyPacket = null;
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                // Reads the first four bytes of the reply; with WaitReply false this property
                // keeps its previous value.
                this.TemplateUploadResult = BitConverter.ToInt32(replyPacket.Body, 0);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
