/*
 * Removes an experiment by ID under the ExperManage command, choosing between two requests, and
 * when WaitReply is set reads back an integer status.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class DelExperProtocol : BaseProtocol
    {
        public int ExperID { get; set; }
        public Boolean realDelete { get; set; }
        public int DelExperResult { get; set; }
        public bool WaitReply { get; set; }

        public DelExperProtocol() : base(ProtocolTypes.ExperManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = null;
            // realDelete true sends sub-command 'g', otherwise 'b'; both carry the experiment ID
            // as four bytes after the two-byte char, giving a six-byte body.
            if (realDelete)
            {
                packet = CreatePacket(BitConverter.GetBytes('g')
                .Concat(BitConverter.GetBytes(ExperID)).ToArray());
            }
            else
            {
                packet = CreatePacket(BitConverter.GetBytes('b')
                .Concat(BitConverter.GetBytes(ExperID)).ToArray());
            }

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // The status is the first four bytes of the reply body.
                DelExperResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
