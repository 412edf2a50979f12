/*
 * Sends 26 rows of eight 16-bit baseline values to the instrument and waits for a reply checked
 * with a count of 2.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SendBaselineProtocol : BaseProtocol
    {
        public ushort[][] Baselines { get; set; }

        public SendBaselineProtocol()
            : base(ProtocolTypes.SendBaseline)
        {
        }

        /// <summary>
        /// Baselines must be non-null with 26 rows, and the first row must have eight values.
        /// </summary>
        protected override void ValidateInput()
        {
            if (Baselines == null) throw new ArgumentNullException("Baselines");
            if(Baselines.Length != 26 || Baselines[0].Length != 8) throw new ArgumentException("Baselines");
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreateRequestPacket();

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }

        /// <summary>
        /// Rows are written in order, with each row's eight values before the next row, for 208
        /// UInt16 values in total.
        /// </summary>
        private Packet CreateRequestPacket()
        {
            PacketSerializer ps = new PacketSerializer();
            for (int j = 0; j < 26; j++)
            {
                for (int i = 0; i < 8; i++)
                {
                    ps.WriteUInt16(Baselines[j][i]);
                }
            }
            return CreatePacket(ps.GetSerializedData());
        }
    }
}
