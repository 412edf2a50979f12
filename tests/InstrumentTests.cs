/*
 * Drives instrument protocols over FarEnd.Serial and also calls PacketParser directly. Instrument
 * sets InstFeature on the connection, which picks body layouts by plate type and version, and by
 * default answers every request with two zero bytes. Tests assert the command chars in request
 * order, exact body bytes, how live packets from the instrument are acknowledged and parsed, and
 * that bad arguments throw. Many layouts split a scaled number into value / 100 and value % 100,
 * e.g. 95.0 → 950 tenths → 9, 50.
 */
using System;
using System.Linq;
using System.Text;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models;
using Xunit;

namespace Qualero.LineGene.Communications.Tests
{
    /// <summary>
    /// The instrument on the serial link: running, live data, settings and calibration.
    /// </summary>
    public class InstrumentTests
    {
        /// <summary>
        /// The two features differ only in Version; version 2 selects the older body layouts below,
        /// 4 the newer ones.
        /// </summary>
        private static readonly InstrumentFeature OldPt96 = new InstrumentFeature() { PlateType = PlateType.Pt96, Version = 2 };
        private static readonly InstrumentFeature V4Pt96 = new InstrumentFeature() { PlateType = PlateType.Pt96, Version = 4 };

        /// <summary>
        /// Bare IRunStage01 so SendRunStageProtocol can be fed stages directly.
        /// </summary>
        private class RunStage : IRunStage01
        {
            public int CycleCount { get; set; }
            public RunMode RunMode { get; set; }
            public byte StageIndex { get; set; }
            public RunStepCollection Steps { get; set; }
        }

        private static FarEnd Instrument(InstrumentFeature feature)
        {
            FarEnd far = FarEnd.Serial();
            far.Connection.InstFeature = feature;
            // Two zero bytes is the default reply; tests that need other answer lengths replace
            // Answer.
            far.Answer = p => new byte[2];
            return far;
        }

        private static Experiment SampledExperiment(params byte[] channels)
        {
            Experiment experiment = new Experiment();
            experiment.SamplingChannels.AddRange(channels);
            return experiment;
        }

        [Fact]
        public void ProgramsAndRunsTheInstrument()
        {
            using (FarEnd far = Instrument(OldPt96))
            {
                far.Execute<SendLightProtocol>(p => p.Experiment = SampledExperiment(1));
                far.Execute<SendRunStageProtocol>(p => p.RunStage = new RunStage() { StageIndex = 1, CycleCount = 40, Steps = new RunStepCollection() { new RunStep() { TargetTemp = 95 } } });
                far.Execute<SendDryProtocol>(p => { });
                far.Execute<StartRunProtocol>(p => { });
                far.Execute<SkipCurrentRunStageProtocol>(p => { });
                far.Execute<PlusAndMinusCycleProtocol>(p => p.IsPlusCycle = true);
                far.Execute<StopRunProtocol>(p => { });
                // i light, f run stage, e dry, r start, j skip stage, z plus/minus cycle, s stop.
                Assert.Equal("iferjzs", new string(Enumerable.Range(0, 7).Select(i => far.Request(i).Command).ToArray()));
                // Stage index 1, 40 cycles, one step, a 0, then 95.0 as 9, 50.
                Assert.Equal(new byte[] { 1, 40, 1, 0, 9, 50 }, far.Request(1).Body.Take(6));
                // IsPlusCycle true goes out as 0, 1; stop goes out as ASCII "00".
                Assert.Equal(new byte[] { 0, 1 }, far.Request(5).Body);
                Assert.Equal("00", Encoding.ASCII.GetString(far.Request(6).Body));
            }
        }

        [Fact]
        public void LiveRunDataIsQueuedAndAcknowledged()
        {
            using (FarEnd far = Instrument(V4Pt96))
            {
                // No answers: the test pushes packets from the far end and reads what the library
                // sends back on its own.
                far.Answer = null;
                PacketSerializer runtime = new PacketSerializer();
                // Temperatures in tenths: 950, 951, 952 read as 95, 95.1, 95.2, but the cover
                // value 105 reads as 105 unscaled.
                runtime.WriteUInt16s(new ushort[] { 950, 951, 952, 105 }, 4);
                // Stage 1, step 2, cycle byte 3 (parsed as cycle 2), then 0, 1, 5 as hours,
                // minutes, seconds = 65 s, target 9, 50 = 95, cycle count 0, 40, and Temp4 to
                // Temp6 as 0.1, 0.2, 0.3.
                runtime.WriteBytes(new byte[] { 1, 2, 3, 0, 1, 5, 9, 50, 0, 40, 0, 1, 0, 2, 0, 3 });
                far.Send(new Packet('t', runtime.GetSerializedData()));
                // 5 head bytes + 96 wells × 3 values × 2 bytes + 4 tail bytes = 585, the exact
                // version-4 Pt96 size.
                far.Send(new Packet('l', new byte[] { 1, 3, 2, 6, 0 }.Concat(new byte[580]).ToArray()));
                far.Send(new Packet('o', new byte[] { 7, 8 }));
                far.Send(new Packet('v', new byte[48]));
                far.Send(new Packet('d', new byte[] { 0, 1 }));

                // Acknowledgements are sorted by command before comparing. Each reuses the
                // packet's command: 'l' echoes its third byte 2, 'o' its first byte 7, 'd' and 'v'
                // send ASCII "00"; 't' gets none, which is why only four requests are read.
                string acks = string.Join(" ", Enumerable.Range(0, 4).Select(i => far.Request(i)).OrderBy(x => x.Command).Select(x => x.Command + ":" + string.Join(",", x.Body)));
                Assert.Equal("d:48,48 l:2 o:7 v:48,48", acks);
                Packet[] queued = far.Connection.ReadReceivedPackets(x => true).ToArray();
                // All five packets stay queued in arrival order, acknowledged or not.
                Assert.Equal("tlovd", new string(queued.Select(x => x.Command).ToArray()));

                RuntimeInfo info = PacketParser.ParseRuntimeInfo(queued[0], V4Pt96);
                Assert.Equal(new double[] { 95, 95.1, 95.2, 105, 95, 0.1, 0.2, 0.3 }, new[] { info.LeftTemp, info.MiddleTemp, info.RightTemp, info.CoverTemp, info.TargetTemp, info.Temp4, info.Temp5, info.Temp6 });
                Assert.Equal(new[] { 1, 2, 2, 65, 40 }, new[] { info.RunStage, info.RunStep, info.RunCycle, info.RunStepLeaveSeconds, info.CycleCount });
                FluorescenceInfo flr = PacketParser.ParseFluorescence(queued[1], V4Pt96);
                Assert.Equal(new[] { 1, 2, 2 }, new[] { flr.Stage, flr.Cycle, flr.Channel });
                Assert.Equal(7, (int)PacketParser.ParseInstrumentFalt(queued[2]));
                Assert.Equal(new int[8, 2], PacketParser.ParseOriginInfo(queued[3]));
                Assert.Equal((char)1, PacketParser.ParseDryOrRunEnd(queued[4]));
            }
        }

        [Fact]
        public void SettingsAreSentAndReadBack()
        {
            using (FarEnd far = Instrument(OldPt96))
            {
                // 'n' gets a seven-byte serial answer, 'p' four bytes, 'M' and 'K' one byte, the
                // rest two.
                far.Answer = p => p.Command == 'n' ? Encoding.ASCII.GetBytes("0QL1234") : p.Command == 'p' ? new byte[] { 1, 2, 3, 4 } : "MK".IndexOf(p.Command) >= 0 ? new byte[] { 1 } : new byte[2];
                far.Execute<SetAlarmModeProtocol>(p => { p.IsAlarmEnabled = true; p.AlarmSeconds = 30; });
                far.Execute<SetCoverTempOrTubeVolumeProtocol>(p => { p.CoverTemp = 105.9; p.IsCoverEnabled = true; p.TubeVolume = 25; });
                Assert.Equal(new byte[] { 1 }, far.Execute<OpenOrCloseCoverProtocol>(p => { }).IsOpen);
                Assert.Equal(new byte[] { 1 }, far.Execute<GetCoverStatus>(p => { }).isOpen);
                // The serial goes out as a leading '0' plus its six chars, and the read drops that
                // leading byte from the seven-byte answer.
                far.Execute<SetSerialNoProtocol>(p => p.SerialNo = "QL1234");
                Assert.Equal("QL1234", far.Execute<ReadSerialNoProtocol>(p => { }).SerialNo);
                Assert.Equal(147064, far.Execute<ReadRunTimeProtocol>(p => { }).RunMinutes);
                // The same 'p' command serves both the run-time read and the raw run-time data
                // read.
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, far.Execute<ReadRunTimeDataProtocol>(p => { }).RunMinutesData);
                far.Execute<ClearRunTimeProtocol>(p => { });

                // k alarm, w cover/volume, M open/close, K status, A set serial, n read serial, p
                // twice, h clear.
                Assert.Equal("kwMKAnpph", new string(Enumerable.Range(0, 9).Select(i => far.Request(i).Command).ToArray()));
                Assert.Equal(new byte[] { 1, 30 }, far.Request(0).Body);
                Assert.Equal(new byte[] { 1, 5, 1, 0, 25 }, far.Request(1).Body);
                Assert.Equal("0QL1234", Encoding.ASCII.GetString(far.Request(4).Body));

                far.Answer = p => new byte[5];
                // A five-byte answer fits neither accepted serial-answer length, 7 or 10, so the
                // read throws; the run-time read rejects it too.
                CommWrongResponseException error = Assert.Throws<CommWrongResponseException>(() => far.Execute<ReadSerialNoProtocol>(p => { }));
                Assert.Contains("expected:7 or 10, actual:5", error.Message);
                Assert.Throws<CommWrongResponseException>(() => far.Execute<ReadRunTimeProtocol>(p => { }));
            }
        }

        [Fact]
        public void CalibrationIsSentAndReadBack()
        {
            using (FarEnd far = Instrument(OldPt96))
            {
                byte[] pmt = null;
                // Keeps the 'x' body and echoes it on 'y', so what SetPMTInfo writes is what
                // ReadPMTInfo and ReadPMTData read back; 'q' gets one byte.
                far.Answer = p => { if (p.Command == 'x') pmt = p.Body; return p.Command == 'y' ? pmt : new byte[p.Command == 'q' ? 1 : 2]; };
                // Selecting channels 0, 2 and 5 sends 0x05, 0x02: one bit per channel, four
                // channels to a byte.
                far.Execute<AdjustXAxisProtocol>(p => p.ChannelSelected = new[] { true, false, true, false, false, true, false, false });
                far.Execute<AdjustYAxisProtocol>(p => { });
                // 26 rows × 8 values × 2 bytes = 416; the last value, 100 + 25 = 125, ends the
                // body as 1, 25.
                far.Execute<SendBaselineProtocol>(p => p.Baselines = Enumerable.Range(0, 26).Select(j => new ushort[] { 1, 2, 3, 4, 5, 6, 7, (ushort)(100 + j) }).ToArray());
                far.Execute<SetChannelGainProtocol>(p => p.Gains = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                // 1234 is sent as 12, 34 at the start of the body.
                far.Execute<SetChannelCoffProtocol>(p => p.coff = new ushort[] { 1234, 0, 0, 0, 0, 0, 0, 1 });
                far.Execute<SetChannelCoffUpperProtocol>(p => p.body = new byte[] { 9 });
                far.Execute<SetPMTInfoUpperProtocol>(p => p.body = new byte[] { 8 });
                PMTInfoCollection detectors = new PMTInfoCollection() { new PMTInfo() { SerialNo = "PMT-A", Sensitivity = 12.34 }, new PMTInfo() { SerialNo = "PMT-B", Sensitivity = 101.5 } };
                far.Execute<SetPMTInfoProtocol>(p => p.PMTInfo = detectors);
                PMTInfoCollection read = far.Execute<ReadPMTInfoProtocol>(p => { }).PMTInfo;
                // 22 bytes is the length of the echoed SetPMTInfo body: two eight-byte serials
                // plus six bytes of sensitivities.
                Assert.Equal(22, far.Execute<ReadPMTDataProtocol>(p => { }).PMTData.Length);

                // u X axis, q Y axis, m baseline, b gain, G coefficients twice, x PMT info twice,
                // y for both reads.
                Assert.Equal("uqmbGGxxyy", new string(Enumerable.Range(0, 10).Select(i => far.Request(i).Command).ToArray()));
                Assert.Equal(new byte[] { 0x05, 0x02, 0, 0 }, far.Request(0).Body);
                Assert.Equal(416, far.Request(2).Body.Length);
                Assert.Equal(new byte[] { 1, 25 }, far.Request(2).Body.Skip(414));
                Assert.Equal(new byte[] { 12, 34, 0, 0 }, far.Request(4).Body.Take(4));
                Assert.Equal(new byte[] { 9 }, far.Request(5).Body);
                // Each serial is padded with NULs to eight bytes; sensitivities go as three bytes
                // of hundredths: 12.34 → 1234 → 0, 12, 34 and 101.5 → 10150 → 1, 1, 50.
                Assert.Equal(Encoding.ASCII.GetBytes("PMT-A\0\0\0PMT-B\0\0\0").Concat(new byte[] { 0, 12, 34, 1, 1, 50 }), far.Request(7).Body);
                Assert.Equal(new[] { "PMT-A", "PMT-B" }, read.Select(x => x.SerialNo));
                Assert.Equal(new[] { 12.34, 101.5 }, read.Select(x => x.Sensitivity));
            }
        }

        [Fact]
        public void BadSettingsThrowBeforeAnythingIsSent()
        {
            // Never opened, so each case below must fail on its arguments alone with an
            // ArgumentException or a type derived from it.
            SerialConnection closed = new SerialConnection();
            closed.InstFeature = OldPt96;
            // Default alarm settings, a five-char serial, cover 111, volume 1000, seven gains, a
            // baseline row of seven, seven channel flags, a default PMTInfo, and an empty
            // collection for Pt48.
            Action[] bad = new Action[]
            {
                () => closed.CreateProtocol<SetAlarmModeProtocol>().Execute(),
                () => { var p = closed.CreateProtocol<SetSerialNoProtocol>(); p.SerialNo = "12345"; p.Execute(); },
                () => { var p = closed.CreateProtocol<SetCoverTempOrTubeVolumeProtocol>(); p.CoverTemp = 111; p.Execute(); },
                () => { var p = closed.CreateProtocol<SetCoverTempOrTubeVolumeProtocol>(); p.TubeVolume = 1000; p.Execute(); },
                () => { var p = closed.CreateProtocol<SetChannelGainProtocol>(); p.Gains = new byte[7]; p.Execute(); },
                () => { var p = closed.CreateProtocol<SendBaselineProtocol>(); p.Baselines = new ushort[26][]; p.Baselines[0] = new ushort[7]; p.Execute(); },
                () => { var p = closed.CreateProtocol<AdjustXAxisProtocol>(); p.ChannelSelected = new bool[7]; p.Execute(); },
                () => { var p = closed.CreateProtocol<SetPMTInfoProtocol>(); p.PMTInfo = new PMTInfoCollection() { new PMTInfo() }; p.Execute(); },
                () => { var p = closed.CreateProtocol<SetPMTInfoProtocol>(); p.PlateType = PlateType.Pt48; p.PMTInfo = new PMTInfoCollection(); p.Execute(); },
            };
            foreach (Action action in bad)
                Assert.ThrowsAny<ArgumentException>(action);
        }

        [Fact]
        public void RunStageLayoutFollowsTheInstrument()
        {
            using (FarEnd far = Instrument(OldPt96))
            {
                // HoldingSeconds 3725 is 1 h 2 min 5 s and shows up as 1, 2, 5; LadderTemps has
                // one null slot.
                RunStep first = new RunStep() { TargetTemp = 95, RampRate = 1.5, HoldingSeconds = 3725, GradTemp = 2.5, LadderSet = -2, LadderTemps = new double?[] { 0.5, -0.5, 1, null, 2 } };
                RunStage stage = new RunStage() { StageIndex = 2, CycleCount = 40, Steps = new RunStepCollection() { first, new RunStep() { TargetTemp = 60, RampRate = 3.5 } } };
                far.Execute<SendRunStageProtocol>(p => p.RunStage = stage);
                // Changing InstFeature on the open connection switches the layout of the next
                // request.
                far.Connection.InstFeature = new InstrumentFeature() { PlateType = PlateType.Pt48, Version = 4 };
                far.Execute<SendRunStageProtocol>(p => { p.RunStage = stage; p.IsTubeMode = true; });
                far.Connection.InstFeature = V4Pt96;
                far.Execute<SendRunStageProtocol>(p => p.RunStage = stage);

                byte[] old = far.Request(0).Body;
                Assert.Equal(244, old.Length);
                // Stage 2, 40 cycles, two steps, 0, then targets 95 → 9, 50 and 60 → 6, 0.
                Assert.Equal(new byte[] { 2, 40, 2, 0, 9, 50, 6, 0 }, old.Take(8));
                // Byte 44 is 2 in the old layout and 0 in both newer ones.
                Assert.Equal(2, old[44]);
                // Ramp rates take one byte per step in tenths: 1.5 → 15, 3.5 → 35.
                Assert.Equal(new byte[] { 15, 35 }, old.Skip(64).Take(2));
                Assert.Equal(new byte[] { 1, 2, 5 }, old.Skip(84).Take(3));

                byte[] pt48 = far.Request(1).Body;
                // The Pt48 version-4 body adds 80 bytes and a final tube-mode byte, here 1.
                Assert.Equal(244 + 80 + 1, pt48.Length);
                Assert.Equal(0, pt48[44]);
                // Signed values go as a sign char then tenths: GradTemp 2.5 → '+', 25 and
                // LadderSet -2 → '-', 20; the second step's zeros follow, and unused space stays
                // 0.
                Assert.Equal(new byte[] { (byte)'+', 25, (byte)'-', 20, (byte)'+', 0, (byte)'+', 0, 0, 0 }, pt48.Skip(244).Take(10));
                Assert.Equal(1, pt48[324]);

                byte[] v4 = far.Request(2).Body;
                // Pt96 version 4 adds 20 × 5 × 2 = 200 bytes: five ladder temperatures per step,
                // two bytes each.
                Assert.Equal(244 + 20 * 5 * 2 + 1, v4.Length);
                // 0.5, -0.5, 1, null, 2 become '+' 5, '-' 5, '+' 10, '+' 0, '+' 20, so null is
                // sent as '+', 0; the second step then starts with '+', 0.
                Assert.Equal(new byte[] { (byte)'+', 5, (byte)'-', 5, (byte)'+', 10, (byte)'+', 0, (byte)'+', 20, (byte)'+', 0 }, v4.Skip(244).Take(12));
                // The last byte is the tube-mode flag, unset here.
                Assert.Equal(0, v4[444]);
            }
        }

        [Fact]
        public void RampRatesAreCappedOnFastMachinesAndScaledForScanSteps()
        {
            using (FarEnd far = Instrument(new InstrumentFeature() { PlateType = PlateType.Pt16, Version = 4 }))
            {
                // Step one ramps at 3.5; step two is a 0.05 scan step. The stage is shared and
                // changed in place further down.
                RunStage stage = new RunStage() { Steps = new RunStepCollection() { new RunStep() { RampRate = 3.5 }, new RunStep() { RampRate = 0.05, IsScan = true } } };
                far.Execute<SendRunStageProtocol>(p => p.RunStage = stage);
                far.Execute<SendRunStageProtocol>(p => { p.RunStage = stage; p.IsFastMode = true; });
                stage.RunMode = RunMode.Scan;
                far.Execute<SendRunStageProtocol>(p => p.RunStage = stage);
                // Without IsFastMode the 3.5 ramp is cut to 2.0 (20), and 0.05 in tenths comes out
                // 0.
                Assert.Equal(new byte[] { 20, 0 }, far.Request(0).Body.Skip(64).Take(2));
                // IsFastMode keeps the ramp at 35.
                Assert.Equal(new byte[] { 35, 0 }, far.Request(1).Body.Skip(64).Take(2));
                // With RunMode.Scan the scan step's rate goes in hundredths: 0.05 → 5.
                Assert.Equal(new byte[] { 35, 5 }, far.Request(2).Body.Skip(64).Take(2));
            }
        }

        [Fact]
        public void LightSettingsCarryChannelMasksScanLinesAndGainsByInstrument()
        {
            using (FarEnd far = Instrument(V4Pt96))
            {
                // Sampling channels 1, 3 and 6 yield the same 0x05, 0x02 mask as channels 0, 2 and
                // 5 in the calibration test.
                Experiment experiment = SampledExperiment(1, 3, 6);
                experiment.ScanMethod.ScanLines.AddRange(new[] { 0, 5 });
                experiment.Calibration.Gain.Gains = new[] { 1, 2, 3, 4, 5, 6, 7, 8 };
                GainSetting gains = new GainSetting() { BaselineStartCycleGain = 11, CrosstalkStartCycleGain = 12, AddGainValuePer3Cycle = 13 };
                far.Execute<SendLightProtocol>(p => { p.Experiment = experiment; p.GainSetting = gains; p.RealGainType = GainType.Auto; });
                far.Connection.InstFeature = OldPt96;
                far.Execute<SendLightProtocol>(p => { p.Experiment = experiment; p.PlateType = PlateType.Pt48; });

                byte[] v4 = far.Request(0).Body;
                // The version-4 light body starts with the eight experiment gains.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 90 }, v4.Take(10));
                Assert.Equal(new byte[] { 0x05, 0x02, 1, 0x01, 0x02, 11, 12, 13 }, v4.Skip(25));
                // The older Pt48 body ends with the channel mask, with no gains or scan lines
                // after it.
                Assert.Equal(new byte[] { 90, 0x05, 0x02 }, far.Request(1).Body.Skip(24));
            }
        }

        [Fact]
        public void PacketParserReadsEachBodyLayout()
        {
            PacketSerializer runtime = new PacketSerializer();
            runtime.WriteUInt16s(new ushort[] { 372, 0, 0, 105 }, 4);
            runtime.WriteBytes(new byte[] { 1, 2, 1, 1, 2, 3 });
            runtime.WriteUInt16(950);
            runtime.WriteBytes(new byte[] { 2, 40 });
            runtime.WriteUInt16s(new ushort[] { 1, 2, 3 }, 3);
            byte[] body = runtime.GetSerializedData();
            InstrumentFeature v3 = new InstrumentFeature() { PlateType = PlateType.Pt96, Version = 3 };
            // 18 bytes is four UInt16 temperatures, six bytes, a UInt16 target and two bytes; the
            // old layout reads the last pair as cover state 2 and cycle count 40.
            RuntimeInfo info = PacketParser.ParseRuntimeInfo(new Packet('t', body.Take(18).ToArray()), OldPt96);
            Assert.Equal(new double[] { 37.2, 95, 0 }, new[] { info.LeftTemp, info.TargetTemp, info.Temp4 });
            // Cycle byte 1 reads as cycle 0, and 1, 2, 3 as 3723 s.
            Assert.Equal(new[] { 0, 3723, 2, 40 }, new[] { info.RunCycle, info.RunStepLeaveSeconds, (int)info.CoverState, info.CycleCount });
            // Version 3 needs 20 bytes: one more UInt16, read as Temp4 0.1, while Temp5 stays 0.
            info = PacketParser.ParseRuntimeInfo(new Packet('t', body.Take(20).ToArray()), v3);
            Assert.Equal(new double[] { 0.1, 0 }, new[] { info.Temp4, info.Temp5 });
            // 22 bytes is too short for version 4, whose runtime body in the live-data test is 24.
            Assert.Throws<CommWrongResponseException>(() => PacketParser.ParseRuntimeInfo(new Packet('t', new byte[22]), V4Pt96));

            byte[] head = new byte[] { 1, 3, 2, 6, 5 };
            byte[] wells = Enumerable.Range(0, 96 * 3).SelectMany(x => new byte[] { 0, (byte)x }).ToArray();
            // Each of the 96 wells gets three values; well 1 holds 3, 4, 5 and the rest of its 11
            // slots stay 0.
            FluorescenceInfo flr = PacketParser.ParseFluorescence(new Packet('l', head.Concat(wells).Concat(new byte[] { 9, 1, 3, 7 }).ToArray()), V4Pt96);
            // The tail 9, 1, 3, 7 gives gain 9, k 1 and a channel temperature of 30.7 from 3, 7,
            // while 6, 5 in the head gives 60.5.
            Assert.Equal(new[] { 1, 2, 2, 9, 1 }, new[] { flr.Stage, flr.Cycle, flr.Channel, flr.Gain, flr.k });
            Assert.Equal(new ushort[] { 3, 4, 5, 0, 0, 0, 0, 0, 0, 0, 0 }, flr.Flrs[1]);
            Assert.Equal(new double[] { 60.5, 30.7 }, new[] { flr.Temp, flr.ChannelTemp });
            flr = PacketParser.ParseFluorescence(new Packet('l', head.Concat(wells).Concat(new byte[] { 9, 1, 3, 7, 5 }).ToArray()), V4Pt96);
            // One more tail byte changes the channel temperature to 307.05.
            Assert.Equal(307.05, flr.ChannelTemp, 6);
            // 584 bytes is one short of the 585 that version-4 Pt96 needs.
            Assert.Throws<CommWrongResponseException>(() => PacketParser.ParseFluorescence(new Packet('l', new byte[584]), V4Pt96));

            InstrumentFeature pt48 = new InstrumentFeature() { PlateType = PlateType.Pt48, Version = 2 };
            byte[] wells48 = Enumerable.Range(0, 48 * 11).SelectMany(x => new byte[] { 0, (byte)x }).ToArray();
            // The Pt48 version-2 layout has 11 values per well and one tail byte: 5 + 1056 + 1 =
            // 1062 bytes, and 1063 is rejected.
            flr = PacketParser.ParseFluorescence(new Packet('l', head.Concat(wells48).Concat(new byte[] { 9 }).ToArray()), pt48);
            Assert.Equal(48, flr.Flrs.Length);
            Assert.Equal(Enumerable.Range(11, 11).Select(x => (ushort)x), flr.Flrs[1]);
            // With no tail temperature, ChannelTemp takes the head temperature.
            Assert.Equal(new double[] { 60.5, 60.5 }, new[] { flr.Temp, flr.ChannelTemp });
            Assert.Throws<CommWrongResponseException>(() => PacketParser.ParseFluorescence(new Packet('l', new byte[1063]), pt48));

            // Eight groups of six bytes, 48 in all as in the live 'v' packet; each value is three
            // two-digit bytes: 1, 2, 3 → 10203 and 0, 0, 9 → 9.
            int[,] origin = PacketParser.ParseOriginInfo(new Packet('v', Enumerable.Repeat(new byte[] { 1, 2, 3, 0, 0, 9 }, 8).SelectMany(x => x).ToArray()));
            Assert.Equal(new[] { 10203, 9 }, new[] { origin[7, 0], origin[7, 1] });
            // A three-byte 'd' body throws, where the two-byte body in the live-data test parsed.
            Assert.Throws<CommWrongResponseException>(() => PacketParser.ParseDryOrRunEnd(new Packet('d', new byte[3])));
        }
    }
}
