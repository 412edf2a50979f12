/*
 * Builds a frame byte by byte in a growing list. Numbers are written as base-100 digits, most
 * significant first, one digit per byte. Signed values get a '+' or '-' prefix followed by the
 * magnitude. GetSerializedData returns a new array, and Clear empties the list so the instance can
 * be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Qualero.LineGene.Communications
{
    public class PacketSerializer
    {

        static readonly Encoding Encoding = Encoding.ASCII;


        List<byte> SerializedData;

        public PacketSerializer()
        {
            SerializedData = new List<byte>();
        }

        /// <summary>
        /// Pads with zeros or truncates to length. "AB" with length 4 writes A, B, 0, 0; characters
        /// outside ASCII become '?' under Encoding.ASCII.
        /// </summary>
        public void WriteString(string value, int length)
        {
            if (value == null)
                value = string.Empty;
            byte[] encodedChars = Encoding.GetBytes(value);
            int idx = 0;
            while (idx < length && idx < encodedChars.Length)
            {
                SerializedData.Add(encodedChars[idx]);
                ++idx;
            }
            while (idx++ < length)
                SerializedData.Add(0);
        }

        public void WriteChar(char value)
        {
            // Characters above 255 cannot fit in one byte; characters from 128 to 255 are cast
            // directly.
            if (value > 255)
                throw new ArgumentOutOfRangeException("value > 255");
            SerializedData.Add((byte)value);
        }

        public void WriteByte(byte value)
        {
            SerializedData.Add(value);
        }

        public void WriteBytes(byte[] value)
        {
            SerializedData.AddRange(value);
        }

        /// <summary>
        /// Writes at most count values and pads with defaultValue: two values and count 4 give both
        /// values, then two defaults.
        /// </summary>
        public void WriteBytes(byte[] values, int count, byte defaultValue = 0)
        {
            int i = 0;
            while (i < count && i < values.Length)
            {
                WriteByte(values[i]);
                ++i;
            }
            while (i++ < count)
                this.WriteByte(defaultValue);
        }

        public void WriteUInt16(ushort value)
        {
            // 1234 becomes 12, 34; each byte stays below 100 for values up to 9999.
            byte topByte = (byte)((value) / 100);
            byte lowByte = (byte)(value % 100);
            SerializedData.Add(topByte);
            SerializedData.Add(lowByte);
        }

        public void WriteUInt32(uint value)
        {
            for (int i = 0; i < 4; ++i)
            {
                // The divisors are 1000000, 10000, 100 and 1, so 1234567 becomes 1, 23, 45, 67 and
                // 25 becomes 0, 0, 0, 25.
                uint radio = (uint)Math.Pow(100, 4 - (i + 1));
                SerializedData.Add((byte)(value / radio));
                value %= radio;
            }
        }

        public void WriteUInt16s(ushort[] values, int count, ushort defaultValue = 0)
        {
            int i = 0;
            while (i < count && i < values.Length)
            {
                WriteUInt16(values[i]);
                ++i;
            }
            while (i++ < count)
                this.WriteUInt16(defaultValue);
        }

        public void WriteUInt24(int value)
        {
            // 37550 becomes 3, 75, 50.
            SerializedData.Add((byte)(value / (100 * 100)));
            SerializedData.Add((byte)(value % (100 * 100) / 100));
            SerializedData.Add((byte)(value % 100));
        }

        public void WriteUInt24s(int[] values, int count, int defaultValue = 0)
        {
            int i = 0;
            while (i < count && i < values.Length)
            {
                WriteUInt24(values[i]);
                ++i;
            }
            while (i++ < count)
                this.WriteUInt24(defaultValue);
        }

        public void WriteInt16(short value)
        {
            // -5 is written as '-', 0, 5, and 5 as '+', 0, 5.
            if (value >= 0)
            {
                this.SerializedData.Add((byte)'+');
                this.WriteUInt16((ushort)value);
            }
            else if (value < 0)
            {
                this.SerializedData.Add((byte)'-');
                this.WriteUInt16((ushort)(-value));
            }
        }

        public void WriteInt8(int value)
        {
            if (value >= 0)
            {
                this.SerializedData.Add((byte)'+');
                // Unlike the other numbers, the magnitude here is a single raw byte, not base-100
                // digits.
                this.WriteByte((byte)value);
            }
            else if (value < 0)
            {
                this.SerializedData.Add((byte)'-');
                this.WriteByte((byte)(-value));
            }
        }

        public byte[] GetSerializedData()
        {
            return SerializedData.ToArray();
        }

        public void Clear()
        {
            SerializedData.Clear();
        }
    }

}
