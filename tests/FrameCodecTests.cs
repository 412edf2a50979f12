/*
 * Checks the framing layer without a live link. PacketEncoder builds frames, and a DataReceiver
 * over a PacketDecoder rebuilds packets from bytes fed in pieces and queues them. PacketSerializer
 * and PacketDeserializer round-trip an UpperPacket and plain numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications;
using Xunit;

namespace Qualero.LineGene.Communications.Tests
{
    /// <summary>
    /// Packets to wire frames and back.
    /// </summary>
    public class FrameCodecTests
    {
        /// <summary>
        /// Both digit counts are run because FarEnd frames serial traffic with 2 and TCP traffic
        /// with 4.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void FramesComeBackWhenSplitAfterNoiseAndBadChecksumsAreSkipped(int lengthDigits)
        {
            PacketEncoder encoder = new PacketEncoder(lengthDigits);
            Packet first = new Packet('g', new byte[] { 4, 0, 0, 4, 6 });
            Packet second = new Packet('t', Enumerable.Range(0, 150).Select(x => (byte)x).ToArray());
            byte[] broken = encoder.Encode(new Packet('n', new byte[] { 1, 2, 3 }));
            // One flipped bit near the end of the 'n' frame must make the decoder drop it, so only
            // 'g' and 't' come out.
            broken[broken.Length - 3] ^= 1;
            byte[] stream = new byte[] { 7, 8, 9 }.Concat(encoder.Encode(first)).Concat(broken)
                .Concat(encoder.Encode(second)).ToArray();

            ILogger logger = LogManager.GetCurrentClassLogger();
            DataReceiver receiver = new DataReceiver(logger, new PacketDecoder(logger, lengthDigits));
            // Feeding three bytes at a time splits headers and bodies across writes, so the
            // decoder has to carry partial frames from one call to the next.
            for (int i = 0; i < stream.Length; i += 3)
                receiver.Write(stream.Skip(i).Take(3).ToArray());

            IList<Packet> packets = receiver.ReadReceivedPackets(x => true);
            Assert.Equal(new[] { 'g', 't' }, packets.Select(x => x.Command));
            Assert.Equal(first.Body, packets[0].Body);
            Assert.Equal(second.Body, packets[1].Body);
            // With 2 length digits Packet.Serialize yields the same bytes as the encoder; the
            // 4-digit frame is not compared.
            if (lengthDigits == 2) Assert.Equal(encoder.Encode(first), first.Serialize());

            receiver.Write(encoder.Encode(first).Concat(encoder.Encode(second)).ToArray());
            // The read above took both packets out of the queue, so exactly the two new ones are
            // counted here.
            Assert.Equal(2, receiver.ReadReceivedPackets(x => true).Count);
            receiver.Write(encoder.Encode(second).Take(6).ToArray());
            // Clear discards the six pending bytes of the unfinished frame, so the following whole
            // frame decodes on its own.
            receiver.Clear();
            receiver.Write(encoder.Encode(first));
            Assert.Equal(first.Body, receiver.ReadReceivedPacket('g').Body);
        }

        [Fact]
        public void ReceivedPacketsAreKeptOrTakenAndOldOnesDropped()
        {
            ILogger logger = LogManager.GetCurrentClassLogger();
            DataReceiver receiver = new DataReceiver(logger, new PacketDecoder(logger, 2));
            PacketEncoder encoder = new PacketEncoder(2);
            for (int id = 0; id < 12; id++)
            {
                if (id == 11)
                {
                    // With true the read leaves the packet queued, so the same single 'a' comes
                    // back twice, just before the twelfth packet arrives.
                    Assert.Single(receiver.ReadReceivedPackets(x => x.Command == 'a', true));
                    Assert.Single(receiver.ReadReceivedPackets(x => x.Command == 'a', true));
                }
                foreach (byte b in encoder.Encode(new Packet(id == 0 ? 'a' : 'b', new byte[] { (byte)id })))
                    receiver.Write(new byte[] { b });
            }

            // After the twelfth arrival the oldest packet, the 'a', is no longer queued, while all
            // eleven 'b' packets are.
            Assert.Empty(receiver.ReadReceivedPackets(x => x.Command == 'a'));
            Assert.Equal(11, receiver.ReadReceivedPackets(x => x.Command == 'b').Count);
            Assert.Empty(receiver.ReadReceivedPackets(x => true));
            // ReceivedPacketCount counts every arrival, dropped and taken ones included.
            Assert.Equal(12, receiver.ReceivedPacketCount);
        }

        [Fact]
        public void UpperPacketAndNumbersRoundTrip()
        {
            PacketSerializer serializer = new PacketSerializer();
            UpperPacket.Serialize(serializer, new UpperPacket() { Command = "Run", Parameters = new List<string> { "ab", null, "plate 96" } });
            serializer.WriteInt16(-1234);
            serializer.WriteUInt24(43210);
            serializer.WriteString("xy", 4);

            PacketDeserializer deserializer = new PacketDeserializer(serializer.GetSerializedData());
            UpperPacket packet = UpperPacket.Deserialize(deserializer);
            Assert.Equal("Run", packet.Command);
            // The null parameter comes back as an empty string.
            Assert.Equal(new[] { "ab", "", "plate 96" }, packet.Parameters);
            Assert.Equal(-1234, deserializer.ReadInt16());
            Assert.Equal(43210, deserializer.ReadUInt24());
            // The string takes four bytes on the wire but reads back as "xy", and IsEnd shows
            // nothing else was written.
            Assert.Equal("xy", deserializer.ReadString(4));
            Assert.True(deserializer.IsEnd());
        }
    }
}
