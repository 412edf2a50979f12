/*
 * Requests the user list under UserManage by sending only the two-byte char 'c' and, when
 * WaitReply is set, deserializes the reply into a list of UserInfo.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Collections.Generic;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class UserQueryProtocol : BaseProtocol
    {
        public List<UserInfo> UserQueryResult { get; set; }
        public bool WaitReply { get; set; }

        public UserQueryProtocol() : base(ProtocolTypes.UserManage) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket(BitConverter.GetBytes('c'));

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // The reply body is deserialized as received, with no separate empty-body case.
                UserQueryResult = SerializationHelper.Deserialize<List<UserInfo>>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
