/*
 * Deletes the permissions of one user under UserPermissionManage by sending sub-command 'b' and
 * the user ID, and keeps the integer status when WaitReply is set.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class DelPermissionsProtocol : BaseProtocol
    {
        public int UserID { get; set; }
        public int DelUserPermissionResult { get; set; }
        public bool WaitReply { get; set; }

        public DelPermissionsProtocol() : base(ProtocolTypes.UserPermissionManage) { }


        protected override void ExecuteLogic()
        {
            // Two bytes for the char are followed by four bytes for the Int32, both in the machine
            // byte order that BitConverter uses.
            Packet packet = CreatePacket(BitConverter.GetBytes('b')
                .Concat(BitConverter.GetBytes(UserID)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                DelUserPermissionResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
