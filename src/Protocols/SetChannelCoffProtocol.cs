/*
 * Sends eight unsigned 16-bit channel coefficients from the public coff array in index order. The
 * instrument must reply with a two-byte body.
 */
using System;
using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetChannelCoffProtocol : BaseProtocol
    {
        public ushort[] coff;

        public SetChannelCoffProtocol() : base(ProtocolTypes.SetChannelCoff)
        {
        }

        protected override void ValidateInput()
        {
            // A null coff throws NullReferenceException here rather than this ArgumentException;
            // any length other than 8 is rejected before sending.
            if (coff.Length != 8)
                throw new ArgumentException("ChannelCoff");
        }

 
        protected override void ExecuteLogic()
        {

            PacketSerializer serializer = new PacketSerializer();
            for (int i = 0; i < coff.Length; i++)
                serializer.WriteUInt16(coff[i]);


            Packet requestPacket = this.CreatePacket(serializer.GetSerializedData());
            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
            this.ValidatePacket(replyPacket, 2);
        }
    }
}
