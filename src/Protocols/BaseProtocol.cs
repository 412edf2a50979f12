/*
 * Base class for every instrument command. Execute runs ValidateInput and then the subclass's
 * ExecuteLogic, which builds a Packet with CreatePacket, sends it over Connection and may check
 * the reply with ValidatePacket. Connection must be assigned before Execute, because subclasses
 * use it without checking.
 */
using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Communications.Protocols
{
    public abstract class BaseProtocol : IProtocol
    {
        public IConnection Connection { get; set; }
        public ProtocolTypes ProtocolType { get; private set; }

        public BaseProtocol(ProtocolTypes protocolType)
        {
            this.ProtocolType = protocolType;
        }

        /// <summary>
        /// Validation runs first, so a subclass that rejects its input throws before anything is
        /// sent.
        /// </summary>
        public void Execute()
        {
            this.ValidateInput();

            this.ExecuteLogic();
        }

        protected abstract void ExecuteLogic();

        protected virtual void ValidateInput()
        {
        }

        protected Packet CreatePacket(byte[] data)
        {
            // The enum value of ProtocolType, cast to char, becomes the packet's command code, so
            // subclasses pass only the body.
            return new Packet((char)this.ProtocolType, data);
        }

        protected Packet CreatePacket(string data)
        {
            PacketSerializer serializer = new PacketSerializer();
            // The string is written through PacketSerializer with its own length and is not sent
            // as raw bytes.
            serializer.WriteString(data, data.Length);
            return this.CreatePacket(serializer.GetSerializedData());
        }

        protected void ValidatePacket(Packet packet, int bodyLength)
        {
            // A reply whose body is any other length fails here, before a caller reads fields out
            // of it.
            if (packet.Body.Length != bodyLength)
                throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:{0}, actual:{1}", bodyLength, packet.Body.Length));
        }
    }
}
