/*
 * Turns a Packet into a wire frame: "{|", a length field counting the command plus the body, the
 * command, the body, a two-digit base-100 XOR checksum, and "|}". DataLengthByteCount chooses the
 * width of the length field, and a PacketDecoder with the same count reverses the encoding.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications
{
    public class PacketEncoder
    {
        public readonly int DataLengthByteCount;
        public PacketEncoder(int dataLengthByteCount)
        {
            this.DataLengthByteCount = dataLengthByteCount;
        }
        public byte[] Encode(Packet packet)
        {
            PacketSerializer serializer = new PacketSerializer();

            serializer.WriteString("{|", 2);
            if (this.DataLengthByteCount == Constants.ByteLengthOfInt32)
            {
                serializer.WriteUInt32((uint)(packet.Body.Length + 1));
            }
            else if (this.DataLengthByteCount == Constants.ByteLengthOfInt16)
            {
                serializer.WriteUInt16((ushort)(packet.Body.Length + 1));
            }
            serializer.WriteChar(packet.Command);
            if (packet.Body.Length != 0)
                serializer.WriteBytes(packet.Body);
            ushort checksum = 0x00;
            // Command 'R' (82) with an empty body gives checksum 82, written as 0, 82.
            checksum ^= packet.Command;
            for (int i = 0; i < packet.Body.Length; ++i)
                checksum ^= packet.Body[i];
            serializer.WriteUInt16(checksum);
            serializer.WriteString("|}", 2);
            return serializer.GetSerializedData();
        }
    }

}
