/*
 * Turns reply packet bodies into model objects. Each parser first checks the body length against
 * the sizes allowed for the instrument's plate and machine type and throws
 * CommWrongResponseException on a mismatch. It then reads fields in a fixed order with
 * PacketDeserializer, so field order and sizes must match exactly. Temperatures arrive as base-100
 * integers and are divided by 10, or by 100 for the three-digit form.
 */
using Qualero.LineGene.Models;
using System.Text;
namespace Qualero.LineGene.Communications
{
    public static class PacketParser
    {
        // R
        /// <summary>
        /// 解析包含温度信息的信息
        /// </summary>
        /// <param name="packet">从仪器通过通讯网络接收到的原始数据包</param>
        /// <returns></returns>
        public static RuntimeInfo ParseRuntimeInfo(Packet packet, InstrumentFeature instFeature)
        {
            // The common fields below take 18 bytes; Temp4 adds 2 bytes (20), and Temp5 and Temp6
            // add 4 more (24).
            const int BodyLength_V4 = 24;
            const int BodyLength_V3 = 18;
            const int BodyLength_ES = 20;
            PacketDeserializer deserializer = new PacketDeserializer(packet.Body);

            RuntimeInfo info = new RuntimeInfo();
            if (packet.Body.Length != BodyLength_V4 && packet.Body.Length != BodyLength_V3 && packet.Body.Length != BodyLength_ES)
                throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:{0},{1},{2}, actual:{3}", BodyLength_V4, BodyLength_V3, BodyLength_ES, packet.Body.Length));
            // Bytes 3, 75 give 375, so the temperature is 37.5.
            info.LeftTemp = deserializer.ReadUInt16() / 10.0;
            info.MiddleTemp = deserializer.ReadUInt16() / 10.0;
            info.RightTemp = deserializer.ReadUInt16() / 10.0;
            // Unlike the other temperatures, the cover temperature is not divided by 10.
            info.CoverTemp = deserializer.ReadUInt16();
            info.RunStage = deserializer.ReadByte();
            info.RunStep = deserializer.ReadByte();
            // The cycle is one-based on the wire and stored zero-based, so a wire value of 0
            // becomes -1.
            info.RunCycle = deserializer.ReadByte() - 1;
            // Hours, minutes and seconds: bytes 1, 2, 3 give 3723 seconds.
            info.RunStepLeaveSeconds = deserializer.ReadByte() * 3600 + deserializer.ReadByte() * 60 + deserializer.ReadByte();
            info.TargetTemp = deserializer.ReadUInt16() / 10.0;
            info.CoverState = (CoverState)deserializer.ReadByte();
            info.CycleCount = deserializer.ReadByte();

            // Temp4 is read only when the feature reports support; Temp5 and Temp6 also need the
            // 24-byte body.
            if(InstrumentFeatureHelper.IsTempThreeLadderSupported(instFeature))
            {// "T",
                info.Temp4 = deserializer.ReadUInt16() / 10.0;

                if (packet.Body.Length == BodyLength_V4)
                {
                    // "u",
                    info.Temp5 = deserializer.ReadUInt16() / 10.0;
                    info.Temp6 = deserializer.ReadUInt16() / 10.0;
                }
            }
            return info;
        }

        // 24
        /// <summary>
        /// 解析包含荧光信息的数据包
        /// </summary>
        /// <param name="packet">从仪器通过通讯网络接收到的原始数据包</param>
        /// <param name="instFeature">仪器特性</param>
        /// <returns></returns>
        public static FluorescenceInfo ParseFluorescence(Packet packet, InstrumentFeature instFeature)
        {
            PacketDeserializer deserializer = new PacketDeserializer(packet.Body);
            FluorescenceInfo info = new FluorescenceInfo();
            bool isContinueCaptureMachine = false;
            // V3 M/C
            if (instFeature.PlateType.AreEqual(PlateType.Pt96))
            {
                if (InstrumentFeatureHelper.Is2014MachineType(instFeature))
                {// "L", 2014无板为96孔 或 无板的连续采集
                    if (InstrumentFeatureHelper.IsContinueCaptureMachine(instFeature))
                        if (packet.Body.Length != 585 && packet.Body.Length != 586)
                            throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:585~586, actual:{0}", packet.Body.Length));
                }
                else
                {// 请求96个孔时，是2118个字节，请求8个孔时，返回358个字节
                    ValidatePacket(packet, 2118);
                }
            }
            else if (instFeature.PlateType.AreEqual(PlateType.Pt16))
            {// 请求96个孔时，返回的是1062个字节，请求8个孔返回的是358个字节
                if (InstrumentFeatureHelper.Is2014MachineType(instFeature))
                {// mlx 8孔快速荧光PCR
                    if (packet.Body.Length != 359 && packet.Body.Length != 362)
                        throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:359-362, actual:{0}", packet.Body.Length));
                }
                else
                {
                    ValidatePacket(packet, 358);
                }
            }
            else
            {// 每次请求都是返回的1062个字节
                if (InstrumentFeatureHelper.Is2014MachineType(instFeature))
                {// "L", 2014有板 或 有板的连续采集
                    ValidatePacket(packet, 1063);
                }
                else
                {
                    ValidatePacket(packet, 1062);
                }
            }

            info.Stage = deserializer.ReadByte();
            if (isContinueCaptureMachine)
            {// 多读温度，多读是-1,单读是在0-7
                info.Step = deserializer.ReadByte();
            }
            else
            {
                info.Step = -1;
            }
            // The one-based wire cycle is made zero-based with byte wraparound, so a wire 0
            // becomes 255.
            info.Cycle = unchecked((byte)(deserializer.ReadByte() - 1));
            info.Channel = deserializer.ReadByte();
            info.Temp = deserializer.ReadUInt16() / 10.0;
            // Each well gets an 11-slot array, filled up to AppConsts.RawFlrCount.
            info.Flrs = new ushort[instFeature.PlateType.WellCount][];

            for (int i = 0; i < instFeature.PlateType.WellCount; i++)
            {
                info.Flrs[i] = new ushort[11];
                // For version 4 on 96 wells, each well carries only three channel values (6
                // bytes); the remaining slots up to RawFlrCount are set to zero.
                if (instFeature.PlateType.AreEqual(PlateType.Pt96) && instFeature.Version == 4)
                {
                    // VIC,FAM,ROX,Cy3.5,Cy5,Cy5.5,Alexa700,Cy7, 后面8位强制清零
                    for (int j = 0; j < 3; j++)
                        info.Flrs[i][j] = deserializer.ReadUInt16();
                    for (int j = 3; j < AppConsts.RawFlrCount; j++)
                        info.Flrs[i][j] = 0;
                }
                else
                {
                    for (int j = 0; j < AppConsts.RawFlrCount; j++)
                    {
                        info.Flrs[i][j] = deserializer.ReadUInt16();
                    }
                }
            }

            // Gain comes after the well data; 2014 types send one extra byte, read into k.
            info.Gain = deserializer.ReadByte();
            if (InstrumentFeatureHelper.Is2014MachineType(instFeature))
            {// mlx 8孔快速荧光PCR or bk1,bk2,bk3
                info.k = deserializer.ReadByte();
            }
            if (InstrumentFeatureHelper.IsContinueCaptureMachine(instFeature))
            {// "l", 目前只有2014无板和2014无板的采集才可能进来
                // The body length picks the format. 585 bytes means two digits in tenths;
                // otherwise three digits in hundredths, so 3, 75, 50 gives 375.5.
                if (packet.Body.Length == 585) info.ChannelTemp = deserializer.ReadUInt16() / 10.0;
                else info.ChannelTemp = deserializer.ReadUInt24() / 100.0;
            }
            else
            {
                // Only a 362-byte 16-well body carries its own channel temperature; otherwise the
                // reading temperature is reused.
                if (instFeature.PlateType.AreEqual(PlateType.Pt16) && packet.Body.Length == 362) info.ChannelTemp = deserializer.ReadUInt24() / 100.0;
                else info.ChannelTemp = info.Temp;
            }

            return info;
        }

        // F
        public static InstrumentFaltType ParseInstrumentFalt(Packet packet)
        {
            // The first body byte is cast straight to the fault type; an empty body throws
            // IndexOutOfRangeException.
            return (InstrumentFaltType)packet.Body[0];
        }
        public static int[,] ParseOriginInfo(Packet packet)
        {
            // 48 bytes is 8 rows × 2 values × 3 base-100 digits.
            ValidatePacket(packet, 48);
            PacketDeserializer deserializer = new PacketDeserializer(packet.Body);
            int[,] tempInt = new int[8, 2];
            for (int i = 0; i < 8; ++i)
            {
                // C# evaluates operands left to right, so the three reads are taken in order: 1,
                // 2, 3 gives 10203.
                tempInt[i, 0] = deserializer.ReadByte() * 100 * 100 + deserializer.ReadByte() * 100 + deserializer.ReadByte();
                tempInt[i, 1] = deserializer.ReadByte() * 100 * 100 + deserializer.ReadByte() * 100 + deserializer.ReadByte();
            }
            return tempInt;
        }




        public static char ParseDryOrRunEnd(Packet packet)
        {
            ValidatePacket(packet, 2);

            // Returns the second body byte; the first is not used.
            return (char)packet.Body[1];
        }

        /// <summary>
        /// A call with a single length resolves to this overload rather than the params one.
        /// </summary>
        private static void ValidatePacket(Packet packet, int bodyLength)
        {
            if (packet.Body.Length != bodyLength)
                throw new CommWrongResponseException(string.Format("Data length is incorrect. expected:{0}, actual:{1}", bodyLength, packet.Body.Length));
        }

        /// <summary>
        /// When nothing matches, the message lists every allowed length, each followed by a comma,
        /// then the actual length.
        /// </summary>
        private static void ValidatePacket(Packet packet, params int[] bodyLengths)
        {
            bool found = false;
            foreach (int bodyLength in bodyLengths)
            {
                if (packet.Body.Length == bodyLength) { found = true; break; }
            }

            if (!found)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Data length is incorrect. expected:");
                foreach (int bodyLength in bodyLengths)
                {
                    sb.Append(bodyLength).Append(",");
                }
                sb.AppendFormat("actual:{0}", packet.Body.Length);
                throw new CommWrongResponseException(sb.ToString());
            }
        }

    }
}
