// Stand-in for the instrument host service (a server that commands instruments, over TCP): a
// plain stand-in that keeps only what a later call reads back and answers every other command in
// the shape its protocol checks. It is no model of the real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;

namespace Stubs
{
    /// <summary>
    /// Serves one client at a time on 127.0.0.1 with 4-digit frames.
    /// </summary>
    public class HostServiceStub
    {
        private readonly TcpListener _listener;
        private readonly string _instrumentPort;
        private static readonly byte[] NoReply = new byte[0];
        private readonly PacketEncoder _encoder = new PacketEncoder(4);

        private readonly List<UserInfo> _users = new List<UserInfo>();
        private readonly List<UserPermission> _permissions = new List<UserPermission>();
        private readonly Dictionary<int, byte[]> _experiments = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, byte[]> _templates = new Dictionary<int, byte[]>();
        private int _lastId;
        private int _lastExperimentId;
        private byte[] _runningExperiment;

        public HostServiceStub(int port, string instrumentPort)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _instrumentPort = instrumentPort;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                using (TcpClient client = _listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    PacketDecoder decoder = new PacketDecoder(LogManager.GetCurrentClassLogger(), 4);
                    decoder.SetPacketReceivedAction(packet =>
                    {
                        Packet reply = this.Answer(packet);
                        if (reply == null) return;
                        byte[] frame = _encoder.Encode(reply);
                        stream.Write(frame, 0, frame.Length);
                    });
                    byte[] buffer = new byte[4096];
                    try
                    {
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            for (int i = 0; i < count; i++)
                                decoder.Write(new byte[] { buffer[i] });
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The reply to a request, under the request's command; null when none is sent, and an
        /// error notice '9' naming the command when it is unknown.
        /// </summary>
        private Packet Answer(Packet request)
        {
            byte[] body = this.AnswerBody(request);
            if (body == null) return new Packet('9', new byte[] { (byte)request.Command });
            if (body == NoReply) return null;
            return new Packet(request.Command, body);
        }

        private byte[] AnswerBody(Packet request)
        {
            char command = request.Command;
            byte[] payload = request.Body.Skip(2).ToArray();
            string key = command + (command >= '0' && command <= '3' && request.Body.Length > 0 ? ((char)request.Body[0]).ToString() : "");
            switch (key)
            {
                case "0a": return SerializationHelper.Serialize(new UserLoginResult());
                case "0b": return SerializationHelper.Serialize(new ChangePasswordResults());
                case "0c": return SerializationHelper.Serialize(_users);
                case "0d":
                    _users.Add(SerializationHelper.Deserialize<UserInfo>(payload));
                    return BitConverter.GetBytes(1);
                case "0e":
                    int index = BitConverter.ToInt32(payload, 0);
                    if (index < 0 || index >= _users.Count) return BitConverter.GetBytes(0);
                    _users.RemoveAt(index);
                    return BitConverter.GetBytes(1);
                case "0f": return BitConverter.GetBytes(1);
                case "0g": return new byte[0];
                case "1c":
                    _permissions.Add(SerializationHelper.Deserialize<UserPermission>(payload));
                    return BitConverter.GetBytes(1);
                case "1a": return SerializationHelper.Serialize(_permissions.Select((x, i) => "permission " + i).ToList());
                case "1b":
                    _permissions.Clear();
                    return BitConverter.GetBytes(1);
                case "2d":
                    _lastExperimentId = ++_lastId;
                    _experiments[_lastId] = payload;
                    return BitConverter.GetBytes(_lastId);
                case "2a": return SerializationHelper.Serialize(_experiments.Keys.Select(x => new ExperFileInfo()).ToList());
                case "2c": return Kept(_experiments, BitConverter.ToInt32(payload, 0));
                case "2b":
                case "2f":
                case "2g":
                    return Drop(_experiments, new List<int> { BitConverter.ToInt32(payload, 0) }, key == "2g");
                case "2e": return Drop(_experiments, SerializationHelper.Deserialize<List<int>>(payload), true);
                case "2h": return NoReply;
                case "3e":
                    _templates[++_lastId] = payload.Skip(4 + BitConverter.ToInt32(payload, 0)).ToArray();
                    return BitConverter.GetBytes(_lastId);
                case "3d":
                    _templates[++_lastId] = new byte[0];
                    return BitConverter.GetBytes(_lastId);
                case "3a": return SerializationHelper.Serialize(_templates.Keys.Select(x => new TemplateInfo()).ToList());
                case "3b": return Kept(_templates, BitConverter.ToInt32(payload, 0));
                case "3c": return Drop(_templates, new List<int> { BitConverter.ToInt32(payload, 0) }, true);
                case "7":
                    Dictionary<string, InstrumentState> instruments = new Dictionary<string, InstrumentState>();
                    instruments[_instrumentPort] = new InstrumentState();
                    return SerializationHelper.Serialize(instruments);
                case "g":
                case "6":
                    return SerializationHelper.Serialize(new InstrumentState());
                case "F": return SerializationHelper.Serialize(default(InstrumentFaltType));
                case "4": return NoReply;
                case "5":
                    _runningExperiment = Kept(_experiments, _lastExperimentId);
                    return NoReply;
                case "D": return _runningExperiment != null && _runningExperiment.Length > 0 ? _runningExperiment : new byte[1];
                case "E": return SerializationHelper.Serialize(new int[8, 2]);
                case "G":
                case "x":
                    return new byte[2];
                case "8": return BitConverter.GetBytes(1);
                case "B": return SerializationHelper.Serialize(new UpperServiceInfo());
                case "C": return new byte[0];
                default:
                    return null;
            }
        }

        private static byte[] Kept(Dictionary<int, byte[]> store, int id)
        {
            byte[] kept;
            return store.TryGetValue(id, out kept) ? kept : new byte[0];
        }

        private static byte[] Drop(Dictionary<int, byte[]> store, List<int> ids, bool remove)
        {
            if (!ids.All(store.ContainsKey)) return BitConverter.GetBytes(0);
            if (remove) ids.ForEach(x => store.Remove(x));
            return BitConverter.GetBytes(1);
        }
    }
}
