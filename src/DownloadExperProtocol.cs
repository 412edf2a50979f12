/*
 * Requests the stored data of one experiment under ExperManage with sub-command 'c' and the ID,
 * and keeps the raw reply bytes when WaitReply is set.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class DownloadExperProtocol : BaseProtocol
    {
        public int ExperID { get; set; }
        public Byte[] DownloadExperResult { get; set; }
        public bool WaitReply { get; set; }

        public DownloadExperProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(BitConverter.GetBytes('c')
                .Concat(BitConverter.GetBytes(ExperID)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // An empty reply body maps to null, so callers test for null rather than for a
                // zero-length array; otherwise the body array reference itself is stored.
                if (packetreply.Body.Count() == 0)
                    DownloadExperResult = null;
                else
                    DownloadExperResult = packetreply.Body;
            }
            else Connection.Send(packet);
        }
    }
}
