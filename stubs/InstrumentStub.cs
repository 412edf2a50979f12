// Stand-in for the PCR instrument (a device on a serial port): a plain stand-in that answers each
// command the library sends, in the shape its protocol checks, and plays a short run. It is no
// model of the real device.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications;

namespace Stubs
{
    /// <summary>
    /// A version 4, 4-channel, 96-well instrument on one end of a pseudo-terminal pair.
    /// </summary>
    public class InstrumentStub
    {
        private const string TwoByteAcks = "ifrskAuwzejhmxbG";
        private const string AutoAcknowledged = "lovd";

        private readonly SerialPort _port;
        private readonly PacketEncoder _encoder = new PacketEncoder(2);
        private readonly PacketDecoder _decoder = new PacketDecoder(LogManager.GetCurrentClassLogger(), 2);
        private readonly object _writeLock = new object();

        private byte[] _serialNo = new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30 };
        private byte[] _pmtInfo = new byte[22];
        private bool _isCoverOpen;
        private DateTime _runTimeClearedAt = DateTime.Now;
        private readonly SortedDictionary<byte, Packet> _stages = new SortedDictionary<byte, Packet>();
        private List<byte> _sampledChannels = new List<byte>();
        private volatile bool _isRunning;

        public InstrumentStub(string portPath)
        {
            _port = new SerialPort(portPath, 19200, Parity.None, 8, StopBits.One);
            _decoder.SetPacketReceivedAction(this.OnPacket);
        }

        public void Start()
        {
            _port.Open();
            Thread reader = new Thread(this.ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        private void ReadLoop()
        {
            while (true)
            {
                _decoder.Write(new byte[] { (byte)_port.ReadByte() });
            }
        }

        private void Send(char command, byte[] body)
        {
            byte[] frame = _encoder.Encode(new Packet(command, body));
            lock (_writeLock)
            {
                _port.Write(frame, 0, frame.Length);
            }
        }

        private void OnPacket(Packet packet)
        {
            char command = packet.Command;
            if (AutoAcknowledged.IndexOf(command) >= 0)
                return;
            if (command == 'A')
                _serialNo = packet.Body;
            else if (command == 'x')
                _pmtInfo = packet.Body;
            else if (command == 'h')
                _runTimeClearedAt = DateTime.Now;
            else if (command == 'f')
                _stages[packet.Body[0]] = packet;
            else if (command == 'i')
                _sampledChannels = Enumerable.Range(0, 8).Where(x => (packet.Body[25 + x / 4] & (1 << (x % 4))) != 0).Select(x => (byte)(x + 1)).ToList();
            else if (command == 's')
                _isRunning = false;
            else if (command == 'r' && !_isRunning)
            {
                _isRunning = true;
                new Thread(this.Run) { IsBackground = true }.Start();
            }

            if (TwoByteAcks.IndexOf(command) >= 0)
                this.Send(command, new byte[2]);
            else if (command == 'g')
                this.Send(command, new byte[] { 4, 0, 0, 4, 6 });
            else if (command == 'q')
                this.Send(command, new byte[1]);
            else if (command == 'n')
                this.Send(command, _serialNo);
            else if (command == 'y')
                this.Send(command, _pmtInfo);
            else if (command == 'M' || command == 'K')
            {
                if (command == 'M') _isCoverOpen = !_isCoverOpen;
                this.Send(command, new byte[] { (byte)(_isCoverOpen ? 1 : 0) });
            }
            else if (command == 'p')
            {
                int minutes = (int)(DateTime.Now - _runTimeClearedAt).TotalMinutes;
                int days = minutes / (24 * 60);
                this.Send(command, new byte[] { (byte)(days / 100), (byte)(days % 100), (byte)(minutes / 60 % 24), (byte)(minutes % 60) });
            }
            else
                this.Send('9', new byte[] { (byte)command });
        }

        /// <summary>
        /// Plays each stage kept by 'f': a 't' packet for each step, about a second apart, an 'l'
        /// packet for each sampled channel after each cycle, and a 'd' packet at the end.
        /// </summary>
        private void Run()
        {
            foreach (Packet stage in _stages.Values.ToList())
            {
                PacketDeserializer reader = new PacketDeserializer(stage.Body);
                byte stageIndex = reader.ReadByte();
                byte cycleCount = reader.ReadByte();
                byte stepCount = reader.ReadByte();
                reader.ReadByte();
                ushort[] targets = Enumerable.Range(0, 20).Select(x => reader.ReadUInt16()).ToArray();
                for (int cycle = 1; cycle <= cycleCount; cycle++)
                {
                    for (int step = 1; step <= stepCount; step++)
                    {
                        if (!_isRunning) return;
                        this.Send('t', this.RuntimeBody(stageIndex, (byte)step, (byte)cycle, cycleCount, targets[step - 1]));
                        Thread.Sleep(1000);
                    }
                    foreach (byte channel in _sampledChannels)
                        this.Send('l', this.FluorescenceBody(stageIndex, (byte)cycle, channel, targets[stepCount - 1]));
                }
            }
            _isRunning = false;
            this.Send('d', new byte[] { 0, 1 });
        }

        /// <summary>
        /// The 24-byte version 4 runtime body that PacketParser.ParseRuntimeInfo reads.
        /// </summary>
        private byte[] RuntimeBody(byte stage, byte step, byte cycle, byte cycleCount, ushort target)
        {
            PacketSerializer body = new PacketSerializer();
            body.WriteUInt16s(new ushort[] { target, target, target, 105 }, 4);
            body.WriteBytes(new byte[] { stage, step, cycle, 0, 0, 1 });
            body.WriteUInt16(target);
            body.WriteBytes(new byte[] { 0, cycleCount });
            body.WriteUInt16s(new ushort[] { target, target, target }, 3);
            return body.GetSerializedData();
        }

        /// <summary>
        /// The 585-byte version 4, 96-well fluorescence body: 3 values a well, gain, k and the
        /// channel temperature.
        /// </summary>
        private byte[] FluorescenceBody(byte stage, byte cycle, byte channel, ushort target)
        {
            PacketSerializer body = new PacketSerializer();
            body.WriteBytes(new byte[] { stage, cycle, channel });
            body.WriteUInt16(target);
            for (int well = 0; well < 96; well++)
                body.WriteUInt16s(new ushort[] { (ushort)(1000 + cycle * 100 + well), 500, 500 }, 3);
            body.WriteBytes(new byte[] { 10, 0 });
            body.WriteUInt16(target);
            return body.GetSerializedData();
        }
    }
}
