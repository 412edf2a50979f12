/*
 * Sends one user permission record under the UserPermissionManage command and, when WaitReply is
 * set, stores the integer status the peer answers with.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class AddPermissionsProtocol : BaseProtocol
    {
        public UserPermission UserPermission { get; set; }
        public int UserPermissionResult { get; set; }
        public bool WaitReply { get; set; }

        public AddPermissionsProtocol() : base(ProtocolTypes.UserPermissionManage) { }


        protected override void ExecuteLogic()
        {
            // The body starts with 'c' as a two-byte char, which separates this request from the
            // 'a' and 'b' requests sharing the same command, then the serialized permission
            // follows.
            Packet packet = CreatePacket(BitConverter.GetBytes('c')
                .Concat(SerializationHelper.Serialize<UserPermission>(UserPermission)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                UserPermissionResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
