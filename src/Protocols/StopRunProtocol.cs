/*
 * Sends the stop-run command with the string in Infinite as its payload. By default it waits for
 * and checks a two-byte reply; with WaitReply false it only sends.
 */
using Qualero.LineGene.Commons;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;


namespace Qualero.LineGene.Communications.Protocols
{
    public class StopRunProtocol : BaseProtocol
    {
        public bool WaitReply=true;
        /// <summary>
        /// Public field defaulting to "00"; whatever string a caller assigns is sent as the
        /// payload.
        /// </summary>
        public string Infinite = "00";

        public StopRunProtocol()
            : base(ProtocolTypes.StopRun)
        {

        }
        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreatePacket(this.Infinite);
            Packet replyPacket = null;
            // The reply length is checked only on this path; a bare Send gets no confirmation.
            if (this.WaitReply)
            {
                replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
                this.ValidatePacket(replyPacket, 2);
            }
            else
            {
                this.Connection.Send(requestPacket);
            }
        }
    }
}
