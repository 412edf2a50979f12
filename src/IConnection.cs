using System;
using System.Collections.Generic;
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// 下位机通讯接口
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// 获取Connection对象中使用的Logger
        /// </summary>
        /// <returns></returns>
        ILogger GetLogger();

        /// <summary>
        /// 发送一个数据包
        /// </summary>
        /// <param name="packet"></param>
        void Send(Packet packet);

        /// <summary>
        /// 发送一个数据包，并等待回复
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="maxSendTimes">最多发送次数，默认为0，使用连接字段中指定的发送次数</param>
        /// <returns></returns>
        Packet SendThenWaitReply(Packet packet, int maxSendTimes = 0);

        /// <summary>
        /// Returns received packets that match the filter; keepPacket controls whether they remain
        /// queued.
        /// </summary>
        IList<Packet> ReadReceivedPackets(Predicate<Packet> filter, bool keepPacket = false);

        /// <summary>
        /// Creates a protocol of the requested type, presumably bound to this connection.
        /// </summary>
        T CreateProtocol<T>() where T : IProtocol;

        /// <summary>
        /// Opens the link to the given address; use IsOpen to check its state.
        /// </summary>
        void Open(InstrumentAddress address);

        void Close();

        bool IsOpen { get; }

        /// <summary>
        /// Counts the packets received, which lets callers detect new arrivals.
        /// </summary>
        long ReceivedPacketCount { get; }

        void Reset();

        /// <summary>
        /// 当前使用的采用机的型号信息
        /// </summary>
        InstrumentFeature InstFeature { get; set; }
    }
}
