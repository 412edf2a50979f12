/*
 * Writes and reads a command with string parameters as a UInt16 count followed by length-prefixed
 * strings; Deserialize reads that many strings and takes the first as the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualero.LineGene.Communications
{
    public class UpperPacket
    {
        public string Command { get; set; }
        public List<string> Parameters { get; set; }

        public static void Serialize(PacketSerializer ps, UpperPacket packet)
        {
            // For command "go" with parameters "a" and "bc", the count is 3, followed by 2 "go", 1
            // "a" and 2 "bc".
            ps.WriteUInt16((UInt16)(1 + packet.Parameters.Count())); //命令 + 参数个数
            WriteString(ps, packet.Command);
            foreach (var par in packet.Parameters)
            {
                WriteString(ps, par);
            }
        }

        public static UpperPacket Deserialize(PacketDeserializer pd)
        {
            List<string> list = new List<string>();

            UInt16 count = pd.ReadUInt16();
            while (count-- > 0)
            {
                list.Add(ReadString(pd));
            }

            // A count of zero leaves the list empty, and list[0] then throws
            // ArgumentOutOfRangeException.
            return new UpperPacket() { Command = list[0], Parameters = list.Skip(1).ToList() };
        }

        private static void WriteString(PacketSerializer ps, string value)
        {
            // A null string is written as length 0 with no text, so it reads back as an empty
            // string.
            value = value ?? string.Empty;
            ps.WriteUInt16((UInt16)value.Length);
            if (value.Length > 0)
            {
                ps.WriteString(value, value.Length);
            }
        }

        private static string ReadString(PacketDeserializer pd)
        {
            UInt16 length = pd.ReadUInt16();
            if (length == 0)
            {
                return string.Empty;
            }

            return pd.ReadString(length);
        }
    }
}
