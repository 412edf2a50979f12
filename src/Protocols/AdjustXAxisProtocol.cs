/*
 * Builds the X-axis adjustment request from eight channel flags, packs the flags into two bit-mask
 * bytes, sends the request and waits for the instrument's reply.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class AdjustXAxisProtocol : BaseProtocol
    {
        public bool[] ChannelSelected { get; set; }

        public AdjustXAxisProtocol()
            : base(ProtocolTypes.AdjustXAxis)
        {
        }

        /// <summary>
        /// ChannelSelected must be non-null with exactly eight entries, because the packet builder
        /// reads indexes 0 through 7.
        /// </summary>
        protected override void ValidateInput()
        {
            if (ChannelSelected == null) throw new ArgumentNullException("ChannelSelected");
            if (ChannelSelected.Length != 8) throw new ArgumentException("ChannelSelected");
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreateRequestPacket();

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }

        /// <summary>
        /// Flags 0–3 set bits 0–3 of the first byte, and flags 4–7 set bits 0–3 of the second; e.g.
        /// T,F,T,F,F,F,F,T gives bytes 5 and 8, so the body is {5, 8, 0, 0}.
        /// </summary>
        private Packet CreateRequestPacket()
        {
            byte roundChannel = 0;
            for (int i = 0; i < 4; i++)
            {
                if(ChannelSelected[i])
                    roundChannel = (byte)(roundChannel ^ (1 << i));
            }

            byte middleChannel = 0;
            for (int i = 0; i < 4; i++)
            {
                if (ChannelSelected[4+i])
                    middleChannel = (byte)(middleChannel ^ (1 << i));
            }

            byte[] body = new byte[] { roundChannel, middleChannel, 0, 0 };
            return CreatePacket(body);
        }
    }
}
