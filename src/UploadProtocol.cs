/*
 * Uploads a serialized Experiment under ExperManage with sub-command 'd' and, when WaitReply is
 * set, stores the integer status from the first four reply bytes.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class UploadProtocol : BaseProtocol
    {
        public Experiment Experiment { get; set; }
        public int UploadExperResult { get; set; }
        public bool WaitReply { get; set; }

        public UploadProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            // Unlike the ID-based requests, the payload after the two-byte char has a variable
            // length, set by the serializer.
            Packet packet = CreatePacket(BitConverter.GetBytes('d')
                .Concat(SerializationHelper.Serialize<Experiment>(Experiment)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                UploadExperResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
