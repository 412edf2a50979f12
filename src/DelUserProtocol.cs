/*
 * Deletes a user by ID under the UserManage command with sub-command 'e', and when WaitReply is
 * set stores the integer status from the reply.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class DelUserProtocol : BaseProtocol
    {
        public int UserID { get; set; }
        public int DelUserResult { get; set; }
        public bool WaitReply { get; set; }

        public DelUserProtocol() : base(ProtocolTypes.UserManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(BitConverter.GetBytes('e')
                .Concat(BitConverter.GetBytes(UserID)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // A reply body shorter than four bytes makes BitConverter.ToInt32 throw instead of
                // setting DelUserResult.
                DelUserResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
