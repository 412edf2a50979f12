/*
 * Sends the disconnect-instrument command with the string body "0" through Send, so no reply is
 * awaited or checked.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
namespace Qualero.LineGene.Communications.Protocols
{
     /// <summary>
    /// 断开上位机器连接
    /// </summary>
    public class DisconnectUpperInstrumentProtocol : BaseProtocol
    {
        public string PortName { get; set; }

        public InstrumentState InsInfo { get; private set; }

        public DisconnectUpperInstrumentProtocol()
            : base(ProtocolTypes.DisconnectInstrument)
        {

        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("0");
            Connection.Send(request);
        }
    }
}
