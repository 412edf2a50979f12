/*
 * Requests the serial number with a body of two '0' characters, accepts only a 7- or 10-byte reply
 * and returns it as a string without its first character.
 */
using System;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class ReadSerialNoProtocol : BaseProtocol
    {
        public string SerialNo { get; private set; }

        public ReadSerialNoProtocol()
            : base(ProtocolTypes.ReadSerialNo)
        {

        }

        protected override void ExecuteLogic()
        {
            byte[] body = new byte[] { Convert.ToByte('0'), Convert.ToByte('0') };
            Packet request = CreatePacket(body); 
          
            Packet response = Connection.SendThenWaitReply(request);
            if (response.Body.Length != 7 && response.Body.Length != 10)
                throw new CommWrongResponseException(String.Format("Data length is incorrect. expected:{0}, actual:{1}", "7 or 10", response.Body.Length));
            PacketDeserializer pd = new PacketDeserializer(response.Body);
            // Substring(1) drops the leading character, which SetSerialNoProtocol writes as "0"; a
            // 10-byte reply yields a 9-character serial.
            SerialNo = pd.ReadString(response.Body.Length).Substring(1);
        }
    }
}
