using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Tests
{
    /// <summary>
    /// The far end of a link for the tests: keeps each request it receives and answers with the
    /// body that Answer gives, under the request's command (null: no answer). It holds the
    /// library's connection to it too, and closes that first.
    /// </summary>
    public class FarEnd : IDisposable
    {
        private static readonly object TcpPortLock = new object();

        private readonly List<Packet> _requests = new List<Packet>();
        private readonly PacketEncoder _encoder;
        private readonly List<IDisposable> _owned = new List<IDisposable>();
        private Stream _stream;

        public Func<Packet, byte[]> Answer { get; set; }

        public IConnection Connection { get; private set; }

        private FarEnd(int lengthDigits)
        {
            _encoder = new PacketEncoder(lengthDigits);
        }

        /// <summary>
        /// A TcpListener on 127.0.0.1, and the library connected to it with ConnectionFactory.
        /// </summary>
        public static FarEnd Tcp()
        {
            FarEnd far = new FarEnd(4);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            lock (TcpPortLock)
            {
                TcpPortConfig.Tcp_Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                far.Connection = ConnectionFactory.Connect(new InstrumentAddress() { Address = "127.0.0.1", AddressType = "tcp" }, null);
            }
            TcpClient client = listener.AcceptTcpClient();
            listener.Stop();
            far._owned.Add(client);
            far.Listen(client.GetStream(), 4);
            return far;
        }

        /// <summary>
        /// One end of a socat pseudo-terminal pair, and a SerialConnection opened on the other.
        /// </summary>
        public static FarEnd Serial()
        {
            FarEnd far = new FarEnd(2);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Process socat = Process.Start("socat", string.Format("pty,raw,echo=0,link={0}/far pty,raw,echo=0,link={0}/near", dir));
            far._owned.Add(new Cleanup(delegate { socat.Kill(); socat.WaitForExit(); Directory.Delete(dir, true); }));
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(dir, "near")); i++) Thread.Sleep(20);
            SerialPort port = new SerialPort(Path.Combine(dir, "far"), 19200, Parity.None, 8, StopBits.One);
            port.Open();
            far._owned.Add(port);
            SerialConnection connection = new SerialConnection();
            connection.Open(InstrumentAddress.CreateSerialAddress(Path.Combine(dir, "near")));
            connection.MaxReceiveTimeoutMillseconds = 1500;
            far.Connection = connection;
            far.Listen(port.BaseStream, 2);
            return far;
        }

        private void Listen(Stream stream, int lengthDigits)
        {
            _stream = stream;
            PacketDecoder decoder = new PacketDecoder(LogManager.GetCurrentClassLogger(), lengthDigits);
            decoder.SetPacketReceivedAction(this.OnRequest);
            Thread reader = new Thread(delegate ()
            {
                byte[] buffer = new byte[4096];
                try
                {
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < count; i++)
                            decoder.Write(new byte[] { buffer[i] });
                }
                catch (Exception)
                {
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        private void OnRequest(Packet request)
        {
            lock (_requests) _requests.Add(request);
            Func<Packet, byte[]> answer = this.Answer;
            byte[] body = answer == null ? null : answer(request);
            if (body != null) this.Send(new Packet(request.Command, body));
        }

        public void Send(Packet packet)
        {
            byte[] frame = _encoder.Encode(packet);
            lock (_encoder) _stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Makes a protocol on the connection, sets it up and executes it.
        /// </summary>
        public T Execute<T>(Action<T> setup) where T : IProtocol
        {
            T protocol = this.Connection.CreateProtocol<T>();
            setup(protocol);
            protocol.Execute();
            return protocol;
        }

        /// <summary>
        /// The request at this index, waiting up to 5 s for it.
        /// </summary>
        public Packet Request(int index)
        {
            for (int i = 0; i < 250; i++)
            {
                lock (_requests) if (_requests.Count > index) return _requests[index];
                Thread.Sleep(20);
            }
            throw new TimeoutException("No request " + index);
        }

        public int RequestCount
        {
            get { lock (_requests) return _requests.Count; }
        }

        /// <summary>
        /// Closes the far end's side of the link while the library's side is still open.
        /// </summary>
        public void HangUp()
        {
            _stream.Close();
        }

        public void Dispose()
        {
            this.Connection.Close();
            _owned.Reverse();
            _owned.ForEach(x => x.Dispose());
        }

        private class Cleanup : IDisposable
        {
            private readonly Action _action;

            public Cleanup(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action();
            }
        }
    }
}
