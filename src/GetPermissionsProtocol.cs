/*
 * Fetches the permission names of one user under UserPermissionManage with sub-command 'a' and the
 * user ID, and when WaitReply is set deserializes the reply into a list of strings.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Collections.Generic;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class GetPermissionsProtocol : BaseProtocol
    {
        public int UserID { get; set; }
        public List<String> PermissionResult { get; set; }
        public bool WaitReply { get; set; }

        public GetPermissionsProtocol() : base(ProtocolTypes.UserPermissionManage) { }


        protected override void ExecuteLogic()
        {
            // The body layout matches the delete request, a two-byte char followed by a four-byte
            // Int32 ID; only the leading char differs.
            Packet packet = CreatePacket(BitConverter.GetBytes('a')
                .Concat(BitConverter.GetBytes(UserID)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                PermissionResult = SerializationHelper.Deserialize<List<String>>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
