/*
 * Reads the raw PMT information block under the ReadPMTInfo command and stores the reply body in
 * PMTData without decoding it.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;

namespace Qualero.LineGene.Communications.Protocols
{
    /// <summary>
    /// 读取PMT信息协议实现
    /// </summary>
    public class ReadPMTDataProtocol : BaseProtocol
    {
        public PlateType PlateType { get; set; }

        public byte[] PMTData { get; private set; }

        public ReadPMTDataProtocol()
            : base(ProtocolTypes.ReadPMTInfo)
        {
            PlateType = PlateType.Pt96;
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket("00");

            Packet response = Connection.SendThenWaitReply(request);
            // Pt96 and Pt16 plates use a count of 22 and any other plate type a count of 11;
            // ReadPMTInfoProtocol decodes the same layout.
            if (PlateType.AreEqual(PlateType.Pt96) || PlateType.AreEqual(PlateType.Pt16))
            {
                ValidatePacket(response, 22);
            }
            else
            {
                ValidatePacket(response, 11);
            }
            PMTData = response.Body;
        }
    }
}
