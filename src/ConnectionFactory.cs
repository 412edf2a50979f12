/*
 * Picks the serial or TCP factory by the address type string. The comparison is exact and
 * case-sensitive, so any other value, including "Serial", throws NotImplementedException.
 */
using Qualero.LineGene.Models;
using System;

namespace Qualero.LineGene.Communications
{
    public static class ConnectionFactory
    {
        private static readonly SerialConnectionFactory _serialFactory = new SerialConnectionFactory();
        private static readonly TcpConnectionFactory _tcpFactory = new TcpConnectionFactory();

        /// <summary>
        /// reusedConn is passed unchanged to whichever factory is chosen.
        /// </summary>
        public static IConnection Connect(InstrumentAddress address, IConnection reusedConn)
        {
            if (address.AddressType == "serial") return _serialFactory.Connect(address, reusedConn);
            if (address.AddressType == "tcp") return _tcpFactory.Connect(address, reusedConn);
            throw new NotImplementedException();
        }
    }
}
