/*
 * Reads PMT serial numbers and sensitivities and decodes them into PMTInfo: two PMTs for Pt96 and
 * Pt16 plates, one for any other plate type.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    /// <summary>
    /// 读取PMT信息协议实现
    /// </summary>
    public class ReadPMTInfoProtocol : BaseProtocol
    {
        public PlateType PlateType { get; set; }

        public PMTInfoCollection PMTInfo { get; private set; }

        public ReadPMTInfoProtocol()
            : base(ProtocolTypes.ReadPMTInfo)
        {
            // Defaults to Pt96, so the two-PMT layout is expected unless the caller sets another
            // plate type.
            PlateType = PlateType.Pt96;
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("00");

            Packet response = Connection.SendThenWaitReply(request);
            if (PlateType.AreEqual(PlateType.Pt96) || PlateType.AreEqual(PlateType.Pt16))
            {
                ValidatePacket(response, 22);
                PacketDeserializer ps = new PacketDeserializer(response.Body);
                PMTInfo = new PMTInfoCollection();
                PMTInfo.Add(new PMTInfo());
                PMTInfo.Add(new PMTInfo());
                // All serial numbers come first, eight characters each, and all sensitivities
                // follow, so the two loops must keep this order; two PMTs need 2 × (8 + 1 + 2) =
                // 22 bytes.
                foreach (var item in PMTInfo)
                {
                    item.SerialNo = ps.ReadString(8);
                }
                foreach (var item in PMTInfo)
                {
                    // C# evaluates operands left to right, so the byte is read before the UInt16;
                    // e.g. byte 3 and UInt16 4567 give 300 + 45.67 = 345.67.
                    item.Sensitivity = ps.ReadByte()*100 + ps.ReadUInt16()/100.0;
                }
            }
            else
            {
                ValidatePacket(response, 11);
                PacketDeserializer ps = new PacketDeserializer(response.Body);
                PMTInfo = new PMTInfoCollection();
                PMTInfo.Add(new PMTInfo());
                foreach (var item in PMTInfo)
                {
                    item.SerialNo = ps.ReadString(8);
                }
                foreach (var item in PMTInfo)
                {
                    item.Sensitivity = ps.ReadByte() * 100 + ps.ReadUInt16() / 100.0;
                }
            }
        }
    }
}
