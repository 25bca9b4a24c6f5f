/*
 * Checks the rules the sync jobs are expected to keep: which synced customers get refreshed, how
 * blank coordinates are sent, what a missing customer type does, and how PublicOptions reports
 * failures. Each test seeds data through SyncTest, calls code in-process and asserts on
 * YidaServer.Entries or the log.
 */
using System.Collections.Generic;
using System.Linq;
using AppBase;
using Xunit;

namespace Ralrolix.SyncCustomerToYiDA.Tests
{
    /// <summary>
    /// The rules and error paths that the syncs rest on.
    /// </summary>
    public class RuleTests : SyncTest
    {
        [Fact]
        public void RefreshTouchesOnlyTheLastDayAndReAddsMissingEntriesToTheirOwnForm()
        {
            // Both are synced with a new name in the database. T-RECENT changed today and T-OLD
            // two days ago, and only T-RECENT's entry is expected to take the new name.
            Customer(1, 3, "T-RECENT", synced: true, name: "新名称");
            Customer(2, 3, "T-OLD", synced: true, daysSinceUpdate: 2, name: "新名称");
            // These two are marked synced but have no entry. Each is expected back in the form of
            // its own type: terminal for T-GONE and channel for C-GONE.
            Customer(3, 3, "T-GONE", synced: true);
            Customer(4, 2, "C-GONE", synced: true);
            Entry(AllCore.formid_terminalCust, "T-RECENT", "旧名称");
            Entry(AllCore.formid_terminalCust, "T-OLD", "旧名称");
            string contact = PublicOptions.Add("FORM-CONTACT", new Dictionary<string, string> { { AllCore.field_contactName, "旧联系人" } });
            Insert("CUS_Contacts", new { IdCustomer = 1, Name = "王五", IsSyncYida = true, YidaId = contact });

            Program.SyncChannelCustomerToYida();
            Program.SyncTerminalCustomerToYida();

            Assert.Equal("新名称", (string)Entries(AllCore.formid_terminalCust, "T-RECENT").Single().FormData[AllCore.field_custName]);
            Assert.Equal("旧名称", (string)Entries(AllCore.formid_terminalCust, "T-OLD").Single().FormData[AllCore.field_custName]);
            Assert.Equal("王五", (string)Yida.Entries.Single(e => e.FormInstId == contact).FormData[AllCore.field_contactName]);
            Assert.Single(Entries(AllCore.formid_terminalCust, "T-GONE"));
            Assert.Equal(new[] { "C-GONE" }, Entries(AllCore.formid_channelCust).Select(e => (string)e.FormData[AllCore.field_custCode]));
        }

        [Fact]
        public void CoordinatesAreEmptyWhenOneIsBlank()
        {
            // A latitude that is only a space counts as blank, and field_custCoordinate2 is
            // expected empty.
            Customer(1, 2, "C-NEW", longtiude: "121.473701", latitude: " ");

            Program.SyncChannelCustomerToYida();

            Assert.Equal("", (string)Entries(AllCore.formid_channelCust, "C-NEW").Single().FormData[AllCore.field_custCoordinate2]);
        }

        [Fact]
        public void AMissingDistributionTypeEndsThatSyncWithAnErrorLoggedAndNothingSent()
        {
            Execute("DELETE FROM `BA_SysEnType` WHERE `Name` = @name", new { name = "分销/直供" });
            Customer(1, 1, "D-NEW");
            // The log file is per day and shared by all tests, so only text written after this
            // length is searched.
            int logged = Log().Length;

            Program.SyncDistributionCustomerToYida();

            Assert.Empty(Yida.Entries);
            Assert.Contains("同步分销客户数据到宜搭", Log().Substring(logged));
        }

        [Fact]
        public void PublicOptionsAnswersFailureForAnUnknownIdAndForAServerThatIsNotThere()
        {
            // The server finds no entry for this id, so it answers success false and both calls
            // give false.
            Assert.False(PublicOptions.Update("FINST-UNKNOWN", new Dictionary<string, string>()));
            Assert.False(PublicOptions.Delete("FINST-UNKNOWN"));

            // Once the listener is closed nothing answers on the port, so each following call
            // fails and gets an empty string or false.
            Yida.Dispose();

            Assert.Equal("", PublicOptions.Add(AllCore.formid_channelCust, new Dictionary<string, string>()));
            Assert.Equal("", PublicOptions.GetListDetails(AllCore.formid_channelCust, "1", "100"));
            Assert.False(PublicOptions.Update("FINST-UNKNOWN", new Dictionary<string, string>()));
        }
    }
}
