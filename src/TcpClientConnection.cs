/*
 * Connects to an instrument address over TCP, with an encoder and decoder built on the Int32
 * byte-length constant. Open parses the address as an IP, connects a new TcpClient and hands it to
 * the base class through BindClient; Close shuts the client and empties the receiver. Reply waits
 * get per-command upper limits.
 */
using System.Text;
using System.Net.Sockets;
using System.Net;

using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications
{
    public class TcpClientConnection : AbstractTcpConnection, IConnection
    {
        protected readonly ILogger logger = LogManager.GetCurrentClassLogger();
        public int RemotePort { get; set; }

        private IPEndPoint _ipEndPoint;

        
        public TcpClientConnection()
        {

            // Defaults to the configured port; TcpConnectionFactory sets the same value again when
            // it creates a connection.
            RemotePort = TcpPortConfig.Tcp_Port;

            Encoder = new PacketEncoder(Constants.ByteLengthOfInt32);
            Receiver = new DataReceiver(logger, new PacketDecoder(logger, Constants.ByteLengthOfInt32));
        }

        public override int GetMaxReceiveTimeoutMillseconds(char command)
        {
			// ExperManage, StartRunUpper, GetAvailableInstruments, GetRunningExperInfo and Connect
			// may wait 90000 ms, ConfirmUpperIsConnected 10000 ms, and any other command 30000 ms.
			switch ((ProtocolTypes)command)
			{
				case ProtocolTypes.ExperManage: //上传实验
				case ProtocolTypes.StartRunUpper: //运行
                case ProtocolTypes.GetAvailableInstruments: //获取工控机提供的可用仪器状态
                case ProtocolTypes.GetRunningExperInfo: //获取检测中的实验
                case ProtocolTypes.Connect: //连接
					return 90000;
                case ProtocolTypes.ConfirmUpperIsConnected: //软件是否运行
                    return 10000;
                default:
					return 30000;
			}
        }


        public override ILogger GetLogger()
        {
            return logger;
        }


        #region IConnection members


        public void Open(InstrumentAddress address)
        {
            // IPAddress.Parse accepts only a literal IP address and throws FormatException for
            // host names.
            _ipEndPoint = new IPEndPoint(IPAddress.Parse(address.Address), RemotePort);
            TcpClient client = CreateTcpClient();
            try
            {
                client.Connect(_ipEndPoint);
            }
            catch
            {
                // A client that failed to connect is never bound, so it is released here.
                client.Close();
                throw;
            }
            BindClient(client);
        }

        private TcpClient CreateTcpClient()
        {
            // Each Open builds a fresh client, so a reused connection gets a new socket every time
            // it is opened.
            return new TcpClient()
            {
                ReceiveTimeout = 4500,
                SendTimeout = 2000,
                ReceiveBufferSize = 1024 * 10
            };
        }

        public void Close()
        {
            if (IsOpen)
            {
                Client.Close();
            }

            // The receiver is cleared even when the client was not open, which drops stored
            // packets and clears the decoder.
            Receiver.Clear();
        }

        public bool IsOpen
        {
            get
            {
                return Client != null && Client.Connected;
            }
        }

        public override string ToString()
        {
            if (_ipEndPoint == null)
            {
                return GetType().Name;
            }
            else
            {
                return GetType().Name + "[" + _ipEndPoint.ToString() + "]";
            }
        }
        #endregion
    }
}
