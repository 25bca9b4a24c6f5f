/*
 * Runs each job of the sync program against the MySQL database named by ConnectionString and the
 * in-memory 宜搭 server that SyncTest starts, then checks both sides. The first test starts the
 * built program as a separate dotnet process; the others call Program methods in this process.
 * Results are read from YidaServer.Entries, the CUS_Customer flags and the day's log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AppBase;
using Dapper;
using HH.Project.Dtos.世达;
using MySqlConnector;
using Xunit;

namespace Ralrolix.SyncCustomerToYiDA.Tests
{
    /// <summary>
    /// One test for each job of the program.
    /// </summary>
    public class JobTests : SyncTest
    {
        [Fact]
        public void TheProgramSyncsAllThreeTypesAndExitsZero()
        {
            Customer(1, 1, "D001");
            Customer(2, 2, "C001");
            Customer(3, 3, "T001");
            // Runs the built dll from the test output folder, so it uses the same appsettings.json
            // and reaches this test's server through YidaUrl.
            var start = new ProcessStartInfo("dotnet", "SyncCustomerToYiDA.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };

            using (var program = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();

                Assert.Equal(0, program.ExitCode);
                Assert.Contains("同步完成", output);
            }
            // Type 1 customers are expected in the distribution form, type 2 in the channel form
            // and type 3 in the terminal form, each exactly once.
            Assert.Single(Entries(AllCore.formid_distributionCust, "D001"));
            Assert.Single(Entries(AllCore.formid_channelCust, "C001"));
            Assert.Single(Entries(AllCore.formid_terminalCust, "T001"));
            Assert.All(new[] { 1, 2, 3 }, id => Assert.True(Synced(id)));
            Assert.Contains("同步客户结束", Log());
        }

        [Fact]
        public void DistributionReconcileAddsUpdatesDeletesAndUpdatesContacts()
        {
            // 东经121度 is not a number, and the test expects such a coordinate to leave
            // field_custCoordinate1 empty rather than stop the add.
            Customer(1, 1, "D-NEW", longtiude: "东经121度", latitude: "31.230416");
            Customer(2, 1, "D-OLD", name: "新名称", longtiude: "东经121度", latitude: "31.230416");
            // D-OLD's entry carries an old name and D-GONE has no customer row. The test expects
            // the first to be renamed in place and the second deleted; the contact entry is
            // expected to take the name 王五.
            string old = Entry(AllCore.formid_distributionCust, "D-OLD", "旧名称");
            string gone = Entry(AllCore.formid_distributionCust, "D-GONE");
            string contact = PublicOptions.Add("FORM-CONTACT", new Dictionary<string, string> { { AllCore.field_contactName, "旧联系人" } });
            Insert("CUS_Contacts", new { IdCustomer = 2, Name = "王五", IsSyncYida = true, YidaId = contact });
            string pageSize = AllCore.pageSize;
            // With one entry per page, the sync must walk more than one page to reach both
            // entries. The static value is restored in finally so later tests see the configured
            // size.
            AllCore.pageSize = "1";
            try
            {
                Program.SyncDistributionCustomerToYida();
            }
            finally
            {
                AllCore.pageSize = pageSize;
            }

            Assert.Equal("", (string)Entries(AllCore.formid_distributionCust, "D-NEW").Single().FormData[AllCore.field_custCoordinate1]);
            Assert.Equal("新名称", (string)Entries(AllCore.formid_distributionCust, "D-OLD").Single().FormData[AllCore.field_custName]);
            Assert.DoesNotContain(Yida.Entries, e => e.FormInstId == gone);
            Assert.True(Synced(1));
            Assert.True(Synced(2));
            Assert.Equal("王五", (string)Yida.Entries.Single(e => e.FormInstId == contact).FormData[AllCore.field_contactName]);
            Assert.Contains(Yida.Entries, e => e.FormInstId == old);
        }

        [Fact]
        public void ChannelSyncAddsUnsyncedCustomersAndKeepsTheNewestOfDuplicates()
        {
            Customer(1, 2, "C-NEW", longtiude: "东经121度", latitude: "31.230416");
            Customer(2, 2, "C-DUP");
            Entry(AllCore.formid_channelCust, "C-DUP");
            // gmtCreate is sent to the millisecond, so a 5 ms pause gives the two duplicates
            // distinct times and makes the newest unambiguous.
            System.Threading.Thread.Sleep(5);
            string newest = Entry(AllCore.formid_channelCust, "C-DUP");

            Program.SyncChannelCustomerToYida();

            Assert.Single(Entries(AllCore.formid_channelCust, "C-NEW"));
            Assert.True(Synced(1));
            Assert.Equal(newest, Entries(AllCore.formid_channelCust, "C-DUP").Single().FormInstId);
        }

        [Fact]
        public void TerminalSyncAddsUnsyncedCustomersAndOnlyFlagsThoseAlreadyThere()
        {
            Customer(1, 3, "T-NEW", longtiude: "121.473701", latitude: "31.230416");
            // T-THERE was updated two days ago and already has an entry, so only its IsSyncYida
            // flag is expected to change.
            Customer(2, 3, "T-THERE", daysSinceUpdate: 2);
            // BA_SysArea is empty after setup, so this Province id matches no area row; T-NEW is
            // still expected to be added.
            Execute("UPDATE `CUS_Customer` SET `Province` = 99 WHERE `Id` = 1");
            Entry(AllCore.formid_terminalCust, "T-THERE");

            Program.SyncTerminalCustomerToYida();

            // Each coordinate is expected shortened to four decimals, longitude first: 121.473701
            // and 31.230416 become 121.4737,31.2304.
            Assert.Equal("121.4737,31.2304", (string)Entries(AllCore.formid_terminalCust, "T-NEW").Single().FormData[AllCore.field_custCoordinate3]);
            Assert.Single(Entries(AllCore.formid_terminalCust, "T-THERE"));
            Assert.True(Synced(1));
            Assert.True(Synced(2));
        }

        [Fact]
        public void TerminalSyncWithoutCoordinatesAddsCustomersWithoutTheCoordinateField()
        {
            Customer(1, 3, "T-NEW", longtiude: "121.473701", latitude: "31.230416");

            Program.SyncTerminalCustomerToYida_T();

            var entry = Entries(AllCore.formid_terminalCust, "T-NEW").Single();
            // A key missing from the entry's JSON gives null here, which shows the coordinate
            // field was never sent.
            Assert.Null(entry.FormData[AllCore.field_custCoordinate3]);
            Assert.True(Synced(1));
        }

        [Fact]
        public void StageTaskCopyCopiesBu60ToBu62AfterALine()
        {
            Insert("DV_StageTask", new { BuId = 60, IdType = 1, IdStage = 2, Task = "安装 Cleco 工具", Percentage = 50m, Ps = "备注", Memo = "说明" });
            // This row also mentions Cleco but has another BuId; the Single query below fails if
            // it is copied too.
            Insert("DV_StageTask", new { BuId = 61, Task = "Cleco 其他" });
            var input = Console.In;
            // Supplies one empty line on standard input so the copy can go ahead. The previous
            // reader is restored in finally.
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                Program.test();
            }
            finally
            {
                Console.SetIn(input);
            }

            using (var db = new MySqlConnection(AllCore.Setting("ConnectionString")))
            {
                var copy = db.Query<DV_StageTask>("SELECT * FROM `DV_StageTask` WHERE `BuId` = 62").Single();
                Assert.Equal("安装 Apex 工具", copy.Task);
                Assert.Equal((1, 2, 50m, "备注", "说明"), (copy.IdType, copy.IdStage, copy.Percentage, copy.Ps, copy.Memo));
                Assert.NotNull(copy.CreateTime);
            }
        }
    }
}
