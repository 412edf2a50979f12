/*
 * Writes PMT serial numbers and sensitivities to the instrument and waits for a reply checked with
 * a count of 2.
 */
using System;
using Qualero.LineGene.Models;
using System.Text;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetPMTInfoProtocol : BaseProtocol
    {
        public PlateType PlateType { get; set; }

        public PMTInfoCollection PMTInfo { get; set; }

        public SetPMTInfoProtocol()
            :base(ProtocolTypes.SetPMTInfo)
        {
            PlateType = PlateType.Pt96;
        }

        /// <summary>
        /// Rejects a null PMTInfo and a count that doesn't match the plate type: two entries for
        /// Pt96 and Pt16 (the default is Pt96), one for any other type.
        /// </summary>
        protected override void ValidateInput()
        {
            if (PMTInfo == null) throw new ArgumentNullException("PMTInfo");
            if (PlateType.AreEqual(PlateType.Pt96) || PlateType.AreEqual(PlateType.Pt16))
            {
                if (PMTInfo.Count != 2)
                    throw new ArgumentException("PMTInfo");
            }
            else
            {
                if (PMTInfo.Count != 1)
                    throw new ArgumentException("PMTInfo");
            }
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreateRequestPacket();

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }

        private Packet CreateRequestPacket()
        {
            PacketSerializer ps = new PacketSerializer();
            // Matches the read layout: all serials first, each written with length 8, with a null
            // SerialNo sent as empty, then all sensitivities.
            foreach (PMTInfo item in PMTInfo)
            {
                ps.WriteBytes(Encoding.ASCII.GetBytes(item.SerialNo ?? ""), 8, 0);
            }
            foreach (PMTInfo item in PMTInfo)
            {
                // Sensitivity is multiplied by 100 and truncated to an integer before being
                // written as 24 bits; e.g. 12.5 becomes 1250.
                ps.WriteUInt24((int)(item.Sensitivity*100));
            }

            return CreatePacket(ps.GetSerializedData());
        }
    }
}
