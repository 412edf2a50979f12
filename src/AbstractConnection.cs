/*
 * Provides the shared send and request/reply logic for instrument connections. A subclass supplies
 * the byte transport and the logger, Encoder turns packets into frames, and Receiver collects the
 * decoded incoming packets. Send lets one caller at a time write and keeps frames at least
 * IntervalMillsecondsBetweenSend apart. SendThenWaitReply claims a single pending-reply slot,
 * sends, then polls Receiver until a matching reply or error notice arrives or the idle timeout
 * runs out. While a reply is pending, callers of Send with a different command wait, so exchanges
 * do not interleave. Receiver and Encoder must be set before either send method runs.
 */
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;
using System;
using System.Linq;
using System.Threading;

namespace Qualero.LineGene.Communications
{
    public abstract class AbstractConnection
    {
        /// <summary>
        /// A buffer should be written to the pipe
        /// </summary>
        /// <param name="buffer"></param>
        protected abstract void SendBuffer(byte[] buffer);
        /// <summary>
        /// DebugLog calls this and checks IsDebugEnabled first, so hex dumps are built only when
        /// debug logging is on.
        /// </summary>
        public abstract ILogger GetLogger();

        /// <summary>
        /// 最后一次发包时间，用于连续发包/接收包引起的数据粘连
        /// </summary>
        protected DateTime LastSendPacketTime { get; private set; }
        /// <summary>
        /// Held across the spacing wait, encode, write and timestamp update, so concurrent callers
        /// send whole frames one after another.
        /// </summary>
        private object _sendLockObj = new object();

        /// <summary>
        /// Holds the packet of the SendThenWaitReply call in progress, or null when none is in
        /// progress. It is set by compare-exchange and cleared in that method's finally block, so
        /// it works as a one-slot claim.
        /// </summary>
        private Packet _needReplySendingPacket = null;

        public InstrumentFeature InstFeature { get; set; }

        /// <summary>
        /// 此卡，隔多久发包
        /// </summary>
        public int IntervalMillsecondsBetweenSend = 100;

        /// <summary>
        /// 别人发包时，默认超时时间
        /// </summary>
        public int MaxReceiveTimeoutMillseconds = 6000;
        
        /// <summary>
        /// 此卡，自己发包时，用什么超时时间
        /// </summary>
        public virtual int GetMaxReceiveTimeoutMillseconds(char command)
        {
            // Subclasses can override this to give a per-command timeout; the base ignores the
            // command and returns the shared default.
            return MaxReceiveTimeoutMillseconds;
        }

        /// <summary>
        /// 从串口读取的数据被捆绑在一起时，自动分包
        /// </summary>
        protected internal DataReceiver Receiver { get; set; }

        /// <summary>
        /// 用于将包(Packet)转换成字节流
        /// </summary>
        protected internal PacketEncoder Encoder { get; set; }
        
        /// <summary>
        /// 发送数据包
        /// </summary>
        public virtual void Send(Packet packet)
        {
            // Spins in 10 ms steps while another caller awaits a reply to a different command. A
            // send with the same command as the pending packet passes straight through, so
            // SendThenWaitReply's own sends and retries are not blocked by its own claim.
            Packet pending;
            while ((pending = _needReplySendingPacket) != null && pending.Command != packet.Command)
            {// 当有人需要收回包时，优先他
                Thread.Sleep(10);
            }

            lock (_sendLockObj) // 加锁确保同步
            {
                // Waits in 50 ms steps until the interval has passed. For example, with 100 ms and
                // a last send at .000, a send at .030 sleeps until the clock reads at least .100.
                while (LastSendPacketTime.AddMilliseconds(this.IntervalMillsecondsBetweenSend) > DateTime.Now)
                {
                    // If the clock moved backwards and the last send time now lies in the future,
                    // it is pulled back to now, so the wait lasts about one interval instead of
                    // until the clock catches up.
                    if (LastSendPacketTime > DateTime.Now) LastSendPacketTime = DateTime.Now;
                    Thread.Sleep(50);
                }
                byte[] buffer = Encoder.Encode(packet);
                SendBuffer(buffer);
                DebugLog(string.Format("S.{0}", (ProtocolTypes)packet.Command), buffer);
                // The timestamp is taken after the write, so the gap is measured from the end of
                // each transmission.
                LastSendPacketTime = DateTime.Now;
            }
        }

        object _getReceivedPacketLockObj = new object();

        /// <summary>
        /// 等多久收到回包
        /// </summary>
        public Packet SendThenWaitReply(Packet packet, int maxSendTimes = -1)
        {
            while (Interlocked.CompareExchange(ref _needReplySendingPacket, packet, null) != null) Thread.Sleep(10);
            // The compare-exchange above waits until no other reply wait is pending and then
            // installs this packet. The finally block releases it on success, timeout or error
            // notice.
            try
            {
                // Removing earlier replies with the same command first means a stale reply cannot
                // be taken as the answer to this request.
                Receiver.RemovePackets(x => x.Command == packet.Command); // 先把原来存在收到的包，全部移除掉
                // Any maxSendTimes below 1, including the default -1, means a single attempt; 3
                // allows up to three sends.
                int currentSendTimes = maxSendTimes < 1 ? 1 : maxSendTimes;
                while (currentSendTimes-- > 0)
                {
                    try
                    {
                        this.Send(packet);
                        // The byte-count snapshot makes the wait an idle timeout: any new incoming
                        // byte restores the full budget, so a slow but steady reply does not time
                        // out.
                        long lastReceivedBytes = Receiver.ReceivedByteCount;
                        int maxWaitTimeMs = this.GetMaxReceiveTimeoutMillseconds(packet.Command);
                        // Each 10 ms poll with no new bytes takes 10 off the budget. With 6000 ms,
                        // about 600 idle polls end this attempt.
                        while (maxWaitTimeMs > 0)
                        {
                            Thread.Sleep(10);
                            Packet recePacket = Receiver.ReadReceivedPacket(packet.Command);
                            if (recePacket != null) return recePacket;
                            {// 如果接下一个包是错误的，则抛出异常
                                // A packet with command '9' is treated as an error notice whose
                                // first body byte names the command it refers to. Only a notice
                                // for this packet's command throws; others are ignored here.
                                Packet receivedErrorPacket = Receiver.ReadReceivedPacket('9');
                                if (receivedErrorPacket != null)
                                {
                                    if (((char)receivedErrorPacket.Body[0]).Equals(packet.Command))
                                    {
                                        throw new ErrorNoticeException(string.Format("Error Notice Exception. Command:{0}", (ProtocolTypes)receivedErrorPacket.Body[0]));
                                    }
                                }
                            }
                            if (lastReceivedBytes == Receiver.ReceivedByteCount)
                            {
                                maxWaitTimeMs -= 10;
                            }
                            else
                            {
                                lastReceivedBytes = Receiver.ReceivedByteCount;
                                maxWaitTimeMs = this.GetMaxReceiveTimeoutMillseconds(packet.Command);
                            }
                        }
                    }
                    catch (TimeoutException ex) // 在最大发包次数内，不再捕捉超时异常
                    {
                        // A timeout on the last attempt is rethrown; on earlier attempts the loop
                        // sends again.
                        if (currentSendTimes == 0) throw ex;
                    }
                }
                // Reached when every attempt used up its wait budget without a matching reply.
                throw new TimeoutException("No response for " + packet.Command.ToString());
            }
            finally
            {
                // Releasing the slot lets waiting Send and SendThenWaitReply callers continue.
                _needReplySendingPacket = null;
            }
        }

        public System.Collections.Generic.IList<Packet> ReadReceivedPackets(Predicate<Packet> filter, bool keepPacket = false)
        {
            return this.Receiver.ReadReceivedPackets(filter, keepPacket);
        }

        public T CreateProtocol<T>() where T : IProtocol
        {
            T ret = Activator.CreateInstance<T>();
            // The cast requires the concrete subclass to implement IConnection; otherwise it
            // throws InvalidCastException.
            ret.Connection = (IConnection)this;
            return ret;
        }

        public long ReceivedPacketCount { get { return Receiver.ReceivedPacketCount; } }

        protected void DebugLog(string message, System.Collections.Generic.IEnumerable<byte> bytes)
        {
            if (GetLogger().IsDebugEnabled)
            {
                // Each byte is written as two uppercase hex digits, so 10 becomes "0A".
                GetLogger().Debug(message + " " + string.Join(" ", bytes.Select(x => x.ToString("X").PadLeft(2, '0'))));
            }
        }
    }
}
