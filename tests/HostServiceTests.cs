/*
 * Drives each host-service protocol over FarEnd.Tcp. The far end picks its answer by the request's
 * first body byte, the sub-command. A test's payloads function supplies a body for some
 * sub-commands; for the rest HostService answers with that byte's code as an Int32, so result
 * fields are asserted equal to a sub-command char. After the calls, SubCommands and Request check
 * the order in which sub-commands went out and where arguments sit in each body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualero.LineGene.Communications.Protocols;
using Qualero.LineGene.Models;
using Qualero.LineGene.Models.Serialization;
using Xunit;

namespace Qualero.LineGene.Communications.Tests
{
    /// <summary>
    /// The host service on the TCP link: users, permissions, experiments, templates and instruments.
    /// The far end answers an Int32 result with the code of the sub-command it was sent.
    /// </summary>
    public class HostServiceTests
    {
        /// <summary>
        /// An empty answer body, used to check that query and download protocols give null when the
        /// host returns nothing.
        /// </summary>
        private static readonly byte[] Empty = new byte[0];

        private static FarEnd HostService(Func<char, byte[]> payloads)
        {
            FarEnd far = FarEnd.Tcp();
            // BitConverter.GetBytes turns the code into four bytes; for AddUser's 'd' that code is
            // 100, so the protocol's Int32 result reads back as 'd'.
            far.Answer = p => payloads((char)p.Body[0]) ?? BitConverter.GetBytes((int)p.Body[0]);
            return far;
        }

        private static string SubCommands(FarEnd far, int count)
        {
            // The sub-command fills the first two body bytes and is read back as a char, so
            // arguments in these tests start at offset 2.
            return new string(Enumerable.Range(0, count).Select(i => BitConverter.ToChar(far.Request(i).Body, 0)).ToArray());
        }

        [Fact]
        public void ManagesUsers()
        {
            // Only login, change-password and query get object bodies; every other sub-command is
            // echoed as an Int32.
            using (FarEnd far = HostService(sub => sub == 'a' ? SerializationHelper.Serialize(new UserLoginResult()) : sub == 'b' ? SerializationHelper.Serialize(new ChangePasswordResults()) : sub == 'c' ? SerializationHelper.Serialize(new List<UserInfo>() { new UserInfo(), new UserInfo() }) : null))
            {
                Assert.NotNull(far.Execute<UserLoginProtocol>(p => { p.User = new UserInfo(); p.PlateType = 48; p.WaitReply = true; }).UserLoginResult);
                Assert.NotNull(far.Execute<ChangePasswordProtocol>(p => { p.ChangePassowdSet = new ChangePasswordSet(); p.WaitReply = true; }).Result);
                Assert.Equal('d', far.Execute<AddUserProtocol>(p => { p.User = new UserInfo(); p.WaitReply = true; }).UserInfoResult);
                Assert.Equal('f', far.Execute<UpdateUserProtocol>(p => { p.User = new UserInfo(); p.WaitReply = true; }).UserUpdateResult);
                Assert.Equal('e', far.Execute<DelUserProtocol>(p => { p.UserID = 7; p.WaitReply = true; }).DelUserResult);
                Assert.Equal(2, far.Execute<UserQueryProtocol>(p => p.WaitReply = true).UserQueryResult.Count);
                // Logout leaves WaitReply unset and checks no result, yet its request is still
                // sent and is the seventh one counted.
                far.Execute<UserLogoutProtocol>(p => { });

                // Sub-command codes do not follow call order: login a, change password b, add d,
                // update f, delete e, query c, logout g.
                Assert.Equal("abdfecg", SubCommands(far, 7));
                // Plate type 48 sits as an Int32 at offset 2 of the login body, and the next two
                // bytes read as "{}".
                Assert.Equal(48, BitConverter.ToInt32(far.Request(0).Body, 2));
                Assert.Equal("{}", System.Text.Encoding.UTF8.GetString(far.Request(0).Body, 6, 2));
                // The delete request carries user ID 7 the same way, at offset 2.
                Assert.Equal(7, BitConverter.ToInt32(far.Request(4).Body, 2));
            }
        }

        [Fact]
        public void ManagesPermissions()
        {
            using (FarEnd far = HostService(sub => sub == 'a' ? SerializationHelper.Serialize(new List<string>() { "run", "edit" }) : null))
            {
                Assert.Equal('c', far.Execute<AddPermissionsProtocol>(p => { p.UserPermission = new UserPermission(); p.WaitReply = true; }).UserPermissionResult);
                Assert.Equal(new[] { "run", "edit" }, far.Execute<GetPermissionsProtocol>(p => { p.UserID = 3; p.WaitReply = true; }).PermissionResult);
                Assert.Equal('b', far.Execute<DelPermissionsProtocol>(p => { p.UserID = 3; p.WaitReply = true; }).DelUserPermissionResult);
                // Add is c, get a, delete b; the delete carries user ID 3 at offset 2.
                Assert.Equal("cab", SubCommands(far, 3));
                Assert.Equal(3, BitConverter.ToInt32(far.Request(2).Body, 2));
            }
        }

        [Fact]
        public void ManagesExperiments()
        {
            // The answer lambda captures empty, so setting it further down makes later query and
            // download answers empty bodies.
            bool empty = false;
            Experiment experiment = new Experiment();
            experiment.SamplingChannels.Add(4);
            using (FarEnd far = HostService(sub => sub == 'a' ? (empty ? Empty : SerializationHelper.Serialize(new List<ExperFileInfo>() { new ExperFileInfo() })) : sub == 'c' ? (empty ? Empty : new byte[] { 5, 6 }) : null))
            {
                Assert.Single(far.Execute<ExperQueryProtocol>(p => { p.UpperExperQueryCond = new UpperExperQueryCond(); p.WaitReply = true; }).ExperQueryResult);
                Assert.Equal('d', far.Execute<UploadProtocol>(p => { p.Experiment = experiment; p.WaitReply = true; }).UploadExperResult);
                Assert.Equal(new byte[] { 5, 6 }, far.Execute<DownloadExperProtocol>(p => { p.ExperID = 9; p.WaitReply = true; }).DownloadExperResult);
                Assert.Equal('b', far.Execute<DelExperProtocol>(p => { p.ExperID = 9; p.WaitReply = true; }).DelExperResult);
                // Setting realDelete switches the delete from sub-command b to g.
                Assert.Equal('g', far.Execute<DelExperProtocol>(p => { p.ExperID = 9; p.realDelete = true; p.WaitReply = true; }).DelExperResult);
                Assert.Equal('f', far.Execute<RecoverExperProtocol>(p => { p.ExperID = 9; p.WaitReply = true; }).RecoverExperResult);
                Assert.Equal('e', far.Execute<ClearExperProtocol>(p => { p.ExperIDs = new List<int>() { 1, 2 }; p.WaitReply = true; }).ClearExperResult);
                empty = true;
                // With an empty body, both query and download give null rather than an empty
                // result.
                Assert.Null(far.Execute<ExperQueryProtocol>(p => p.WaitReply = true).ExperQueryResult);
                Assert.Null(far.Execute<DownloadExperProtocol>(p => p.WaitReply = true).DownloadExperResult);
                // SaveExper is sent without waiting for a reply and adds sub-command h to the
                // list.
                far.Execute<SaveExperProtocol>(p => p.SaveExperResult = new SaveExperResult());

                // a query, d upload, c download, b and g the two deletes, f recover, e clear, then
                // a and c again for the empty answers and h for the save.
                Assert.Equal("adcbgfeach", SubCommands(far, 10));
                Assert.Equal(9, BitConverter.ToInt32(far.Request(2).Body, 2));
                // The clear request carries the serialized ID list right after the two sub-command
                // bytes.
                Assert.Equal(new List<int>() { 1, 2 }, SerializationHelper.Deserialize<List<int>>(far.Request(6).Body.Skip(2).ToArray()));
                // The upload carries the serialized experiment after the sub-command, and its
                // sampling channel 4 survives the round trip.
                Assert.Equal(new byte[] { 4 }, SerializationHelper.Deserialize<Experiment>(far.Request(1).Body.Skip(2).ToArray()).GetSamplingChannels());
            }
        }

        [Fact]
        public void ManagesTemplates()
        {
            bool empty = false;
            using (FarEnd far = HostService(sub => sub == 'a' ? (empty ? Empty : SerializationHelper.Serialize(new List<TemplateInfo>() { new TemplateInfo(), new TemplateInfo() })) : sub == 'b' ? (empty ? Empty : new byte[] { 7 }) : null))
            {
                Assert.Equal(2, far.Execute<TemplateQueryProtocol>(p => p.WaitReply = true).TemplateQueryResult.Count);
                Assert.Equal(new byte[] { 7 }, far.Execute<TemplateDownloadProtocol>(p => { p.TemplateId = 4; p.WaitReply = true; }).TemplateDownloadResult);
                Assert.Equal('c', far.Execute<TemplateDeleteProtocol>(p => { p.TemplateId = 4; p.WaitReply = true; }).TemplateDeleteResult);
                Assert.Equal('d', far.Execute<TemplateSaveProtocol>(p => { p.TemplateInfo = new TemplateInfo(); p.WaitReply = true; }).TemplateSaveResult);
                Assert.Equal('e', far.Execute<TemplateUploadProtocol>(p => { p.templateInfo = new TemplateInfo(); p.TemplateFileBinary = new byte[] { 1, 2, 3 }; p.WaitReply = true; }).TemplateUploadResult);
                empty = true;
                Assert.Null(far.Execute<TemplateQueryProtocol>(p => p.WaitReply = true).TemplateQueryResult);
                Assert.Null(far.Execute<TemplateDownloadProtocol>(p => p.WaitReply = true).TemplateDownloadResult);

                // Query a, download b, delete c, save d, upload e, then a and b again with empty
                // answers.
                Assert.Equal("abcdeab", SubCommands(far, 7));
                Assert.Equal(4, BitConverter.ToInt32(far.Request(2).Body, 2));
                byte[] upload = far.Request(4).Body;
                // After the sub-command the upload body holds an Int32 2, matching the two bytes
                // of "{}" that follow, and then the file bytes 1, 2, 3.
                Assert.Equal(2, BitConverter.ToInt32(upload, 2));
                Assert.Equal(new byte[] { (byte)'{', (byte)'}', 1, 2, 3 }, upload.Skip(6));
            }
        }

        [Fact]
        public void ReachesInstrumentsThroughTheHostService()
        {
            // Instrument protocols here use their own command chars instead of a sub-command byte,
            // so Answer switches on p.Command.
            using (FarEnd far = FarEnd.Tcp())
            {
                Dictionary<string, InstrumentState> instruments = new Dictionary<string, InstrumentState>() { { "COM3", new InstrumentState() } };
                Experiment running = new Experiment();
                running.SamplingChannels.Add(3);
                int[,] adjust = new int[8, 2];
                adjust[7, 1] = 42;
                byte[] runningBody = SerializationHelper.Serialize(running);
                far.Answer = p =>
                {
                    switch (p.Command)
                    {
                        case '7': return SerializationHelper.Serialize(instruments);
                        case 'g':
                        case '6': return SerializationHelper.Serialize(new InstrumentState());
                        case 'F': return SerializationHelper.Serialize((InstrumentFaltType)3);
                        // runningBody is read each time a 'D' request arrives, so replacing it
                        // further down changes only later answers.
                        case 'D': return runningBody;
                        case 'E': return SerializationHelper.Serialize(adjust);
                        // Start ('5') and disconnect ('4') fall through here and get no answer.
                        default: return null;
                    }
                };
                // IsNeedRefresh true goes out as the single body byte 1, and the connect sends the
                // port name as ASCII "COM3".
                Assert.Equal(new[] { "COM3" }, far.Execute<GetAvailableInstrumentsProtocol>(p => { p.IsNeedRefresh = true; p.WaitReply = true; }).AvailableInstruments.Keys);
                Assert.NotNull(far.Execute<ConnectUpperInstrumentProtocol>(p => { p.PortName = "COM3"; p.WaitReply = true; }).InsInfo);
                Assert.NotNull(far.Execute<ConfirmInstrumentStateProtocol>(p => p.WaitReply = true).InstrumentState);
                // GetInstrumentState and GetRunningExperInfo leave WaitReply unset yet still read
                // the 'F' and 'D' answers.
                Assert.Equal(3, (int)far.Execute<GetInstrumentStateProtocol>(p => { }).Falt);
                Assert.Equal(new byte[] { 3 }, far.Execute<GetRunningExperInfoProtocol>(p => { }).Exper.GetSamplingChannels());
                // The result field named AdjustYAxisResult holds the whole 8 × 2 array, so the 42
                // at [7, 1] comes through.
                Assert.Equal(42, far.Execute<ReadAdjustXAxisResultProtocol>(p => p.WaitReply = true).AdjustYAxisResult[7, 1]);
                far.Execute<StartRunUpperProtocol>(p => p.RunNeedInfo = new StartRunUpperNeedInfo());
                far.Execute<DisconnectUpperInstrumentProtocol>(p => { });
                // A body of the single char '0' makes GetRunningExperInfo give a null Exper
                // instead of an experiment.
                runningBody = new byte[] { (byte)'0' };
                Assert.Null(far.Execute<GetRunningExperInfoProtocol>(p => { }).Exper);

                // 7 list, g connect, 6 confirm, F state, D running experiment, E adjust, 5 start,
                // 4 disconnect, D again.
                Assert.Equal("7g6FDE54D", new string(Enumerable.Range(0, 9).Select(i => far.Request(i).Command).ToArray()));
                Assert.Equal(new byte[] { 1 }, far.Request(0).Body);
                Assert.Equal("COM3", System.Text.Encoding.ASCII.GetString(far.Request(1).Body));
                // The disconnect request, index 7, carries the ASCII body "0".
                Assert.Equal("0", System.Text.Encoding.ASCII.GetString(far.Request(7).Body));
            }
        }
    }
}
