/*
 * Carries the connection over a TcpClient. BindClient attaches a client and starts an asynchronous
 * receive loop that passes each chunk of up to 1024 bytes to Receiver, and SendBuffer writes
 * frames synchronously to the client stream. Each receive callback starts the next receive. Once
 * the socket is no longer connected, the loop stops and raises StateChanged, unless Close is
 * already raising it. Open is virtual and throws here, so a subclass must override it to create
 * the client and call BindClient; Reset always throws.
 */
using Qualero.LineGene.Models;
using System;
using System.Linq;
using System.Net.Sockets;

namespace Qualero.LineGene.Communications
{
    public abstract class AbstractTcpConnection : AbstractConnection, IConnection
    {
        private TcpClient _tcpClient;

        protected TcpClient Client { get { return _tcpClient; } }

        /// <summary>
        /// Expects an already connected client; otherwise the first DoBeginReceive sees IsOpen
        /// false and raises StateChanged at once.
        /// </summary>
        protected void BindClient(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
            DoBeginReceive();
        }

        /// <summary>
        /// Reused for every receive. The next receive is posted only after the callback has copied
        /// the received bytes out.
        /// </summary>
        byte[] _recvBuffer = new byte[1024];
        private bool _isClosing = false;

        private void DoBeginReceive()
        {
            if (IsOpen)
            {
                try
                {
                    // If posting the receive throws, the exception is dropped and the loop ends
                    // without a state notification.
                    _tcpClient.Client.BeginReceive(_recvBuffer, 0, 1024, SocketFlags.None, DoBeginReceiveCallback, null);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // While Close is running it raises StateChanged itself, so this check avoids a
                // second notification.
                if (!_isClosing)
                {
                    OnStateChanged();
                }
            }
        }


        void DoBeginReceiveCallback(IAsyncResult ar)
        {
            // A closed TcpClient can report a null Client; the loop stops here without posting
            // another receive.
            if (_tcpClient == null || _tcpClient.Client == null)
            {
                GetLogger().Info("client is null");
                return;
            }

            try
            {
                int x = _tcpClient.Client.EndReceive(ar);
                if (x > 0)
                {
                    // Only the first x bytes are copied, because the rest of the buffer still
                    // holds data from earlier reads.
                    Receiver.Write(_recvBuffer.Take(x).ToArray());
                }
                else
                {
                    // Zero bytes means the peer closed the link, so this side closes too.
                    _tcpClient.Close();
                }
            }
            catch (SocketException ex)
            {
                GetLogger().Info(ex.Message);
            }
            catch (Exception ex)
            {
                GetLogger().Error(ex.ToString());
            }
            // Runs after data, a peer close or an error; DoBeginReceive then ends the loop if the
            // socket is no longer connected.
            DoBeginReceive();
        }

        #region 发送消息

        protected override void SendBuffer(byte[] buffer)
        {
            _tcpClient.GetStream().Write(buffer, 0, buffer.Length);
            _tcpClient.GetStream().Flush();
        }
        #endregion

        #region 连接方法
        public virtual void Open(InstrumentAddress address)
        {
            throw new NotImplementedException();
        }

        public void Close()
        {
            // _isClosing also makes a Close call from a StateChanged handler return at once.
            if (_isClosing) return;
            if (!IsOpen) return;
            try
            {
                _isClosing = true;
                _tcpClient.Close();
                OnStateChanged();
            }
            finally
            {
                _isClosing = false;
            }
        }

        public event EventHandler StateChanged;

        protected void OnStateChanged()
        {
            if (this.StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        public bool IsOpen
        {
            get
            {
                return _tcpClient != null && _tcpClient.Client != null && _tcpClient.Client.Connected;
            }
        }

        #endregion

        public void Reset()
        {
            throw new NotImplementedException();
        }
    }
}
