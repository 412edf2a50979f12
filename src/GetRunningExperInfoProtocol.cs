/*
 * Asks for the experiment currently running and, having no WaitReply switch, always waits for the
 * answer; Exper ends up either null or deserialized.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Qualero.LineGene.Communications.Protocols;
namespace Qualero.LineGene.Communications
{
    public class GetRunningExperInfoProtocol : BaseProtocol
    {
        public Experiment Exper { get; set; }

        public GetRunningExperInfoProtocol() : base(ProtocolTypes.GetRunningExperInfo) { }


        protected override void ExecuteLogic()
        {
            Packet packet = CreatePacket("");

            Packet packetreply = Connection.SendThenWaitReply(packet);
            //没有正在运行的实验
            if (packetreply.Body.Length <= 1)
            {
                Exper = null;
            }
            else
            {
                // Bodies of two bytes or more are treated as a serialized Experiment, while a body
                // of zero or one byte yields null.
                Exper = SerializationHelper.Deserialize<Experiment>(packetreply.Body);
            }
        }
    }
}
