/*
 * Sends a new user record under the UserManage command and, when WaitReply is set, keeps the
 * integer status from the reply.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class AddUserProtocol : BaseProtocol
    {
        public UserInfo User { get; set; }
        public int UserInfoResult { get; set; }
        public bool WaitReply { get; set; }

        public AddUserProtocol() : base(ProtocolTypes.UserManage) { }


        protected override void ExecuteLogic()
        {
            // The two-byte char 'd' selects the add request among the 'c', 'd' and 'e' requests of
            // UserManage, and the serialized user follows it.
            Packet packet = CreatePacket(BitConverter.GetBytes('d')
                .Concat(SerializationHelper.Serialize<UserInfo>(User)).ToArray());

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                UserInfoResult = BitConverter.ToInt32(packetreply.Body, 0);
            }
            else Connection.Send(packet);
        }
    }
}
