/*
 * Parses appsettings.json from the program's base folder once, when AllCore is first used. Its
 * values are available through Setting and through static string fields named after their keys.
 * The fields hold the three customer form ids, the page size and the 宜搭 field ids of customer and
 * contact entries. Other keys, such as appType, systemToken, YidaUrl and ConnectionString, are
 * read by name where needed. The fields are plain static strings, so code can reassign them for
 * the whole process.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace AppBase
{
    /// <summary>
    /// 宜搭 form ids, paging and form field ids, read from appsettings.json beside the program.
    /// </summary>
    public static class AllCore
    {
        /// <summary>
        /// Static initializers run in textual order, so this must stay above every field that calls
        /// Setting, or Setting would index a null object. A missing or malformed file makes the
        /// first use of AllCore throw TypeInitializationException.
        /// </summary>
        private static readonly JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));

        /// <summary>
        /// A value of appsettings.json by name; null when the file does not have it.
        /// </summary>
        public static string Setting(string name)
        {
            // The lookup uses the exact, case-sensitive key. A number stored in the file comes
            // back as its text.
            return (string)settings[name];
        }

        /// <summary>
        /// Each key is the field's own name through nameof, so renaming a field changes which key
        /// it reads.
        /// </summary>
        public static string formid_distributionCust = Setting(nameof(formid_distributionCust));
        public static string formid_channelCust = Setting(nameof(formid_channelCust));
        public static string formid_terminalCust = Setting(nameof(formid_terminalCust));
        /// <summary>
        /// Fixed here rather than read from the file.
        /// </summary>
        public static string pageindex = "1";
        public static string pageSize = Setting(nameof(pageSize));

        //客户表单字段
        public static string field_custCode = Setting(nameof(field_custCode));
        public static string field_custName = Setting(nameof(field_custName));
        public static string field_province = Setting(nameof(field_province));
        public static string field_custCity = Setting(nameof(field_custCity));
        public static string field_custArea = Setting(nameof(field_custArea));
        public static string field_custAddress = Setting(nameof(field_custAddress));
        public static string field_custSAPCode = Setting(nameof(field_custSAPCode));
        public static string field_salesUserId = Setting(nameof(field_salesUserId));
        public static string field_salesName = Setting(nameof(field_salesName));
        public static string field_custState = Setting(nameof(field_custState));
        public static string field_custNature = Setting(nameof(field_custNature));
        public static string field_custPhone = Setting(nameof(field_custPhone));
        public static string field_custBu = Setting(nameof(field_custBu));
        public static string field_custPostCode = Setting(nameof(field_custPostCode));
        public static string field_custDistributor = Setting(nameof(field_custDistributor));
        /// <summary>
        /// The tests read Coordinate1 on distribution entries, Coordinate2 on channel entries and
        /// Coordinate3 on terminal entries.
        /// </summary>
        public static string field_custCoordinate1 = Setting(nameof(field_custCoordinate1));
        public static string field_custCoordinate2 = Setting(nameof(field_custCoordinate2));
        public static string field_custCoordinate3 = Setting(nameof(field_custCoordinate3));

        //联系人表单字段
        public static string field_buName = Setting(nameof(field_buName));
        public static string field_companyName = Setting(nameof(field_companyName));
        public static string field_companyCode = Setting(nameof(field_companyCode));
        public static string field_contactName = Setting(nameof(field_contactName));
        public static string field_contactPhone = Setting(nameof(field_contactPhone));
        public static string field_email = Setting(nameof(field_email));
        public static string field_contactState = Setting(nameof(field_contactState));
        public static string field_sales = Setting(nameof(field_sales));
        public static string field_contactSalesUserId = Setting(nameof(field_contactSalesUserId));
        public static string field_area = Setting(nameof(field_area));
    }
}
