/*
 * Performs the connection handshake and identifies the instrument from the length of its reply. A
 * two-byte reply gives version 1 and the drying flag. A four-byte reply gives version 2, the
 * channel count and a 96 or 48 plate. A five-byte reply carries the version, channel count and a
 * plate code. Any other length throws CommWrongResponseException.
 */
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public class ConnectProtocol : BaseProtocol
    {
        private static ILogger logger = LogManager.GetCurrentClassLogger();

        public bool IsNeedDry { get; private set; }
        public PlateType PlateType { get; private set; }
        public byte InstrumentVersion { get; private set; }
        public int ChannelCount { get; private set; }
     

        public ConnectProtocol()
            : base(ProtocolTypes.Connect)
        {
            // Default plate, kept in the two-byte case, which never sets PlateType. That case also
            // leaves ChannelCount at 0.
            this.PlateType = PlateType.Pt96;
        }

        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreatePacket("017");

            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
            // Only byte 1 is read in this case; byte 0 is ignored.
            if (replyPacket.Body.Length == 2)
            {
                this.InstrumentVersion = 1;
                this.IsNeedDry = replyPacket.Body[1] == 1;
            }
            else if (replyPacket.Body.Length == 4)
            {
                this.InstrumentVersion = 2;
                // In this layout bytes 0 and 1 are not read; byte 2 is the channel count and byte
                // 3 selects the plate.
                this.ChannelCount = replyPacket.Body[2];
                if (replyPacket.Body[3] == 0) //是否48孔
                {
                    this.PlateType = PlateType.Pt96;
                }
                else
                {
                    this.PlateType = PlateType.Pt48;
                }
            }
            else if (replyPacket.Body.Length == 5) //增加支持16孔小机
            {
                // Layout: byte 0 is the version, bytes 1 and 2 are skipped, byte 3 is the channel
                // count and byte 4 is the plate code. For example, a reply of 3,x,x,4,1 gives
                // version 3, 4 channels and Pt16.
                int k = 0;
                this.InstrumentVersion = replyPacket.Body[k++]; //机型
                k++; 
                k++;// 不同通道数的临时存放地址不一样，以支持多机型及机型兼容
                this.ChannelCount = replyPacket.Body[k++]; //通道数
                byte plateType = replyPacket.Body[k++];
                if (plateType == 3)
                {
                    this.PlateType = PlateType.Pt48;
                }
                else if (plateType == 6)
                {
                    this.PlateType = PlateType.Pt96;
                }
                else if (plateType == 1)
                {
                    this.PlateType = PlateType.Pt16;
                }
                else
                {
                    throw new CommWrongResponseException(string.Format("invalid PlateType:{0}.", plateType));
                }

                // Only this branch copies the version into the shared AppConsts value; the two-
                // and four-byte branches leave it untouched.
                AppConsts.InstrumentVersion = InstrumentVersion;
            }
            else
            {
                throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:{0}, actual:{1}", "2 or 4 or 5", replyPacket.Body.Length));
            }
        }
    }
}
