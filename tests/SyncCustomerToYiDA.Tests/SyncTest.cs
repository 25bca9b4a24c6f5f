/*
 * Base class for the test classes. xUnit builds a new instance per test, so the constructor
 * empties the seven tables and reinserts the three customer types, and Dispose closes that test's
 * YidaServer. The helpers write rows to MySQL with Dapper and read back flags, 宜搭 entries and the
 * log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppBase;
using Dapper;
using MySqlConnector;
using Xunit;
using Yida;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralrolix.SyncCustomerToYiDA.Tests
{
    /// <summary>
    /// Each test starts on emptied tables, the three customer types (1 分销/直供, 2 渠道, 3 终端) and a
    /// fresh 宜搭 stand-in on the port of YidaUrl.
    /// </summary>
    public abstract class SyncTest : IDisposable
    {
        /// <summary>
        /// Created before the constructor body runs, on the port of YidaUrl where PublicOptions
        /// posts. The assembly's DisableTestParallelization keeps two tests from opening a listener
        /// on the same port at once.
        /// </summary>
        protected readonly YidaServer Yida = new YidaServer(new Uri(AllCore.Setting("YidaUrl")).Port);

        protected SyncTest()
        {
            foreach (var table in new[] { "BA_SysEnType", "BA_SysArea", "OR_Person", "AC_SysRoles", "CUS_Customer", "CUS_Contacts", "DV_StageTask" })
            {
                // TRUNCATE also resets MySQL's auto-increment, so the types below get Ids 1, 2 and
                // 3 in this order, the numbers Customer takes as type.
                Execute($"TRUNCATE TABLE `{table}`");
            }
            foreach (var type in new[] { "分销/直供", "渠道", "终端" })
            {
                Insert("BA_SysEnType", new { Describe = "客户类型", Name = type });
            }
        }

        public void Dispose()
        {
            Yida.Dispose();
        }

        protected static void Execute(string sql, object values = null)
        {
            using (var db = new MySqlConnection(AllCore.Setting("ConnectionString")))
            {
                db.Execute(sql, values);
            }
        }

        protected static void Insert(string table, object row)
        {
            // Column names come from the anonymous object's property names, and the values are
            // bound as Dapper parameters of the same names.
            var columns = row.GetType().GetProperties().Select(p => p.Name).ToList();
            Execute($"INSERT INTO `{table}` ({string.Join(",", columns.Select(c => $"`{c}`"))}) VALUES ({string.Join(",", columns.Select(c => "@" + c))})", row);
        }

        protected static void Customer(int id, int type, string code, bool synced = false, int daysSinceUpdate = 0, string name = null, string longtiude = null, string latitude = null)
        {
            // The defaults are not synced, updated now and named code plus 公司, so Customer(1, 1,
            // "D001") gives CompanyName D001公司. A daysSinceUpdate of 2 sets UpdateTime two days
            // back.
            Insert("CUS_Customer", new { Id = id, CustomerTypeId = type, CusCode = code, CompanyName = name ?? code + "公司", Status = true, IsSyncYida = synced, UpdateTime = DateTime.Now.AddDays(-daysSinceUpdate), Longtiude = longtiude, Latitude = latitude });
        }

        protected static bool? Synced(int id)
        {
            using (var db = new MySqlConnection(AllCore.Setting("ConnectionString")))
            {
                // Null when no row has this id.
                return db.ExecuteScalar<bool?>("SELECT `IsSyncYida` FROM `CUS_Customer` WHERE `Id` = @id", new { id });
            }
        }

        /// <summary>
        /// An entry made in the stand-in through PublicOptions, with code and name.
        /// </summary>
        protected static string Entry(string form, string code, string name = null)
        {
            // Gives the new formInstId, or an empty string when the add fails.
            return PublicOptions.Add(form, new Dictionary<string, string> { { AllCore.field_custCode, code }, { AllCore.field_custName, name ?? code + "公司" } });
        }

        protected List<YidaServer.Entry> Entries(string form, string code = null)
        {
            // A null code selects every entry of the form.
            return Yida.Entries.Where(e => e.FormUuid == form && (code == null || (string)e.FormData[AllCore.field_custCode] == code)).ToList();
        }

        protected static string Log()
        {
            // The same day file LogHelper appends to, since both use the base folder; empty while
            // nothing has been logged today.
            string file = Path.Combine(AppContext.BaseDirectory, "Log", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }
    }
}
