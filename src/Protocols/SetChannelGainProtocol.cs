/*
 * Sends eight channel gain bytes to the instrument, logging each new value first, and waits for a
 * reply checked with a count of 2.
 */
using System;
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetChannelGainProtocol : BaseProtocol
    {
        /// <summary>
        /// Static, so every instance shares one logger.
        /// </summary>
        private static ILogger logger = LogManager.GetCurrentClassLogger();

        public byte[] Gains { get; set; }

        public SetChannelGainProtocol()
            : base(ProtocolTypes.SetChannelGain)
        {
        }


        /// <summary>
        /// Gains must be non-null with exactly eight bytes, which are sent unchanged as the packet
        /// body.
        /// </summary>
        protected override void ValidateInput()
        {
            if (Gains == null) throw new ArgumentNullException("Gains");
            if (Gains.Length != 8) throw new ArgumentException("Gains");
        }

        protected override void ExecuteLogic()
        {
            // The log entry is written before sending, so the requested gains are recorded even if
            // the send or the reply check throws.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("设定新的增益 协议");
            for (int i = 0; i < this.Gains.Length;i++ )
            {
                sb.Append("新的增益:").Append(this.Gains[i]).AppendLine();
            }

            logger.Info(sb.ToString());

            var request = CreateRequestPacket();

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }

        private Packet CreateRequestPacket()
        {
            return CreatePacket(Gains);
        }
    }
}
