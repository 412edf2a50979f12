/*
 * Builds and sends the optical-acquisition settings for an experiment as a positional byte packet.
 * The packet holds gains, the auto-gain flag, two fixed parameter blocks and channel masks. It
 * adds scan-line masks for 96-well plates and gain-schedule bytes for 2014-type machines. The
 * instrument must answer with a two-byte reply.
 */
using System;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;
using System.Linq;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SendLightProtocol : BaseProtocol
    {
        private static ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Chosen by the caller and defaulting to Pt96; it is not read from Connection.InstFeature,
        /// so it must match the connected plate.
        /// </summary>
        public PlateType PlateType { get; set; }

        public GainSetting GainSetting { get; set; }

        public Experiment Experiment { get; set; }

        public GainType RealGainType { get; set; }

        public SendLightProtocol()
            : base(ProtocolTypes.SendLight)
        {
            this.PlateType = PlateType.Pt96;
        }

        protected override void ValidateInput()
        {
            if (this.Experiment == null)
                throw new ArgumentNullException("Experiment");
        }

        protected override void ExecuteLogic()
        {
            int calc = 0;

            PacketSerializer serializer = new PacketSerializer();

            // Exactly eight gain bytes are taken from the calibration, each truncated to a byte.
            for (int i = 0; i < 8; i++)
            {
                serializer.WriteByte((byte)this.Experiment.Calibration.Gain.Gains[i]);
            }

            if (this.RealGainType == GainType.Auto)
                serializer.WriteByte(1);
            else
                serializer.WriteByte(0);

            // Two eight-byte blocks of the constant 90 occupy fixed positions that the later
            // fields follow.
            for (byte i = 0; i < 8; i++)
            {

                serializer.WriteByte(90);//48孔修改温度参数
            }
            for (byte i = 0; i < 8; i++)
            {

                serializer.WriteByte(90);//48孔修改气泡参数
            }

            byte[] samplingChannels = this.Experiment.GetSamplingChannels();

            Connection.GetLogger().Debug("Sampling channel:" + string.Join<byte>(",", samplingChannels), new object[0]);

            // Channels 1-4 map to bits 0-3 of the first mask byte and channels 5-8 to bits 0-3 of
            // the second. For example, channels {1,3,6} give 0b0101 = 5 and then 0b0010 = 2.
            calc = 0;
            for (int i = 0; i < 4; i++)
                if (samplingChannels.Contains((byte)(i + 1)))
                    calc |= 1 << i;
            serializer.WriteByte((byte)calc);

            calc = 0;
            for (int i = 0; i < 4; i++)
                if (samplingChannels.Contains((byte)(i + 5)))
                    calc |= 1 << i;
            serializer.WriteByte((byte)calc);

            if (this.PlateType.AreEqual(PlateType.Pt96))
            {
                if (this.Experiment.ScanMethod.IsScanAll)
                    serializer.WriteByte(0);
                else
                    serializer.WriteByte(1);

                calc = 0;
                for (int i = 0; i < 4; i++)
                    if (this.Experiment.ScanMethod.IsScanLine(i))
                        calc |= 1 << i;
                serializer.WriteByte((byte)calc);

                calc = 0;
                for (int i = 4; i < 8; i++)
                    if (this.Experiment.ScanMethod.IsScanLine(i))
                        calc |= 1 << i - 4;
                serializer.WriteByte((byte)calc);
            }

            // The three gain-schedule bytes from GainSetting are appended only for 2014-type
            // machines, so the packet length differs by machine.
            if (InstrumentFeatureHelper.Is2014MachineType(this.Connection.InstFeature))
            {
                serializer.WriteByte((byte)this.GainSetting.BaselineStartCycleGain);
                serializer.WriteByte((byte)this.GainSetting.CrosstalkStartCycleGain);
                serializer.WriteByte((byte)this.GainSetting.AddGainValuePer3Cycle);
            }

            Packet requestPacket = this.CreatePacket(serializer.GetSerializedData());
            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
            // Throws unless the instrument's reply body is exactly two bytes.
            this.ValidatePacket(replyPacket, 2);
        }
    }
}
