namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// 和下位机通讯协议接口
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// 协议类型
        /// </summary>
        ProtocolTypes ProtocolType { get; }

        /// <summary>
        /// 协议关联的通讯连接
        /// </summary>
        IConnection Connection { get; set; }

        /// <summary>
        /// 执行通讯逻辑
        /// </summary>
        void Execute();
    }
}
