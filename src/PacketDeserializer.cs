/*
 * Reads fields one after another from a packet body, moving an offset forward. Numbers are stored
 * one base-100 digit per byte, most significant first, matching PacketSerializer, and signed
 * values carry a leading '+' or '-' character. Reading past the end throws
 * IndexOutOfRangeException from the array access.
 */
using System.Text;
namespace Qualero.LineGene.Communications
{
    public class PacketDeserializer
    {
        byte[] SerializedData;
        int offset = 0;
        static readonly Encoding Encoding = Encoding.ASCII;

        public PacketDeserializer(byte[] value)
        {
            SerializedData = value;
        }

        public void SeekToBegin() { offset = 0; }
        /// <summary>
        /// A negative position counts back from the end: Seek(-2) on 10 bytes sets the offset to 8.
        /// </summary>
        public void Seek(int position)
        {
            if (position >= 0)
                offset = position;
            else
                offset = SerializedData.Length + position;
        }
        public int Length { get { return SerializedData.Length; } }
        public int Offset { get { return offset; } }
        public bool IsEnd()
        {
            return offset == SerializedData.Length;
        }

        /// <summary>
        /// Stops at the first zero byte but always moves forward by the full length. "AB" followed
        /// by two zeros, read with length 4, returns "AB" and advances 4.
        /// </summary>
        public string ReadString(int length)
        {
            int readLength = -1;
            while (readLength++ + 1 < length && SerializedData[offset + readLength] != 0)
            { }
            string retValue = Encoding.GetString(SerializedData, offset, readLength);
            offset += length;
            return retValue;
        }

        public char ReadChar()
        {
            ++offset;
            return (char)SerializedData[offset - 1];
        }

        public byte ReadByte()
        {
            ++offset;
            return SerializedData[offset - 1];
        }

        public ushort ReadUInt16()
        {
            byte top = SerializedData[offset];
            byte low = SerializedData[offset + 1];
            offset += 2;
            // Bytes 1, 2 give 102.
            return (ushort)(top * 100 + low);
        }

        public ushort ReadUInt24()
        {
            byte top = SerializedData[offset];
            byte middle = SerializedData[offset + 1];
            byte low = SerializedData[offset + 2];
            offset += 3;
            // Bytes 1, 2, 3 give 10203.
            return (ushort)(top * (100 * 100) + middle * 100 + low);
        }

        // 绝对数值
        public short ReadInt16()
        {
            // A '+' followed by 0, 5 gives 5, and a '-' gives -5; any sign byte other than '-'
            // counts as positive.
            char sign = ReadChar();
            ushort value = ReadUInt16();
            return (short)(sign == '-' ? -value : value);
        }

        // 绝对数值
        public short ReadInt8()
        {
            char sign = ReadChar();
            byte value = ReadByte();
            return (short)(sign == '-' ? -value : value);
        }
    }
}
