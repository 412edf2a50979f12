/*
 * Sets the lid temperature, the lid heating switch and the tube volume in one body, then waits for
 * a reply checked with a count of 2.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetCoverTempOrTubeVolumeProtocol : BaseProtocol
    {
        public double CoverTemp { get; set; }

        public bool IsCoverEnabled { get; set; }

        public double TubeVolume { get; set; }

        public SetCoverTempOrTubeVolumeProtocol()
            : base(ProtocolTypes.SetCoverTempOrTubeVolume)
        {
        }

        /// <summary>
        /// CoverTemp must be 0–110 and TubeVolume 0–999, with both bounds accepted.
        /// </summary>
        protected override void ValidateInput()
        {
            if (CoverTemp > 110 || CoverTemp < 0) throw new ArgumentException("CoverTemp");
            if (TubeVolume > 999 || TubeVolume < 0) throw new ArgumentException("TubeVolume");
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
            // Casting to UInt16 drops the fraction, so a CoverTemp of 105.7 is sent as 105 and a
            // TubeVolume of 20.9 as 20.
            ps.WriteUInt16((UInt16)CoverTemp);
            ps.WriteByte((byte)(IsCoverEnabled ? 1 : 0));
            ps.WriteUInt16((UInt16)TubeVolume);

            return CreatePacket(ps.GetSerializedData());
        }
    }
}
