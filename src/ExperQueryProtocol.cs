/*
 * Queries the experiment list with serialized search conditions under ExperManage, sub-command
 * 'a', and when WaitReply is set turns the reply into a list of ExperFileInfo.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Collections.Generic;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class ExperQueryProtocol : BaseProtocol
    {
        public UpperExperQueryCond UpperExperQueryCond { get; set; }
        public List<ExperFileInfo> ExperQueryResult { get; set; }
        public bool WaitReply { get; set; }

        public ExperQueryProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(BitConverter.GetBytes('a')
                .Concat(SerializationHelper.Serialize<UpperExperQueryCond>(UpperExperQueryCond)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // An empty body gives null rather than an empty list, so a null result means no
                // body came back, which is distinct from an empty deserialized list.
                if (packetreply.Body.Count() == 0)
                    ExperQueryResult = null;
                else
                    ExperQueryResult = SerializationHelper.Deserialize<List<ExperFileInfo>>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
