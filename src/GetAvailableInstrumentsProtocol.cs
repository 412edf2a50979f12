/*
 * Asks for the instruments the peer can offer, keyed by string with an InstrumentState each;
 * WaitReply decides whether the answer is read at all.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using System.Collections.Generic;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class GetAvailableInstrumentsProtocol : BaseProtocol
    {
        /// <summary>
        /// 是否需要更新可用仪器信息，耗时相对较长！
        /// </summary>
        public bool IsNeedRefresh { get; set; }
        public Dictionary<string, InstrumentState> AvailableInstruments { get; set; }
        public bool WaitReply { get; set; }

        public GetAvailableInstrumentsProtocol() : base(ProtocolTypes.GetAvailableInstruments) { }


        protected override void ExecuteLogic()
        {
            // The body is one byte, 1 when IsNeedRefresh is true and 0 otherwise, with no
            // sub-command prefix.
            Packet packet = CreatePacket(new Byte[]{(Byte)(IsNeedRefresh == true ? 1 : 0)});

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // The whole reply body is deserialized as the dictionary.
                AvailableInstruments = SerializationHelper.Deserialize<Dictionary<string, InstrumentState>>(packetreply.Body);
            }
            else Connection.Send(packet);
        }
    }
}
