/*
 * Sets the error alarm switch and its time in seconds as a two-byte body: 1 or 0 for enabled, then
 * AlarmSeconds.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetAlarmModeProtocol : BaseProtocol
    {
        public bool IsAlarmEnabled { get; set; }

        public byte AlarmSeconds { get; set; }

        public SetAlarmModeProtocol()
            : base(ProtocolTypes.SetAlarmMode)
        {
        }

        /// <summary>
        /// AlarmSeconds must lie in 1–99, so the default of 0 is rejected; the time is required
        /// even when IsAlarmEnabled is false.
        /// </summary>
        protected override void ValidateInput()
        {
            if (AlarmSeconds < 1 || AlarmSeconds > 99)
                throw new ArgumentOutOfRangeException("AlarmSeconds must between 1 and 99");
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreatePacket(new byte[] { (byte)(IsAlarmEnabled ? 1 : 0), AlarmSeconds });

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }
    }
}
