/*
 * Walks one instrument through a run over a serial link, then exercises a host service over TCP,
 * printing each result to the console. On the serial side it connects, records the plate type and
 * version into InstFeature, and writes a serial number and reads it back. It then sends light and
 * gain settings and one three-cycle stage, starts the run, and polls received packets until a
 * run-end packet arrives. On the TCP side it logs in, adds and lists users, uploads a template and
 * downloads it again by the returned id, then lists the available instruments. Each protocol is
 * created from the open connection, given its inputs and executed before its results are read.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models;

namespace Example
{
    /// <summary>
    /// What the instrument software does: runs the instrument over the serial link, then works
    /// with the host service over TCP. Usage: Example serial-port-path tcp-port
    /// </summary>
    public class Program
    {
        /// <summary>
        /// A run stage, handed to SendRunStageProtocol as the library's caller does.
        /// </summary>
        private class RunStage : IRunStage01
        {
            public int CycleCount { get; set; }
            public RunMode RunMode { get; set; }
            public byte StageIndex { get; set; }
            public RunStepCollection Steps { get; set; }
        }

        /// <summary>
        /// args[0] is the serial device path and args[1] the TCP port. The whole serial part runs
        /// before args[1] is read. With fewer arguments the missing one throws
        /// IndexOutOfRangeException, and a non-numeric port makes int.Parse throw FormatException.
        /// </summary>
        public static void Main(string[] args)
        {
            // ConnectionFactory.Connect with "serial" probes the ports that the OS lists; a
            // pseudo-terminal is not among them, so the link is opened on the given path.
            SerialConnection instrument = new SerialConnection();
            instrument.Open(InstrumentAddress.CreateSerialAddress(args[0]));
            ConnectProtocol connect = instrument.CreateProtocol<ConnectProtocol>();
            connect.Execute();
            // InstFeature must be set here, before any packet is parsed, because ParseRuntimeInfo
            // and ParseFluorescence below are given it.
            instrument.InstFeature = new InstrumentFeature() { PlateType = connect.PlateType, Version = connect.InstrumentVersion };
            Console.WriteLine("Connected: plate {0} wells, version {1}, {2} channels", connect.PlateType.WellCount, connect.InstrumentVersion, connect.ChannelCount);

            SetSerialNoProtocol setSerialNo = instrument.CreateProtocol<SetSerialNoProtocol>();
            setSerialNo.SerialNo = "QL1234";
            setSerialNo.Execute();
            ReadSerialNoProtocol readSerialNo = instrument.CreateProtocol<ReadSerialNoProtocol>();
            readSerialNo.Execute();
            Console.WriteLine("Serial number: {0}", readSerialNo.SerialNo);

            Experiment experiment = new Experiment();
            // There are eight gains, one per channel: the first four are set to 10 and the rest to
            // 0.
            experiment.Calibration.Gain.Gains = new int[] { 10, 10, 10, 10, 0, 0, 0, 0 };
            experiment.ScanMethod.IsScanAll = true;
            // Channel numbers start at 1, so this samples the first two channels.
            experiment.SamplingChannels.AddRange(new byte[] { 1, 2 });
            SendLightProtocol light = instrument.CreateProtocol<SendLightProtocol>();
            light.Experiment = experiment;
            light.GainSetting = experiment.Calibration.Gain;
            light.Execute();

            RunStepCollection steps = new RunStepCollection();
            // Two steps: 95 degrees held for 10 seconds, then 60 degrees held for 30 seconds with
            // a scan. Both ramp at rate 2.
            steps.Add(new RunStep() { TargetTemp = 95, RampRate = 2, HoldingSeconds = 10 });
            steps.Add(new RunStep() { TargetTemp = 60, RampRate = 2, HoldingSeconds = 30, IsScan = true });
            SendRunStageProtocol stage = instrument.CreateProtocol<SendRunStageProtocol>();
            // The stage is numbered 1 and repeats its two steps for 3 cycles in Qpcr mode.
            stage.RunStage = new RunStage() { StageIndex = 1, CycleCount = 3, RunMode = RunMode.Qpcr, Steps = steps };
            stage.Execute();
            instrument.CreateProtocol<StartRunProtocol>().Execute();

            // A run-end packet must arrive within 60 seconds of this point, or TimeoutException
            // ends Main. The deadline is checked before each 100 ms sleep.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            bool ended = false;
            while (!ended)
            {
                if (DateTime.Now > deadline) throw new TimeoutException("The run did not end.");
                Thread.Sleep(100);
                // The filter keeps only the commands 't', 'l' and 'd', so the final else branch
                // handles 'd' alone.
                foreach (Packet packet in instrument.ReadReceivedPackets(x => "tld".IndexOf(x.Command) >= 0))
                {
                    if (packet.Command == 't')
                    {
                        RuntimeInfo info = PacketParser.ParseRuntimeInfo(packet, instrument.InstFeature);
                        // The cycle is printed one higher than parsed, so a RunCycle of 0 shows as
                        // cycle 1 of CycleCount.
                        Console.WriteLine("Runtime: stage {0}, step {1}, cycle {2}/{3}, target {4}", info.RunStage, info.RunStep, info.RunCycle + 1, info.CycleCount, info.TargetTemp);
                    }
                    else if (packet.Command == 'l')
                    {
                        FluorescenceInfo info = PacketParser.ParseFluorescence(packet, instrument.InstFeature);
                        // Flrs[0][0] is the first value of the first array, printed under the
                        // label well A1.
                        Console.WriteLine("Fluorescence: cycle {0}, channel {1}, well A1 {2}", info.Cycle + 1, info.Channel, info.Flrs[0][0]);
                    }
                    else
                    {
                        Console.WriteLine("Run ended: {0}", (int)PacketParser.ParseDryOrRunEnd(packet));
                        // Setting ended only stops the while loop, so any packets after 'd' in the
                        // same batch are still printed.
                        ended = true;
                    }
                }
            }
            instrument.Close();

            // The address below carries no port field, so the port is placed in the static
            // TcpPortConfig.Tcp_Port before Connect.
            TcpPortConfig.Tcp_Port = int.Parse(args[1]);
            IConnection host = ConnectionFactory.Connect(new InstrumentAddress() { Address = "127.0.0.1", AddressType = "tcp" }, null);
            UserLoginProtocol login = host.CreateProtocol<UserLoginProtocol>();
            login.User = new UserInfo();
            login.WaitReply = true;
            login.Execute();
            // Prints True when a login result came back, and False when UserLoginResult is null.
            Console.WriteLine("Logged in: {0}", login.UserLoginResult != null);

            AddUserProtocol addUser = host.CreateProtocol<AddUserProtocol>();
            addUser.User = new UserInfo();
            addUser.WaitReply = true;
            addUser.Execute();
            UserQueryProtocol users = host.CreateProtocol<UserQueryProtocol>();
            users.WaitReply = true;
            users.Execute();
            Console.WriteLine("Add user: {0}; users: {1}", addUser.UserInfoResult, users.UserQueryResult.Count);

            byte[] file = Encoding.ASCII.GetBytes("template file");
            TemplateUploadProtocol upload = host.CreateProtocol<TemplateUploadProtocol>();
            upload.templateInfo = new TemplateInfo();
            upload.TemplateFileBinary = file;
            upload.WaitReply = true;
            upload.Execute();
            TemplateDownloadProtocol download = host.CreateProtocol<TemplateDownloadProtocol>();
            // The id returned by the upload selects the template to fetch. SequenceEqual then
            // compares the round trip byte for byte.
            download.TemplateId = upload.TemplateUploadResult;
            download.WaitReply = true;
            download.Execute();
            Console.WriteLine("Template {0} downloaded: \"{1}\", equal to upload: {2}", upload.TemplateUploadResult, Encoding.ASCII.GetString(download.TemplateDownloadResult), file.SequenceEqual(download.TemplateDownloadResult));

            GetAvailableInstrumentsProtocol instruments = host.CreateProtocol<GetAvailableInstrumentsProtocol>();
            instruments.WaitReply = true;
            instruments.Execute();
            // Only the keys of AvailableInstruments are printed, joined with ", ".
            Console.WriteLine("Available instruments: {0}", string.Join(", ", instruments.AvailableInstruments.Keys));
            host.Close();
        }
    }
}
