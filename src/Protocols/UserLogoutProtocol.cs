/*
 * Logs the user out by sending the two bytes of the sub-command character 'g' under the
 * user-management command; if WaitReply is set it waits for the reply but discards it.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
namespace Qualero.LineGene.Communications.Protocols
{
    public class UserLogoutProtocol : BaseProtocol
    {
        /// <summary>
        /// 等待回复
        /// </summary>
        public bool WaitReply { get; set; }

        public UserLogoutProtocol()
            : base(ProtocolTypes.UserManage)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket(BitConverter.GetBytes('g'));
            if (WaitReply)
            {
                Connection.SendThenWaitReply(request);
            }
            else
            {
                Connection.Send(request);
            }
        }
    }
}
