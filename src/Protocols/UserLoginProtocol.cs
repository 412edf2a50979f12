/*
 * Logs a user in through the shared user-management command; if WaitReply is set the reply body is
 * deserialized into UserLoginResult, otherwise the request is only sent.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Linq;
namespace Qualero.LineGene.Communications.Protocols
{
    /// <summary>
    /// 用户登录协议
    /// </summary>
    public class UserLoginProtocol : BaseProtocol
    {
        public UserInfo User { get; set; }

        public int PlateType { get; set; }

        public UserLoginResult UserLoginResult { get; set; }

        public bool WaitReply { get; set; }

        public UserLoginProtocol()
            : base(ProtocolTypes.UserManage)
        {
        }

        protected override void ExecuteLogic()
        {
            // Body layout: the two bytes of 'a', then the four bytes of the int PlateType, then
            // the serialized UserInfo, with the numbers in BitConverter's machine byte order.
            Packet request = CreatePacket(BitConverter.GetBytes('a').Concat(BitConverter.GetBytes(PlateType)).Concat(SerializationHelper.Serialize<UserInfo>(User)).ToArray());
            Packet response = null;
            if (WaitReply)
            {
                response = Connection.SendThenWaitReply(request);

                UserLoginResult = SerializationHelper.Deserialize<UserLoginResult>(response.Body);
            }
            else
            {
                Connection.Send(request);
            }
        }
    }
}
