/*
 * Drives the serial and TCP connections against a scripted far end. Each test builds a FarEnd,
 * sets its Answer callback to choose the reply body for each incoming packet, then works the link
 * directly or through Execute with a protocol type. It checks replies, the requests the far end
 * recorded, and timings. Answer is reassigned between steps, and a null Answer leaves requests
 * unanswered. Each FarEnd lives in its own using block, so no link is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Xunit;

namespace Qualero.LineGene.Communications.Tests
{
    /// <summary>
    /// Request and reply on a link, the serial and the TCP connection.
    /// </summary>
    public class LinkTests
    {
        [Fact]
        public void RequestGetsItsReplyAndSendsArePaced()
        {
            using (FarEnd far = FarEnd.Serial())
            {
                // The body comes back reversed, so {1,2} must return as {2,1}, which ties the
                // reply to this request.
                far.Answer = p => p.Body.Reverse().ToArray();
                Packet reply = far.Connection.SendThenWaitReply(new Packet('k', new byte[] { 1, 2 }));
                Assert.Equal(new byte[] { 2, 1 }, reply.Body);
                Assert.Equal(1, far.Connection.ReceivedPacketCount);

                // Three sends needing at least 200 ms in total means the connection spaces out
                // consecutive sends.
                far.Answer = null;
                Stopwatch watch = Stopwatch.StartNew();
                for (int i = 0; i < 3; i++) far.Connection.Send(new Packet('s', new byte[] { (byte)i }));
                Assert.True(watch.ElapsedMilliseconds >= 200);
                // Counting the 'k' request as 0, the fourth recorded request must be the last
                // send, with body 2.
                Assert.Equal(new byte[] { 2 }, far.Request(3).Body);
            }
        }

        [Fact]
        public void WaitingForAReplyDropsStaleRepliesStopsOnItsErrorNoticeAndResends()
        {
            using (FarEnd far = FarEnd.Serial())
            {
                SerialConnection connection = (SerialConnection)far.Connection;
                // A packet is pushed before any request, and the loop waits until it has been
                // received, so it is stale when the next request goes out.
                far.Send(new Packet('k', new byte[] { 1 }));
                while (connection.ReceivedPacketCount == 0) Thread.Sleep(10);
                far.Answer = p => new byte[] { 2 };
                // Getting {2} rather than the earlier {1} shows that the stale packet is dropped.
                Assert.Equal(new byte[] { 2 }, connection.SendThenWaitReply(new Packet('k', null)).Body);

                // A '9' notice naming 'z' arrives first, and the real reply follows 300 ms later;
                // the wait must carry on past a notice for another command.
                far.Answer = p => { far.Send(new Packet('9', new byte[] { (byte)'z' })); Thread.Sleep(300); return new byte[] { 3 }; };
                Assert.Equal(new byte[] { 3 }, connection.SendThenWaitReply(new Packet('k', null)).Body);

                // When the notice names 'k', the pending command, the wait ends with
                // ErrorNoticeException.
                far.Answer = p => { far.Send(new Packet('9', new byte[] { (byte)'k' })); return null; };
                Assert.Throws<ErrorNoticeException>(() => connection.SendThenWaitReply(new Packet('k', null)));

                far.Answer = null;
                // With no answer and a 200 ms limit, three attempts must time out, and the far end
                // must record three requests; the sleep lets the last send arrive before counting.
                connection.MaxReceiveTimeoutMillseconds = 200;
                int before = far.RequestCount;
                Assert.Throws<TimeoutException>(() => connection.SendThenWaitReply(new Packet('k', null), 3));
                Thread.Sleep(200);
                Assert.Equal(before + 3, far.RequestCount);
            }
        }

        [Fact]
        public void SerialConnectionOpensHandshakesAndCloses()
        {
            using (FarEnd far = FarEnd.Serial())
            {
                // From this five-byte reply the test expects version 3 from byte 0, five channels
                // from byte 3, and a 96-well plate.
                far.Answer = p => new byte[] { 3, 0, 0, 5, 6 };
                ConnectProtocol connect = far.Execute<ConnectProtocol>(p => { });
                Assert.Equal("017", System.Text.Encoding.ASCII.GetString(far.Request(0).Body));
                Assert.Equal(3, connect.InstrumentVersion);
                Assert.Equal(5, connect.ChannelCount);
                Assert.True(connect.PlateType.AreEqual(PlateType.Pt96));

                // Reset must leave the link open; only Close turns IsOpen false.
                far.Connection.Reset();
                Assert.True(far.Connection.IsOpen);
                far.Connection.Close();
                Assert.False(far.Connection.IsOpen);
            }
        }

        [Fact]
        public void ConnectProtocolReadsEachReplyFormat()
        {
            using (FarEnd far = FarEnd.Serial())
            {
                // Six queued replies feed six handshakes in order: a two-byte form, a four-byte
                // form, three five-byte forms that differ only in the last byte, and a truncated
                // three-byte reply.
                Queue<byte[]> replies = new Queue<byte[]>(new[] { new byte[] { 0, 1 }, new byte[] { 0, 0, 6, 1 }, new byte[] { 4, 0, 0, 4, 1 }, new byte[] { 4, 0, 0, 4, 3 }, new byte[] { 4, 0, 0, 4, 9 }, new byte[] { 4, 0, 0 } });
                far.Answer = p => replies.Dequeue();

                ConnectProtocol connect = far.Execute<ConnectProtocol>(p => { });
                Assert.Equal(new object[] { (byte)1, true, 96 }, new object[] { connect.InstrumentVersion, connect.IsNeedDry, connect.PlateType.WellCount });
                connect = far.Execute<ConnectProtocol>(p => { });
                Assert.Equal(new object[] { (byte)2, 6, 48 }, new object[] { connect.InstrumentVersion, connect.ChannelCount, connect.PlateType.WellCount });
                connect = far.Execute<ConnectProtocol>(p => { });
                Assert.Equal(new object[] { (byte)4, 4, 16 }, new object[] { connect.InstrumentVersion, connect.ChannelCount, connect.PlateType.WellCount });
                // The five-byte form also sets the global AppConsts.InstrumentVersion.
                Assert.Equal(4, AppConsts.InstrumentVersion);
                Assert.Equal(48, far.Execute<ConnectProtocol>(p => { }).PlateType.WellCount);
                // A last byte of 9 and the three-byte reply are both rejected.
                Assert.Throws<CommWrongResponseException>(() => far.Execute<ConnectProtocol>(p => { }));
                Assert.Throws<CommWrongResponseException>(() => far.Execute<ConnectProtocol>(p => { }));
            }
        }

        [Fact]
        public void ConnectionFactoryRefusesUnlistedPortsAndUnknownTypes()
        {
            // A serial port that isn't listed fails with CommunicationException, and the address
            // type "usb" throws NotImplementedException.
            Assert.Throws<CommunicationException>(() => ConnectionFactory.Connect(InstrumentAddress.CreateSerialAddress("/tmp/no-such-port"), null));
            Assert.Throws<NotImplementedException>(() => ConnectionFactory.Connect(new InstrumentAddress() { Address = "1", AddressType = "usb" }, null));
        }

        [Fact]
        public void TcpConnectionTalksToTheHostService()
        {
            using (FarEnd far = FarEnd.Tcp())
            {
                Assert.IsType<TcpClientConnection>(far.Connection);
                // Command '8' gets the integer 1 as bytes, which is read as connected; every other
                // command gets a serialized UpperServiceInfo.
                far.Answer = p => p.Command == '8' ? BitConverter.GetBytes(1) : SerializationHelper.Serialize(new UpperServiceInfo());
                Assert.True(far.Execute<ConfirmUpperIsConnectedProtocol>(p => p.WaitReply = true).IsConnected);
                Assert.NotNull(far.Execute<GetUpperServiceInfoProtocol>(p => p.WaitReply = true).UpperServiceInfo);
                // The disconnect notice expects no reply and must reach the far end as its third
                // request, with command 'C'.
                far.Execute<DisconnectNoticeProtocol>(p => { });
                Assert.Equal('C', far.Request(2).Command);

                far.Connection.Close();
                Assert.False(far.Connection.IsOpen);
            }

            using (FarEnd far = FarEnd.Tcp())
            {
                // The counter is raised with Interlocked. The loop polls for up to about 2 seconds
                // until the hang-up is seen, and exactly one state change is expected.
                int changes = 0;
                ((TcpClientConnection)far.Connection).StateChanged += delegate { Interlocked.Increment(ref changes); };
                far.HangUp();
                for (int i = 0; i < 100 && changes == 0; i++) Thread.Sleep(20);
                Assert.False(far.Connection.IsOpen);
                Assert.Equal(1, changes);
            }
        }
    }
}
