/*
 * Serializes one run stage of a thermal program into the fixed-layout packet described in the
 * header comment and sends it, requiring a two-byte reply. Most fields are per-step arrays written
 * against a maximum of 20 steps. Several fields change shape according to the run mode, the
 * fast-mode flag, and features of Connection.InstFeature such as 2014 type, 48-well plate,
 * continuous capture, ladder support and version. Every field is positional, so reordering or
 * resizing one shifts everything after it.
 */
using System;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;
using System.Linq;

namespace Qualero.LineGene.Communications.Protocols
{
    public class SendRunStageProtocol : BaseProtocol
    {
        public IRunStage01 RunStage { get; set; }
        public bool IsFastMode { get; set; }
        public bool IsTubeMode { get; set; }

        public SendRunStageProtocol()
            : base(ProtocolTypes.SendRunStage)
        {
        }

        protected override void ValidateInput()
        {
            if (this.RunStage == null)
                throw new ArgumentNullException("RunStage");
        }


        /// <summary>
        /// ValidateInput has already rejected a null RunStage; the request is built before anything
        /// is sent.
        /// </summary>
        protected override void ExecuteLogic()
        {
            Packet requestPacket = this.CreateRequestPacket();

            Packet replyPacket = this.Connection.SendThenWaitReply(requestPacket, 0);
            this.ValidatePacket(replyPacket, 2);
        }

        //参考
        //C# CASE520/RUN_STAGE_R.C 
        // 01H反应步骤设置
        //	反应步骤    1字节   1-9
        //	循环数      1字节   0-99
        //	步骤个数    1字节   1-20
        //	运行模式    1字节   0-1
        //	目标温度  M*x字节 0-120，增益
        //	温度类型  M*x字节 0独立，1缓降，2梯度
        //	升温速度  M*x字节 0.1-10度/秒，增益
        //	保温时间  M*x*3字节 时*10000+分*100+秒
        //	目标温度  M*x字节 保温阶段设置的目标温度。用于缓升，梯度头温度数据支持。增益
        //	保持温度  M*x字节 保持温度数据支持。增益
        //	荧光探测开始循环数 M*x字节 1-99，如果为0表示第一次使用当前探测组合值的荧光值。
        //	是否探测  M*x字节 0-1
        //	梯度温度探头1数据  x*1字节 实际温度值与界面显示温度值的差值，范围
        //	梯度温度探头2数据  x*1字节 实际温度值与界面显示温度值的差值，范围
        //				（-50，50）摄氏度 增加0.1倍
        //	是否管管模式  1字节
        //	40ummetric温度1数据 20*1字节 实际温度值与界面显示温度值的差值，范围（-50，50）摄氏度 增加0.1倍
        //	40ummetric温度2数据 20*1字节 实际温度值与界面显示温度值的差值，范围（-50，50）摄氏度 增加0.1倍
        //	gradientLadder温度1数据 20*1字节 实际温度值与界面显示温度值的差值，范围（-50，50）
        //				摄氏度 增加0.1倍
        //    gradientLadder温度2数据 20*1字节 实际温度值与界面显示温度值的差值，范围（-50，50）
        //				摄氏度 增加0.1倍

        private Packet CreateRequestPacket()
        {
            // The four header bytes come first. CycleCount, the step count and RunMode are
            // truncated to a byte each, and nothing here limits them to the documented ranges.
            PacketSerializer serializer = new PacketSerializer();
            serializer.WriteByte(this.RunStage.StageIndex);
            serializer.WriteByte((byte)this.RunStage.CycleCount);
            serializer.WriteByte((byte)this.RunStage.Steps.Count);
            serializer.WriteByte((byte)this.RunStage.RunMode);

            // Fixed slot count per step field; the hand-written loops below pad to this same count
            // of 20.
            int maxStepCount = 20;

            // Temperatures go out in tenths of a degree as UInt16, for example 95.0 becomes 950.
            serializer.WriteUInt16s(this.RunStage.Steps.Select(x => (ushort)(x.TargetTemp * 10)).ToArray(), maxStepCount, 0); //2014 机型放大
            // On 2014-type 48-well machines the gradient-type field is all zeros. Their gradient
            // and ladder values go into the signed block written further down instead.
            if (InstrumentFeatureHelper.Is2014MachineType(this.Connection.InstFeature) && this.Connection.InstFeature.PlateType.AreEqual(PlateType.Pt48))
            {
                serializer.WriteBytes(this.RunStage.Steps.Select(x => (byte)0).ToArray(), maxStepCount, 0);
            }
            else
            {
                serializer.WriteBytes(this.RunStage.Steps.Select(x => (byte)(x.GradTemp ?? 0)).ToArray(), maxStepCount, 0);
            }

            if (this.RunStage.RunMode == RunMode.Qpcr)
            {
                // Ramp rates are sent in tenths, for example 4.5 becomes 45. A fast-capable
                // machine that is not in fast mode caps them at byte 20 (2.0), so 4.0 is sent as
                // 20 while 1.5 stays 15.
                if (this.IsFastMode || !InstrumentFeatureHelper.IsFastMachine(this.Connection.InstFeature))
                {
                    serializer.WriteBytes(this.RunStage.Steps.Select(x => (byte)(x.RampRate * 10)).ToArray(), maxStepCount, 0);
                }
                else
                {
                    serializer.WriteBytes(this.RunStage.Steps.Select(x => x.RampRate > 2 ? (byte)20 : (byte)(x.RampRate * 10)).ToArray(), maxStepCount, 0);
                }
            }
            else if (this.RunStage.RunMode == RunMode.Scan)
            {
                // In scan mode a scanning step's rate is sent in hundredths, for example 0.05
                // becomes 5, while other steps use tenths.
                serializer.WriteBytes(this.RunStage.Steps.Select(x => x.IsScan ? (byte)(x.RampRate*100) : (byte)(x.RampRate * 10)).ToArray(), maxStepCount, 0);
            }
            else
            {
                serializer.WriteBytes(this.RunStage.Steps.Select(x => (byte)(x.RampRate * 10)).ToArray(), maxStepCount, 0);
            }

            // Packs seconds as hours*10000 + minutes*100 + seconds. For example, 3725 s gives
            // 1*10000 + 2*100 + 5 = 10205, written as a 24-bit value.
            int[] time = this.RunStage.Steps.Select(x => x.HoldingSeconds / 3600 * 10000 + x.HoldingSeconds % 3600 / 60 * 100 + x.HoldingSeconds % 60).ToArray();
            serializer.WriteUInt24s(time, maxStepCount, 0); //保温时间

            serializer.WriteUInt16s(this.RunStage.Steps.Select(x => (ushort)((x.ExtionTargetTemp ?? 0) * 10)).ToArray(), maxStepCount, 0);
            if (this.RunStage.RunMode == RunMode.Scan)
            {
                // On continuous-capture machines in scan mode, a single IsContinueScan step
                // replaces the whole step-temperature field with 20 zero bytes. Otherwise the
                // field holds StepTemp in tenths, as in the other branches.
                if (InstrumentFeatureHelper.IsContinueCaptureMachine(this.Connection.InstFeature))
                {

                    //如果是2合1机器，且至少有一步是连续扫描模式，那么所有步骤的的目标温度就清空，不需要再降逇了。
                    bool is2in1active = false;
                    foreach (var step in this.RunStage.Steps)
                    {
                        if (step.IsContinueScan)
                        {
                            is2in1active = true;
                        }
                    }

                    if (is2in1active)
                    {
                        for (int i = 0; i < maxStepCount; i++) serializer.WriteByte(0);
                    }
                    else
                    {
                        var stepTemps = this.RunStage.Steps.Select(x => (byte)((x.StepTemp ?? 0) * 10)).ToArray();
                        serializer.WriteBytes(stepTemps, maxStepCount, 0);
                    }
                }
                else
                {
                    var stepTemps = this.RunStage.Steps.Select(x => (byte)((x.StepTemp ?? 0) * 10)).ToArray();
                    serializer.WriteBytes(stepTemps, maxStepCount, 0);
                }
            }
            else
            {
               var stepTemps = this.RunStage.Steps.Select(x => (byte)((x.StepTemp ?? 0) * 10)).ToArray();
               serializer.WriteBytes(stepTemps, maxStepCount, 0);
            }


            // A null ExtionBeginCycle is sent as 0.
            byte[] fluorescenceStart = this.RunStage.Steps.Select(x => (byte)(x.ExtionBeginCycle ?? 0)).ToArray();
            serializer.WriteBytes(fluorescenceStart, maxStepCount, 0);

            byte[] scanEnable = this.RunStage.Steps.Select(x => (byte)(x.IsScan ? 1 : 0)).ToArray();
            serializer.WriteBytes(scanEnable, maxStepCount, 0);      

            // This block always writes 20 slots. Steps in use get GradTemp and LadderSet as signed
            // tenths, so -1.5 becomes -15; the remaining slots are padded with zeros.
            if (InstrumentFeatureHelper.Is2014MachineType(this.Connection.InstFeature) && this.Connection.InstFeature.PlateType.AreEqual(PlateType.Pt48))
            {
                for (int i = 0; i < maxStepCount; i++)
                {
                    if (i < this.RunStage.Steps.Count)
                    {
                        var temp = this.RunStage.Steps[i].GradTemp ?? 0;
                        var temp_ladder = this.RunStage.Steps[i].LadderSet ?? 0;
                        serializer.WriteInt8((int)(temp * 10));
                        serializer.WriteInt8((int)(temp_ladder * 10));
                    }
                    else
                    {
                        serializer.WriteBytes(new byte[4], 4, 0);
                    }
                }
            }

            //write temperature offset of 96pcr max3 and max4
            if (InstrumentFeatureHelper.IsTempThreeLadderSupported(this.Connection.InstFeature))
            {
                // A step whose LadderTemps has exactly five entries writes five values, or three
                // on version 3. Null entries become 0 and others become signed tenths, so 0.4
                // becomes 4. Any other step writes zeros: five on version 4, three otherwise.
                foreach (var step in this.RunStage.Steps)
                {
                    if (step.LadderTemps != null && step.LadderTemps.Length == 5)
                    {
                        int writecount = step.LadderTemps.Length;
                        if (this.Connection.InstFeature.Version == 3) // version==3  max3 ;version ==4 max4
                        {
                            writecount = 3;
                        }
                        for (int j = 0; j < writecount; j++)   //write 3 ladder
                        {
                            var value = step.GetLadderTemp(j);
                            if (value == null)
                            {
                                serializer.WriteInt8(0);
                            }
                            else
                            {

                                serializer.WriteInt8((int)(value.Value*10));//偏移增倍
                            }
                        }
                    }
                    else
                    {
                        serializer.WriteInt8(0);
                        serializer.WriteInt8(0);
                        serializer.WriteInt8(0);

                        if(this.Connection.InstFeature.Version == 4)
                        {
                            serializer.WriteInt8(0);
                            serializer.WriteInt8(0);
                        }
                    }
                }

                //write the rest steps offset 0.
                for (int i = this.RunStage.Steps.Count; i < maxStepCount; i++)
                {
                    // Unused step slots up to 20 are filled with the same width of zero offsets,
                    // three or five per slot by version.
                    serializer.WriteInt8(0);
                    serializer.WriteInt8(0);
                    serializer.WriteInt8(0);
                    if(this.Connection.InstFeature.Version == 4)
                    {
                        serializer.WriteInt8(0);
                        serializer.WriteInt8(0);
                    }
                }
            }

            if (InstrumentFeatureHelper.Is2014MachineType(this.Connection.InstFeature))
            {
                // The tube-mode byte is the last field and exists only for 2014-type machines.
                serializer.WriteByte((byte)(this.IsTubeMode ? 1 : 0));
            }

            Packet requestPacket = this.CreatePacket(serializer.GetSerializedData());
            return requestPacket;
        }
    }
}
