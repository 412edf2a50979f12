/*
 * Sends a password change under the shared user-management command, with the body starting with
 * the sub-command character 'b'; if WaitReply is set it blocks for the reply and deserializes it
 * into Result, otherwise it only sends.
 */
using System;
using System.Linq;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
namespace Qualero.LineGene.Communications.Protocols
{
     /// <summary>
    /// 修改密码协议
    /// </summary>
    public class ChangePasswordProtocol : BaseProtocol
    {
        public ChangePasswordSet ChangePassowdSet { get; set; }

        public ChangePasswordResults Result { get; set; }

        public bool WaitReply { get; set; }

        public ChangePasswordProtocol()
            : base(ProtocolTypes.UserManage)
        {
        }

        protected override void ExecuteLogic()
        {
            // BitConverter.GetBytes on a char yields two bytes, so the serialized
            // ChangePasswordSet starts at offset 2 of the body.
            Packet request = CreatePacket(BitConverter.GetBytes('b').Concat(SerializationHelper.Serialize<ChangePasswordSet>(ChangePassowdSet)).ToArray());
            Packet response = null;
            if (WaitReply)
            {
                response = Connection.SendThenWaitReply(request);

                Result = SerializationHelper.Deserialize<ChangePasswordResults>(response.Body);
            }
            else
            {
                Connection.Send(request);
            }
        }
    }
}
