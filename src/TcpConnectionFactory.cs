/*
 * Hands back an opened TCP connection, reusing the given one when it is a TcpClientConnection and
 * otherwise creating one on the configured port.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications.Protocols;

namespace Qualero.LineGene.Communications
{
    public class TcpConnectionFactory : IConnectionFactory
    {
        protected static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public static int RemotePort
        {
            get
            {
                return TcpPortConfig.Tcp_Port;
            }
        }

        public IConnection Connect(InstrumentAddress address, IConnection reusedConn)
        {
            TcpClientConnection tcpConn = reusedConn as TcpClientConnection;
            if (tcpConn == null)
            {
                tcpConn = new TcpClientConnection() { RemotePort = RemotePort };
            }

            // Open is called on a reused connection as it stands, and any connect error propagates
            // to the caller.
            tcpConn.Open(address);

            return tcpConn;
        }
    }
}
