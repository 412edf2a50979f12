/*
 * Sends a disconnect notice with an empty string body; if WaitReply is set it blocks on
 * SendThenWaitReply but discards the reply, so the caller gets no result either way.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
namespace Qualero.LineGene.Communications.Protocols
{
    public class DisconnectNoticeProtocol : BaseProtocol
    {
        /// <summary>
        /// 等待回复
        /// </summary>
        public bool WaitReply { get; set; }

        public DisconnectNoticeProtocol()
            : base(ProtocolTypes.DisconnectNotice)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("");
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
