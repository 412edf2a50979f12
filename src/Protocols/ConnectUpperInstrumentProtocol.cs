/*
 * Asks the connected service for an instrument connection and can name a serial port; if WaitReply
 * is set the reply body is deserialized into InsInfo, otherwise the request is only sent and
 * InsInfo keeps its previous value.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
namespace Qualero.LineGene.Communications.Protocols
{
     /// <summary>
    /// 连接上位机器
    /// </summary>
    public class ConnectUpperInstrumentProtocol : BaseProtocol
    {
        public string PortName { get; set; }

        public InstrumentState InsInfo { get; private set; }

        public bool WaitReply { get; set; }

        public ConnectUpperInstrumentProtocol()
            : base(ProtocolTypes.Connect)
        {

        }

        protected override void ExecuteLogic()
        {
            Packet request;
            if (string.IsNullOrEmpty(PortName))// 如果没有指定上位机的串口号，上位机自动分配当前空闲串口 
            {
                // The cast selects the byte[] overload of CreatePacket for a null body; a bare
                // null literal could not choose between the byte[] and string overloads.
                request = CreatePacket((byte[])null);
            }
            else
            {
                request = CreatePacket(PortName);
            }
            Packet response = null;
            if (WaitReply)
            {
                response = Connection.SendThenWaitReply(request);

                InsInfo = SerializationHelper.Deserialize<InstrumentState>(response.Body);
            }
            else
            {
                Connection.Send(request);
            }
        }
    }
}
