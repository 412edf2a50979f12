using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// Connection工厂接口
    /// </summary>
    public interface IConnectionFactory
    {
        /// <summary>
        /// Connect to instrument, will reuse instrument to identify the object
        /// </summary>
        /// <param name="address"></param>
        /// <param name="reusedConn"></param>
        /// <returns></returns>
        IConnection Connect(InstrumentAddress address,IConnection reusedConn);
    }
}
