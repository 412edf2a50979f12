/*
 * Writes a 6- or 9-character serial number to the instrument with "0" in front and waits for a
 * reply checked with a count of 2.
 */
using System;
using Qualero.LineGene.Models;
using System.Text;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SetSerialNoProtocol : BaseProtocol
    {
        public string SerialNo { get; set; }

        public SetSerialNoProtocol()
            : base(ProtocolTypes.SetSerialNo)
        {
        }

        protected override void ValidateInput()
        {
            if (String.IsNullOrEmpty(SerialNo)) throw new ArgumentNullException("SerialNo");
            if (Encoding.ASCII.GetByteCount(SerialNo) != 6 && Encoding.ASCII.GetByteCount(SerialNo) != 9) 
                throw new ArgumentException("SerialNo");
        }

        protected override void ExecuteLogic()
        {
            PacketSerializer ps = new PacketSerializer();
            // The written length is the serial's ASCII byte count plus one for the prefix, so a
            // 6-character serial gives a 7-byte body, a length that ReadSerialNoProtocol accepts.
            ps.WriteBytes(Encoding.ASCII.GetBytes("0" + SerialNo), Encoding.ASCII.GetByteCount(SerialNo)+1, 0);
            Packet request = CreatePacket(ps.GetSerializedData());
            
            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }
    }
}
