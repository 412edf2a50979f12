/*
 * Starts a run on the other side by sending the serialized StartRunUpperNeedInfo as the whole
 * body, with no sub-command prefix, and returns without waiting for any reply.
 */
using Qualero.LineGene.Communications.Protocols;

using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;

namespace Qualero.LineGene.Communications
{
    public class StartRunUpperProtocol : BaseProtocol
    {
        public StartRunUpperNeedInfo RunNeedInfo { get; set; }
        public StartRunUpperProtocol() : base(ProtocolTypes.StartRunUpper) { }

        protected override void ExecuteLogic()
        {
			Packet packet = CreatePacket(SerializationHelper.Serialize<StartRunUpperNeedInfo>(RunNeedInfo));

			//发送数据包
            Connection.Send(packet);
        }
    }
}
