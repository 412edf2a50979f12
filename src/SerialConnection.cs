/*
 * Carries the connection over a serial port at 19200 baud, 8 data bits and one stop bit. The
 * DataReceived handler reads incoming bytes one at a time and writes them into the Receiver from
 * CreateDataReceiver. Outgoing frames use a two-digit length field through PacketEncoder. Open
 * closes the current port and clears the receiver before opening the named port; GetPortNames
 * trims system port names and moves a preferred port to the front.
 */
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;
using System;
using System.IO.Ports;
using System.Linq;

namespace Qualero.LineGene.Communications
{
    public class SerialConnection : AbstractConnection, IConnection
    {
        SerialPort _serialPort;
        protected readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public SerialConnection()
        {
            _serialPort = new SerialPort();
            _serialPort.BaudRate = 19200;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            // A threshold of 1 raises DataReceived as soon as any byte arrives.
            _serialPort.ReceivedBytesThreshold = 1;
            _serialPort.ReadTimeout = 3000;
            _serialPort.WriteTimeout = 3000;
            _serialPort.DataReceived += _serialPort_DataReceived;

            // CreateDataReceiver is virtual and called from the constructor, so a subclass
            // override runs before that subclass's constructor body has run.
            this.Receiver = CreateDataReceiver();
            this.Encoder = new PacketEncoder(Constants.ByteLengthOfInt16);
        }

        public int ReadTimeoutMillseconds
        {
            get { return _serialPort.ReadTimeout; }
            set { _serialPort.ReadTimeout = value; }
        }
        protected virtual DataReceiver CreateDataReceiver()
        {
            return new SerialDataReceiver(this, logger);
        }

        void _serialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a thread-pool thread; this loop drains every
            // waiting byte before returning.
            while (_serialPort.BytesToRead > 0)
                Receiver.Write(new byte[] { (byte)_serialPort.ReadByte() });
        }

        public static string[] GetPortNames(string defaultPort)
        {
            string[] portNames = SerialPort.GetPortNames();
            if (portNames.Length == 0) return portNames;

            // For names longer than 4 characters, cuts at the first non-digit from index 3 on:
            // "COM12x" becomes "COM12", while "COM3" is left as is.
            for (int i = 0; i < portNames.Count(); i++)
            {
                if (portNames[i].Length > 4)
                {
                    string value = portNames[i];
                    for (int j = 3; j < value.Length; j++)
                    {
                        if (value[j] < '0' || value[j] > '9')
                        {
                            portNames[i] = value.Substring(0, j);
                            break;
                        }
                    }
                }
            }

            // Moves the preferred port to the front only if it is in the list; List.Remove takes
            // out just its first occurrence.
            if (!string.IsNullOrEmpty(defaultPort) && Array.IndexOf(portNames, defaultPort) >= 0)
            {
                System.Collections.Generic.List<string> origin = new System.Collections.Generic.List<string>();
                origin.AddRange(portNames);
                origin.Remove(defaultPort);
                origin.Insert(0, defaultPort);
                portNames = origin.ToArray();
            }
            return portNames;
        }

        public virtual void Open(InstrumentAddress address)
        {
            // Closing first releases any open port and clears buffered receive data, so bytes from
            // the previous session are not decoded.
            Close();

            logger.Debug("open " + address.Address);
            _serialPort.PortName = address.Address;
            _serialPort.Open();
        }

        public void Reset()
        {
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
        }

        public virtual void Close()
        {
            if (_serialPort.IsOpen) _serialPort.Close();
            // The receiver is cleared even when the port was not open.
            this.Receiver.Clear();
        }

        public bool IsOpen { get { return _serialPort.IsOpen; } }

        protected override void SendBuffer(byte[] buffer)
        {
            _serialPort.Write(buffer, 0, buffer.Length);
            _serialPort.BaseStream.Flush();
        }

        public override ILogger GetLogger()
        {
            return logger;
        }
    }
}
