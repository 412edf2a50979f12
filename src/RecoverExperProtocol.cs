/*
 * Sends sub-command 'f' with an experiment ID under ExperManage and, when WaitReply is set, keeps
 * the integer status from the reply.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class RecoverExperProtocol : BaseProtocol
    {
        public int ExperID { get; set; }
        public int RecoverExperResult { get; set; }
        public bool WaitReply { get; set; }

        public RecoverExperProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            // This uses the same six-byte layout as the delete and download requests; only the
            // leading char selects the operation.
            Packet packet = CreatePacket(BitConverter.GetBytes('f')
                .Concat(BitConverter.GetBytes(ExperID)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                RecoverExperResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
