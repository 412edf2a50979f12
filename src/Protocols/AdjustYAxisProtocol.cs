/*
 * Sends the Y-axis adjustment command with a one-byte zero body, waits for the reply and passes it
 * to ValidatePacket with a count of 1.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    /// <summary>
    /// 调整Y轴协议实现
    /// </summary>
    public class AdjustYAxisProtocol : BaseProtocol
    {
        public AdjustYAxisProtocol()
            : base(ProtocolTypes.AdjustYAxis)
        {
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket(new byte[]{0});

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 1);
        }
    }
}
