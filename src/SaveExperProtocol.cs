/*
 * Sends a serialized SaveExperResult under ExperManage with sub-command 'h'. WaitReply is not read
 * here, so the send is always one-way and no result is set.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class SaveExperProtocol : BaseProtocol
    {
        public SaveExperResult SaveExperResult { get; set; }
        public bool WaitReply { get; set; }

        public SaveExperProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(BitConverter.GetBytes('h')
                .Concat(SerializationHelper.Serialize<SaveExperResult>(SaveExperResult)).ToArray());


            //发送数据包
            Connection.Send(packet);
        }
    }
}
