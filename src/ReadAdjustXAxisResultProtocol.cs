/*
 * Requests an adjustment result table and, when WaitReply is set, reads it into a two-dimensional
 * Int32 array held in AdjustYAxisResult.
 */
using System.Linq;
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class ReadAdjustXAxisResultProtocol : BaseProtocol
    {
        public int[,] AdjustYAxisResult { get; set; }
        public bool WaitReply { get; set; }

        public ReadAdjustXAxisResultProtocol() : base(ProtocolTypes.ReadAdjustXAxisResult) { }


        protected override void ExecuteLogic()
        {
            // The body is a single zero byte, the default content of a new one-element byte array.
            Packet packet = CreatePacket(new Byte[1]);

            //发送数据包
            Packet packetreply = null;
            if (WaitReply)
            {
                packetreply = Connection.SendThenWaitReply(packet);
                // The result is reset to null before the check, so an empty reply never leaves an
                // older table in place.
                AdjustYAxisResult = null;
                if (packetreply.Body.Count() != 0)
                {
                    AdjustYAxisResult = SerializationHelper.Deserialize<Int32[,]>(packetreply.Body);
                }
            }
            else Connection.Send(packet);
        }
    }
}
