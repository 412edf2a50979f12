/*
 * Holds one incoming or outgoing protocol message: a command character, a body that is never null,
 * and an ID that the decoder assigns in sequence. Serialize builds the same frame as
 * PacketEncoder, with a two-digit length field.
 */
namespace Qualero.LineGene.Communications
{
    public class Packet
    {
        public readonly char Command;
        public readonly byte[] Body;
        public readonly int ID;
        public Packet(char command, byte[] body)
            : this(command, body, 0)
        {
        }

        public Packet(char command, byte[] body, int id)
        {
            this.Command = command;
            // A null body becomes empty, so Body.Length and serialization work; new Packet('R',
            // null) serializes with length 1.
            if (body == null) body = new byte[0];
            this.Body = body;
            this.ID = id;
        }

        public byte[] Serialize()
        {
            PacketSerializer serializer = new PacketSerializer();

            serializer.WriteString("{|", 2);
            // The length counts the command byte plus the body, in base-100 digits. A 24-byte body
            // gives 25, written as bytes 0 and 25.
            serializer.WriteUInt16((ushort)(this.Body.Length + 1));
            serializer.WriteChar(this.Command);
            if (this.Body.Length != 0)
                serializer.WriteBytes(this.Body);
            // The XOR of the command and body bytes stays below 256, so the high base-100 digit is
            // at most 2: 255 is written as 2, 55.
            ushort checksum = 0x00;
            checksum ^= this.Command;
            for (int i = 0; i < this.Body.Length; ++i)
                checksum ^= this.Body[i];
            serializer.WriteUInt16(checksum);
            serializer.WriteString("|}", 2);

            return serializer.GetSerializedData();
        }
    }

}
