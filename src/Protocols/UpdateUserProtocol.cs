/*
 * Sends a user update under the shared user-management command, with the body starting with the
 * sub-command character 'f'; if WaitReply is set it reads an Int32 result from the reply,
 * otherwise it only sends.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Linq;
namespace Qualero.LineGene.Communications.Protocols
{
     /// <summary>
    /// 修改用户
    /// </summary>
    public class UpdateUserProtocol : BaseProtocol
    {
        public UserInfo User { get; set; }

        public int UserUpdateResult { get; set; }

        public bool WaitReply { get; set; }

        public UpdateUserProtocol()
            : base(ProtocolTypes.UserManage)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket(BitConverter.GetBytes('f').Concat(SerializationHelper.Serialize<UserInfo>(User)).ToArray());
            Packet response = null;
            if (WaitReply)
            {
                response = Connection.SendThenWaitReply(request);

                // The result comes from the first four bytes of the reply body, and any later
                // bytes are ignored.
                UserUpdateResult = BitConverter.ToInt32(response.Body,0);
            }
            else
            {
                Connection.Send(request);
            }
        }
    }
}
