/*
 * Sends the run-or-melt cycle choice as a two-byte body and waits for a reply checked with a count
 * of 2.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class PlusAndMinusCycleProtocol : BaseProtocol
    {
        public bool IsPlusCycle { get; set; }

        public PlusAndMinusCycleProtocol()
            : base(ProtocolTypes.PlusAndMinusCycle)
        { 
        }

        protected override void ExecuteLogic()
        {
            Packet request = CreateRequestPacket();

            Packet response = Connection.SendThenWaitReply(request);
            ValidatePacket(response, 2);
        }

        /// <summary>
        /// If IsPlusCycle is true the body is {0, 1}; if it is false the body is two zero bytes.
        /// </summary>
        private Packet CreateRequestPacket()
        {
            if (IsPlusCycle)
                return CreatePacket(new byte[] { 0, 1 });
            else
                return CreatePacket(new byte[2]);
        }
    }
}
