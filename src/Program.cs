/*
 * Copies customer records from the business database, read through SqlSugar, into three remote
 * forms: distribution, channel and terminal customers. It also pushes their contacts. All remote
 * work goes through PublicOptions.Add, Update, Delete and GetListDetails. Main runs the three
 * passes one after another. Each pass opens its own database scope, loads lookup tables into
 * memory, turns stored ids into display names and sends a field-to-value dictionary keyed by
 * AllCore field names. The distribution pass pages through every remote entry and compares
 * customer codes to choose add, update or delete. The channel and terminal passes add customers
 * not yet marked as synced, update those marked and changed in the last day, then update those
 * customers' contacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using AppBase;
using HH.Project.Dtos;
using HH.Project.Data;
using HH.Project.Utils.Log;
using HH.Project.Dtos.世达;
using SqlSugar;

namespace Ralrolix.SyncCustomerToYiDA
{
    /// <summary>
    /// Holds the entry point, the sync passes and the classes that GetListDetails JSON is read
    /// into.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Runs the distribution, channel and terminal passes in that order on the calling thread,
        /// with log lines marking where each starts and ends.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("同步开始");
            LogHelper.WriteLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "同步客户开始");
            Console.WriteLine("正在同步客户数据到宜搭，请勿关闭！");
            // Each label logged under the "OP" category marks where the entries of the next pass
            // begin in the log.
            LogHelper.WriteLog("分销：", "OP");
            // Each pass wraps its whole body in a catch that only logs, so an exception in one
            // pass does not stop the passes after it.
            SyncDistributionCustomerToYida();
            LogHelper.WriteLog("渠道：", "OP");
            SyncChannelCustomerToYida();
            LogHelper.WriteLog("终端：", "OP");
            SyncTerminalCustomerToYida();

            LogHelper.WriteLog("测试：", "OP");
            LogHelper.WriteLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "同步客户结束");

            Console.WriteLine("同步完成");
            // The process ends with exit code 0 in every case, because no exception reaches Main.
            Environment.Exit(0);
        }
        /// <summary>
        /// Copies every DV_StageTask row with BuId 60 into a new row with BuId 62. Type, stage,
        /// percentage and memo are kept, and one fixed word in Task is replaced by another.
        /// </summary>
        public static void test()
        {
            // The SqlSugarScope is disposed by the using block when the copy ends.
            SqlSugarContext dbContext = new SqlSugarContext();
            using (SqlSugarScope dbContextClient = dbContext.DbContext)
            {
                // ToList runs the query once, so the rows inserted below are not part of the list
                // being iterated.
                var stageTasks = dbContextClient.Queryable<DV_StageTask>().Where(w => w.BuId == 60).ToList();
                // Prints how many rows will be copied before anything is written.
                Console.WriteLine("要复制的数量：" + stageTasks.Count().ToString());
                // Blocks until Enter is pressed, so the console can be closed after reading the
                // count and before any insert.
                Console.ReadLine();
                // Read once, so every copied row gets the same CreateTime. For example, copying 30
                // rows stamps all 30 with the same value.
                DateTime time = DateTime.Now;
                foreach (var stageTask in stageTasks)
                {
                    DV_StageTask newStageTask = new DV_StageTask()
                    {
                        CreateTime = time,
                        Ps = stageTask.Ps,
                        BuId = 62,
                        IdType = stageTask.IdType,
                        IdStage = stageTask.IdStage,
                        Task = stageTask.Task.Replace("Cleco", "Apex"),
                        Percentage = stageTask.Percentage,
                        Memo = stageTask.Memo,
                    };
                    // ExecuteCommand returns the affected row count. Only a positive count prints
                    // success, and a zero count prints nothing.
                    var flag = dbContextClient.Insertable(newStageTask).ExecuteCommand();
                    if (flag > 0)
                    {
                        Console.WriteLine("成功");
                    }
                }
            }

        }
        /// <summary>
        /// 同步分销客户
        /// </summary>
        public static void SyncDistributionCustomerToYida()
        {
            // Compares all distribution customers in the database with all entries in the
            // distribution form, by customer code. A code found only locally is added, a code on
            // both sides is updated, and a code found only remotely has its entries deleted.
            // Contacts of the updated customers are then pushed. Unlike the other passes, the
            // IsSyncYida flag does not choose which customers take part.
            try
            {
                SqlSugarContext dbContext = new SqlSugarContext();
                using (SqlSugarScope dbContextClient = dbContext.DbContext)
                {
                    // Finds the id of the customer-type enum row for distribution customers. First
                    // runs the query and takes the first match, and the customer query below
                    // filters on that id.
                    var typeId = dbContextClient.Queryable<BA_SysEnType>().Where(w => w.Describe == "客户类型" && w.Name == "分销/直供")?.First().Id ?? 0;
                    //获取业务数据库数据
                    var areaListData = dbContextClient.Queryable<BA_SysArea>().ToList();
                    // The person, enum-type and role tables are loaded whole once. Every
                    // per-customer name lookup below then searches these lists in memory instead
                    // of querying again.
                    var personListData = dbContextClient.Queryable<OR_Person>().ToList();
                    var entypDataList = dbContextClient.Queryable<BA_SysEnType>().ToList();
                    var sysRolesDataList = dbContextClient.Queryable<AC_SysRoles>().ToList();

                    // Takes every distribution customer, whether or not it was synced before,
                    // because the code comparison below needs the full local set.
                    var custData = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == typeId)
                        .ToList();
                    // subject keeps the paging loop running. index is the page number and starts
                    // at 1.
                    bool subject = true;
                    int index = 1;
                    List<idcodeModel> idcodeModels = new List<idcodeModel>();

                    while (subject)
                    {
                        // The assignment inside the call stores the page number in
                        // AllCore.pageindex and passes the same string on. After the loop, that
                        // field holds the number of the empty page that ended it. result.data is
                        // read with no null checks, so a missing part throws and the outer catch
                        // ends the whole pass.
                        var result = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_distributionCust,
                        AllCore.pageindex = index.ToString(), AllCore.pageSize)).result.data;

                        // For a non-empty page, each entry's instance id is stored with the code
                        // read from its textField_kv0cmg9c field, and the page number moves on.
                        if (result.Count() != 0)
                        {
                            foreach (var item in result)
                            {
                                idcodeModels.Add(new idcodeModel() { yidaId = item.formInstId, code = item.formdata.textField_kv0cmg9c });
                            }
                            index++;
                        }
                        // The first empty page stops the loop. For example, with 250 entries and a
                        // page size of 100, pages 1 to 3 return 100, 100 and 50 entries, page 4
                        // returns none, and four requests are made in all.
                        if (result.Count() == 0)
                        {
                            subject = false;
                        }
                    }

                    // The three lists below split codes into sets. Local {A, B} and remote {B, C}
                    // give add {A}, update {B} and delete {C}. List.Contains scans the whole list,
                    // so the cost grows with the product of the two list sizes.
                    List<string> codeListData = custData.Select(s => s.CusCode).ToList();
                    List<string> codeListList = idcodeModels.Select(s => s.code).ToList();
                    //添加
                    var addSyncData = codeListData.Where(w => !codeListList.Contains(w)).ToList();
                    //更新
                    var updateCodeList = codeListData.Where(w => codeListList.Contains(w)).ToList();
                    //删除
                    var offLineCodeList = codeListList.Where(w => !codeListData.Contains(w)).ToList();//这里只是编码的集合
                    // The counts are printed before any remote change, so they show what the pass
                    // plans to do, not what succeeded.
                    Console.WriteLine("添加数量" + addSyncData.Count().ToString());
                    Console.WriteLine("更新数量" + updateCodeList.Count().ToString());
                    Console.WriteLine("删除数量" + offLineCodeList.Count().ToString());
                    // A code is either absent from the remote codes or present in them, so at most
                    // one of the add and update branches runs for each customer. The names used by
                    // both branches are resolved first.
                    foreach (var cust in custData)
                    {
                        // A null or zero Province or City id gives "" without a lookup. An id with
                        // no area row also gives "".
                        string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.Province)?.Name ?? "" : "";
                        string city = cust.City.HasValue && cust.City != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.City)?.Name ?? "" : "";
                        // The sales representative is matched twice: PsnNum becomes the user id
                        // and Name the display name. A missing person gives "" for both.
                        string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                        string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                        // Only Status equal to true gives the enabled label. False, or any other
                        // value, gives the disabled one.
                        var status = cust.Status == true ? "启用" : "停用";
                        // Nature and AreaId are both resolved against the enum-type table, and
                        // BusinessDivision against the role table.
                        string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                        string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";
                        string quy = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                        //宜搭系统里不存在 则添加
                        if (addSyncData.Contains(cust.CusCode))
                        {
                            // Coordinates are sent as "lng,lat", each rounded to 4 decimals. For
                            // example, "121.473701" and "31.230416" become "121.4737,31.2304".
                            // Blank text, or text that is not a number, gives "".
                            string longlat = decimal.TryParse(cust.Longtiude, out decimal lng) && decimal.TryParse(cust.Latitude, out decimal lat) ? $"{Math.Round(lng, 4)},{Math.Round(lat, 4)}" : "";

                            // Keys are AllCore field names with "" used in place of null, because
                            // Dictionary rejects a null key. Values are also turned from null into
                            // "". This pass writes the coordinate to field_custCoordinate1.
                            Dictionary<string, string> custFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_custSAPCode??"",cust.SAPCode??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate1??"",longlat}
                            };
                            // Add returns the new entry's id, and "" counts as failure. On
                            // failure, IsSyncYida is left unchanged and nothing is logged. The
                            // returned id is not stored.
                            var yidaId = PublicOptions.Add(AllCore.formid_distributionCust, custFormData);
                            if (yidaId != "")
                            {
                                // The flag is set on the loaded entity, and Updateable writes that
                                // entity back by its primary key.
                                cust.IsSyncYida = true;
                                dbContextClient.Updateable(cust).ExecuteCommand();
                                Console.WriteLine("添加一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条成功：" + cust.CompanyName, "OP");
                            }
                        }

                        //宜搭系统里存在 则更改
                        if (updateCodeList.Contains(cust.CusCode))
                        {
                            Console.WriteLine(cust.CusCode);
                            // Same coordinate rule as the add branch: both values must parse as
                            // decimals, or the field is sent empty.
                            string longlat = decimal.TryParse(cust.Longtiude, out decimal lng) && decimal.TryParse(cust.Latitude, out decimal lat) ? $"{Math.Round(lng, 4)},{Math.Round(lat, 4)}" : "";

                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_custSAPCode??"",cust.SAPCode??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate1??"",longlat}
                            };
                            // The code is known to be remote, so a matching pair exists. If
                            // several remote entries share the code, only the first one listed is
                            // updated.
                            string formInstId = idcodeModels.FirstOrDefault(f => f.code == cust.CusCode)?.yidaId ?? "";
                            //修改
                            var upflag = PublicOptions.Update(formInstId, upCustFormData);
                            // Update returns true on success. Only then is the row marked synced
                            // and logged. A false result leaves the row as it is and logs nothing.
                            Console.WriteLine(upflag);
                            if (upflag)
                            {
                                cust.IsSyncYida = true;
                                dbContextClient.Updateable(cust).ExecuteCommand();
                                Console.WriteLine("编辑一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("编辑一条成功：" + cust.CompanyName, "OP");
                            }
                        }
                    }

                    //宜搭系统不存在的删除
                    foreach (var codedata in idcodeModels)
                    {
                        // The loop goes through remote entries rather than codes, so every entry
                        // whose code no longer exists locally is deleted, duplicates included. A
                        // failed delete is only left unlogged.
                        if (offLineCodeList.Contains(codedata.code))
                        {
                            bool flag = PublicOptions.Delete(codedata.yidaId);
                            if (flag)
                            {
                                Console.WriteLine("删除一条成功：" + codedata.code);
                                LogHelper.WriteLog("删除一条成功：" + codedata.code, "OP");
                            }
                        }
                    }


                    // Reloads the customers whose code was in the update list, reading their
                    // current rows after the writes above. Customers added in this run are not
                    // included.
                    var custData2 = dbContextClient.Queryable<CUS_Customer>().Where(f => updateCodeList.Contains(f.CusCode)).ToList();
                    // These ids limit the contact query to the reloaded customers.
                    var idcust = custData2.Select(s => s.Id).ToList();
                    // Only contacts already marked as synced are taken, so contacts of these
                    // customers that were never synced are not sent here.
                    var contactsdata = dbContextClient.Queryable<CUS_Contacts>().Where(w => w.IsSyncYida == true && idcust.Contains(w.IdCustomer)).ToList();

                    foreach (var contacts in contactsdata)
                    {
                        // The business unit comes from the contact's own IdDivision. Status, sales
                        // representative and area come from the parent customer.
                        string buName = sysRolesDataList.FirstOrDefault(f => f.Id == contacts.IdDivision)?.Name ?? "";
                        // Contacts were filtered by these customer ids, so a parent is normally
                        // found. A null parent still gives the disabled label and empty names, and
                        // the check below then skips that contact.
                        var cust = custData2.FirstOrDefault(f => f.Id == contacts.IdCustomer);
                        var status = cust?.Status == true ? "启用" : "停用";
                        string sales = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.Name ?? "";
                        string userId = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.PsnNum ?? "";
                        string area = entypDataList.FirstOrDefault(f => f.Id == cust?.AreaId)?.Name ?? "";

                        // Both the contact's synced flag and a found parent are needed before a
                        // payload is built.
                        if (contacts.IsSyncYida && cust != null)
                        {
                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_buName??"",buName??""},
                                {AllCore.field_companyName??"",cust?.CompanyName??"" },
                                {AllCore.field_companyCode??"",cust?.CusCode??"" },
                                { AllCore.field_contactName??"",contacts.Name??""},
                                { AllCore.field_contactPhone??"",contacts.MobilePhone??""},
                                { AllCore.field_email??"",contacts.Mail??""},
                                { AllCore.field_contactState??"",status??""},
                                { AllCore.field_sales??"",sales??""},
                                { AllCore.field_contactSalesUserId??"",userId??""},
                                { AllCore.field_area??"",area??""}
                            };
                            // Only a contact with a stored remote id is updated. This pass has no
                            // add path for contacts.
                            if (contacts.YidaId != "" && contacts.YidaId != null)
                            {
                                //修改
                                var upflag = PublicOptions.Update(contacts.YidaId, upCustFormData);
                                Console.WriteLine(upflag);
                                if (upflag)
                                {
                                    Console.WriteLine("客户的联系人编辑一条成功：" + contacts.Name);
                                    LogHelper.WriteLog("需要更新的分销客户的联系人编辑一条成功：" + contacts.Name, "OP");
                                }
                            }
                        }
                    }
                }
                }
            catch (Exception ex)
            {
                // Any exception ends the rest of this pass. Its full text is logged under the pass
                // label, and Main goes on to the next pass.
                LogHelper.WriteLog(ex.ToString(), "同步分销客户数据到宜搭");
            }

        }

        /// <summary>
        /// 同步渠道客户
        /// </summary>
        public static void SyncChannelCustomerToYida()
        {
            // Handles channel customers in three phases. Unsynced customers are looked up remotely
            // by code and name, added when none match, and then reduced to the newest matching
            // entry. Synced customers changed in the last day are updated by code and re-added if
            // no entry is found. The contacts of those changed customers are then updated.
            try
            {
                SqlSugarContext dbContext = new SqlSugarContext();
                using (SqlSugarScope dbContextClient = dbContext.DbContext)
                {
                    // Area, person, enum-type and role lists are loaded once and searched in
                    // memory for each customer.
                    var areaListData = dbContextClient.Queryable<BA_SysArea>().ToList();
                    var personListData = dbContextClient.Queryable<OR_Person>().ToList();

                    // The distribution type id is used only to load distribution customers, so
                    // that a channel customer's Distributor id can be shown as that company's
                    // name.
                    var distributionTypeId = dbContextClient.Queryable<BA_SysEnType>().Where(w => w.Describe == "客户类型" && w.Name == "分销/直供")?.First().Id ?? 0;
                    //获取业务数据库数据
                    var distributionCustData = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == distributionTypeId)
                        .ToList();
                    var entypDataList = dbContextClient.Queryable<BA_SysEnType>().ToList();
                    var sysRolesDataList = dbContextClient.Queryable<AC_SysRoles>().ToList();
                    // Channel customers are chosen by this enum-type id, found the same way as the
                    // distribution one.
                    var channelTypeId = dbContextClient.Queryable<BA_SysEnType>().Where(w => w.Describe == "客户类型" && w.Name == "渠道")?.First().Id ?? 0;

                    // Only channel customers not yet marked as synced enter the add phase.
                    var resCustData = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == channelTypeId && w.IsSyncYida != true)
                    .ToList();
                    //添加
                    foreach (var cust in resCustData)
                    {
                        string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.Province)?.Name ?? "" : "";
                        string city = cust.City.HasValue && cust.City != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.City)?.Name ?? "" : "";
                        string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                        string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                        var status = cust.Status == true ? "启用" : "停用";

                        string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                        string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";

                        // Distributor is matched against distribution customer ids. No match gives
                        // "".
                        string distributor = distributionCustData.FirstOrDefault(f => f.Id == cust.Distributor)?.CompanyName??"";

                        // Despite its name, this is the customer's own AreaId resolved through the
                        // enum-type list, the same value the other passes call quy.
                        string distributorQY = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";

                        // The search filter uses code and name, and the request asks for page "1"
                        // with size "100". Matches beyond the first 100 are not seen here.
                        Dictionary<string, object> custFormData = new Dictionary<string, object>
                        {
                            { AllCore.field_custCode??"",cust.CusCode},
                            { AllCore.field_custName??"",cust.CompanyName}
                        };
                        // Each step of the result chain is null-checked, so a null reply or a
                        // missing data list gives null. The check below treats that the same as no
                        // match.
                        var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_channelCust, custFormData, "1", "100"))?.result?.data;
                        // Data is sent only when nothing matches. When a match already exists, the
                        // customer is not marked synced here and will be looked up again on the
                        // next run.
                        if (getListDetailsModels is null || getListDetailsModels?.Count() == 0)
                        {
                            string longlat = decimal.TryParse(cust.Longtiude, out decimal lng) && decimal.TryParse(cust.Latitude, out decimal lat) ? $"{Math.Round(lng, 4)},{Math.Round(lat, 4)}" : "";

                            Dictionary<string, string> custFormData1 = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_custDistributor??"",distributor??""},
                                { AllCore.field_custSAPCode??"",cust.SAPCode??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",distributorQY??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate2??"",longlat}
                            };
                            // A non-empty id marks the row synced, and the write goes back to the
                            // database at once.
                            var yidaId = PublicOptions.Add(AllCore.formid_channelCust, custFormData1);
                            if (yidaId != "")
                            {
                                cust.IsSyncYida = true;
                                dbContextClient.Updateable(cust).ExecuteCommand();
                                Console.WriteLine("添加一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条成功：" + cust.CompanyName, "OP");
                            }
                        }
                        // A second search with the same filter runs after any add, so the entry
                        // just created is counted among possible duplicates.
                        Dictionary<string, object> custFormData2 = new Dictionary<string, object>
                        {
                            { AllCore.field_custCode??"",cust.CusCode},
                            { AllCore.field_custName??"",cust.CompanyName}
                        };
                        var getListDetailsModels1 = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_channelCust, custFormData2, "1", "100"))?.result?.data;
                        // When more than one entry matches, the list is sorted newest first by
                        // gmtCreate. The entry at index 0 is kept and every other one is deleted.
                        // For example, entries created at 09:00, 10:00 and 11:00 keep 11:00 and
                        // delete 10:00 and 09:00.
                        if (getListDetailsModels1 is not null && getListDetailsModels1?.Count() > 1)
                        {
                            // Convert.ToDateTime parses gmtCreate with the current culture. Text
                            // that cannot be parsed throws, and because this phase has no
                            // per-customer catch, the outer catch ends the whole pass.
                            List<dataModel> getListDetailsModels2 = getListDetailsModels1.OrderByDescending(o => Convert.ToDateTime(o.gmtCreate)).ToList();

                            // Starting at 1 skips the newest entry, the one that is kept.
                            for (int i = 1; i < getListDetailsModels2.Count(); i++)
                            {
                                bool flag = PublicOptions.Delete(getListDetailsModels2[i].formInstId);
                                if (flag)
                                {
                                    Console.WriteLine("删除一条重复成功：" + cust.CusCode);
                                    // In this call, the customer code is the log message and the
                                    // success text is the category.
                                    LogHelper.WriteLog(cust.CusCode, "删除一条重复成功：");
                                }
                            }
                        }
                    }
                    // The cutoff is one day before now. A run at 08:00 takes customers with
                    // UpdateTime after 08:00 on the previous day.
                    DateTime nowTime = DateTime.Now.AddDays(-1);
                    // Only synced channel customers changed since the cutoff are refreshed.
                    // Customers synced earlier and left unchanged are not sent again.
                    var custData2 = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == channelTypeId 
                    && w.IsSyncYida == true    
                    && w.UpdateTime > nowTime).ToList();

                    foreach (var cust in custData2)
                    {
                        // The catch is per customer, so one failing customer is logged and the
                        // loop goes on with the next.
                        try
                        {
                            Console.WriteLine(cust.CusCode);
                            string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.Province)?.Name ?? "" : "";
                            string city = cust.City.HasValue && cust.City != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.City)?.Name ?? "" : "";
                            string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                            string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                            var status = cust.Status == true ? "启用" : "停用";
                            // GetValueOrDefault turns a null Nature into 0, and the lookup then
                            // searches for id 0.
                            string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature.GetValueOrDefault())?.Name ?? "";
                            string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";

                            string distributor = distributionCustData.FirstOrDefault(f => f.Id == cust.Distributor)?.CompanyName ?? "";

                            string distributorQY = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                            // The coordinate is built differently from the add phase: blank text
                            // gives "", and any other text goes through Convert.ToDecimal.
                            // Non-numeric text throws, and the per-customer catch skips that
                            // customer. For example, "121.473701" and "31.230416" become
                            // "121.4737,31.2304".
                            string longlat = (string.IsNullOrWhiteSpace(cust.Longtiude) || string.IsNullOrWhiteSpace(cust.Latitude)) ? "" : $"{Math.Round(Convert.ToDecimal(cust.Longtiude), 4)},{Math.Round(Convert.ToDecimal(cust.Latitude), 4)}";

                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_custDistributor??"",distributor??""},
                                { AllCore.field_custSAPCode??"",cust.SAPCode??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",distributorQY??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate2??"",longlat}
                            };
                            // This search matches on code only, unlike the dedupe searches, which
                            // also match on name.
                            Dictionary<string, object> upCustFormData2 = new Dictionary<string, object>
                            {
                                { AllCore.field_custCode??"",cust.CusCode}
                            };
                            var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_channelCust, upCustFormData2, "1", "100"))?.result?.data;
                            // The first entry found supplies the instance id. No entry gives "".
                            string formInstId = getListDetailsModels?.FirstOrDefault()?.formInstId??"";
                            //修改
                            var upflag = PublicOptions.Update(formInstId, upCustFormData);
                            // Prints the Update result for each customer.
                            Console.WriteLine(upflag);
                            if (upflag)
                            {
                                Console.WriteLine("编辑一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("编辑一条成功：" + cust.CompanyName, "OP");
                            }
                            else {

                                // A failed update leads to a new entry only when no remote entry
                                // was found. A failure on an existing entry is left with no
                                // further step.
                                if (formInstId == "")
                                {
                                    // The re-add sends the same full payload that was built for
                                    // the update, distributor and coordinate included.
                                    var yidaId = PublicOptions.Add(AllCore.formid_channelCust, upCustFormData);
                                    if (yidaId != "")
                                    {
                                        cust.IsSyncYida = true;
                                        dbContextClient.Updateable(cust).ExecuteCommand();
                                        Console.WriteLine("补，添加一条成功：" + cust.CompanyName);
                                        LogHelper.WriteLog("补，添加一条成功：" + cust.CompanyName, "OP");
                                    }
                                   
                                }
                              
                            }
                            // After the update or re-add, duplicates with the same code and name
                            // are reduced to the newest one, as in the add phase.
                            Dictionary<string, object> upCustFormData3 = new Dictionary<string, object>
                            {
                                { AllCore.field_custCode??"",cust.CusCode},
                                { AllCore.field_custName??"",cust.CompanyName}
                            };
                            var getListDetailsModels1 = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_channelCust, upCustFormData3, "1", "100"))?.result?.data;
                            if (getListDetailsModels1 is not null && getListDetailsModels1?.Count() > 1)
                            {
                                List<dataModel> getListDetailsModels2 = getListDetailsModels1.OrderByDescending(o => Convert.ToDateTime(o.gmtCreate)).ToList();

                                for (int i = 1; i < getListDetailsModels2.Count(); i++)
                                {
                                    bool flag = PublicOptions.Delete(getListDetailsModels2[i].formInstId);
                                    if (flag)
                                    {
                                        Console.WriteLine("删除一条重复成功：" + cust.CusCode);
                                        LogHelper.WriteLog(cust.CusCode, "删除一条重复成功：");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The log category includes the customer code, so failures can be
                            // traced back to a single customer.
                            LogHelper.WriteLog(ex.ToString(), "渠道客户更新出错"+cust.CusCode);
                        }
                      
                    }

                    // Contacts are taken only for the customers changed since the cutoff, and only
                    // those already marked as synced.
                    var idcust = custData2.Select(s => s.Id).ToList();
                    var contactsdata = dbContextClient.Queryable<CUS_Contacts>().Where(w => w.IsSyncYida == true && idcust.Contains(w.IdCustomer)).ToList();
                    foreach (var contacts in contactsdata)
                    {
                        string buName = sysRolesDataList.FirstOrDefault(f => f.Id == contacts.IdDivision)?.Name ?? "";
                        // A parent is normally found because contacts were filtered by these ids.
                        // A null parent is skipped by the check below.
                        var cust = custData2.FirstOrDefault(f => f.Id == contacts.IdCustomer);
                        var status = cust?.Status == true ? "启用" : "停用";
                        string sales = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.Name ?? "";
                        string userId = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.PsnNum ?? "";
                        string area = entypDataList.FirstOrDefault(f => f.Id == cust?.AreaId)?.Name ?? "";

                        if (contacts.IsSyncYida && cust != null)
                        {
                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_buName??"",buName??""},
                                {AllCore.field_companyName??"",cust?.CompanyName??"" },
                                {AllCore.field_companyCode??"",cust?.CusCode??"" },
                                { AllCore.field_contactName??"",contacts.Name??""},
                                { AllCore.field_contactPhone??"",contacts.MobilePhone??""},
                                { AllCore.field_email??"",contacts.Mail??""},
                                { AllCore.field_contactState??"",status??""},
                                { AllCore.field_sales??"",sales??""},
                                { AllCore.field_contactSalesUserId??"",userId??""},
                                { AllCore.field_area??"",area??""}
                            };

                            // Prints a fixed marker for each contact that passed the check, before
                            // its remote id is examined.
                            Console.WriteLine("11");
                            // Only a contact with a stored remote id is updated. No contact is
                            // added in this pass.
                            if (contacts.YidaId != "" && contacts.YidaId != null)
                            {
                               
                                //修改
                                var upflag = PublicOptions.Update(contacts.YidaId, upCustFormData);
                                Console.WriteLine(upflag);
                                if (upflag)
                                {
                                    Console.WriteLine("客户的联系人编辑一条成功：" + contacts.Name);
                                    LogHelper.WriteLog("需要更新的渠道客户的联系人编辑一条成功：" + contacts.Name, "OP");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-customer catch ends the rest of this pass and is
                // logged with its full text.
                LogHelper.WriteLog(ex.ToString(), "同步渠道客户数据到宜搭");
            }

        }

        /// <summary>
        /// 同步终端客户
        /// </summary>
        public static void SyncTerminalCustomerToYida()
        {
            // Handles terminal customers in three phases. Unsynced customers are looked up
            // remotely by code, added when absent, and simply marked synced when present. Synced
            // customers changed in the last day are updated and re-added if no entry is found.
            // Their contacts are then updated. Unlike the channel pass, duplicate remote entries
            // are not removed.
            try
            {
                SqlSugarContext dbContext = new SqlSugarContext();
                using (SqlSugarScope dbContextClient = dbContext.DbContext)
                {
                    var areaListData = dbContextClient.Queryable<BA_SysArea>().ToList();
                    var personListData = dbContextClient.Queryable<OR_Person>().ToList();
                    var entypDataList = dbContextClient.Queryable<BA_SysEnType>().ToList();
                    var sysRolesDataList = dbContextClient.Queryable<AC_SysRoles>().ToList();
                    // The terminal type id chooses which customers both phases handle.
                    var typeId = dbContextClient.Queryable<BA_SysEnType>().Where(w => w.Describe == "客户类型" && w.Name == "终端")?.First().Id ?? 0;
                    //获取业务数据库数据
                    var custData = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == typeId && w.IsSyncYida != true)
                        .ToList();
                    //添加
                    foreach (var cust in custData)
                    {
                        Console.WriteLine("name：：" + cust.CompanyName);
                        // The lookup filter holds only the customer code.
                        Dictionary<string, object> cFormData = new Dictionary<string, object>
                        {
                            { AllCore.field_custCode??"",cust.CusCode}
                        };
                        var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_terminalCust, cFormData, "1", "100"))?.result?.data;
                        // A null reply or an empty list counts as "not present remotely", and only
                        // then are names resolved and an entry added.
                        if (getListDetailsModels is null || getListDetailsModels?.Count() == 0)
                        {
                            Console.WriteLine("宜搭不存在此客户");
                            // An area id with no row gives an empty name.
                            string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.Province)?.Name ?? "" : "";
                            string city = cust.City.HasValue && cust.City != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.City)?.Name ?? "" : "";
                            string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                            string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                            var status = cust.Status == true ? "启用" : "停用";
                            string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                            string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";
                            string quy = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                            // Both coordinates must parse as decimals, or the field is sent empty.
                            // This pass writes it to field_custCoordinate3.
                            string longlat = decimal.TryParse(cust.Longtiude, out decimal lng) && decimal.TryParse(cust.Latitude, out decimal lat) ? $"{Math.Round(lng, 4)},{Math.Round(lat, 4)}" : "";

                            Dictionary<string, string> custFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate3??"",longlat}

                            };
                            var yidaId = PublicOptions.Add(AllCore.formid_terminalCust, custFormData);
                            // Unlike the other passes, a failed add is logged as well.
                            if (yidaId != "")
                            {
                                cust.IsSyncYida = true;
                                dbContextClient.Updateable(cust).ExecuteCommand();
                                Console.WriteLine("添加一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条成功：" + cust.CompanyName, "OP");
                            }
                            else
                            {
                                Console.WriteLine("添加一条失败：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条失败：" + cust.CompanyName, "OP");
                            }
                        }
                        else
                        {
                            // A customer already present remotely is marked synced without sending
                            // its data. Its remote values change only if the update phase later
                            // picks it up.
                            cust.IsSyncYida = true;
                            dbContextClient.Updateable(cust).ExecuteCommand();
                        }
                    }
                    // The cutoff is one day before now, as in the channel pass.
                    DateTime nowTime = DateTime.Now.AddDays(-1);
                    var custData2 = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == typeId
                    && w.IsSyncYida == true
                    && w.UpdateTime > nowTime).ToList();

                    // Each customer is wrapped in its own catch, so one failure does not stop the
                    // loop.
                    foreach (var cust in custData2)
                    {
                        try
                        {
                            // First is used here instead of FirstOrDefault. An area id with no row
                            // throws, and the catch below skips that customer's update.
                            string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.First(w => w.Id == cust.Province)?.Name ?? "" : "";
                            string city = cust.City.HasValue && cust.City != 0 ? areaListData.First(w => w.Id == cust.City)?.Name ?? "" : "";
                            string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                            string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                            var status = cust.Status == true ? "启用" : "停用";
                            string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                            string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";
                            string quy = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                            // Blank coordinates give "". Other text goes through
                            // Convert.ToDecimal, and text that is not numeric throws into the
                            // per-customer catch.
                            string longlat = (string.IsNullOrWhiteSpace(cust.Longtiude) || string.IsNullOrWhiteSpace(cust.Latitude)) ? "" : $"{Math.Round(Convert.ToDecimal(cust.Longtiude), 4)},{Math.Round(Convert.ToDecimal(cust.Latitude), 4)}";
                            Dictionary<string, string> upCustFormData1 = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""},
                                { AllCore.field_custCoordinate3??"",longlat}

                            };
                            // The search filter holds only the customer code.
                            Dictionary<string, object> upCustFormData = new Dictionary<string, object>
                            {
                                { AllCore.field_custCode??"",cust.CusCode}
                            };
                            var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_terminalCust, upCustFormData, "1", "100"))?.result?.data;
                            // A null data list throws here and is caught per customer. A missing
                            // entry gives "", so the re-add branch below runs for it.
                            string formInstId = getListDetailsModels.FirstOrDefault()?.formInstId ?? "";

                            //修改
                            var upflag = PublicOptions.Update(formInstId, upCustFormData1);


                            // On success, only the console and the log record it, because the row
                            // is already marked synced.
                            if (upflag)
                            {
                                Console.WriteLine("编辑一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("编辑一条成功：" + cust.CompanyName, "OP");
                                
                            }
                            else
                            {
                                // An entry is re-added only when none was found.
                                if (formInstId == "")
                                {
                                    // The re-add sends the same payload built for the update,
                                    // coordinate included.
                                    var yidaId = PublicOptions.Add(AllCore.formid_terminalCust, upCustFormData1);
                                    if (yidaId != "")
                                    {
                                        cust.IsSyncYida = true;
                                        dbContextClient.Updateable(cust).ExecuteCommand();
                                        Console.WriteLine("补，添加一条成功：" + cust.CompanyName);
                                        LogHelper.WriteLog("补，添加一条成功：" + cust.CompanyName, "OP");
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged here, with the customer code,
                            // not the full stack trace.
                            LogHelper.WriteLog($"{cust.CusCode}更新出错：{ex.Message}", "OP");
                        }
                    }
                    // Contacts are taken only for the customers changed since the cutoff, and only
                    // those already marked as synced.
                    var idcust = custData2.Select(s => s.Id).ToList();
                    var contactsdata = dbContextClient.Queryable<CUS_Contacts>().Where(w => w.IsSyncYida == true && idcust.Contains(w.IdCustomer)).ToList();
                    foreach (var contacts in contactsdata)
                    {

                        string buName = sysRolesDataList.FirstOrDefault(f => f.Id == contacts.IdDivision)?.Name ?? "";
                        // A parent is normally found because contacts were filtered by these ids.
                        // A null parent is skipped by the check below.
                        var cust = custData2.FirstOrDefault(f => f.Id == contacts.IdCustomer);
                        var status = cust?.Status == true ? "启用" : "停用";
                        string sales = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.Name ?? "";
                        string userId = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.PsnNum ?? "";
                        string area = entypDataList.FirstOrDefault(f => f.Id == cust?.AreaId)?.Name ?? "";

                        if (contacts.IsSyncYida && cust != null)
                        {
                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_buName??"",buName??""},
                                {AllCore.field_companyName??"",cust?.CompanyName??"" },
                                {AllCore.field_companyCode??"",cust?.CusCode??"" },
                                { AllCore.field_contactName??"",contacts.Name??""},
                                { AllCore.field_contactPhone??"",contacts.MobilePhone??""},
                                { AllCore.field_email??"",contacts.Mail??""},
                                { AllCore.field_contactState??"",status??""},
                                { AllCore.field_sales??"",sales??""},
                                { AllCore.field_contactSalesUserId??"",userId??""},
                                { AllCore.field_area??"",area??""}
                            };

                            // Prints a fixed marker for each contact that passed the check.
                            Console.WriteLine("11");
                            // Only a contact with a stored remote id is updated.
                            if (contacts.YidaId != "" && contacts.YidaId != null)
                            {

                                //修改
                                var upflag = PublicOptions.Update(contacts.YidaId, upCustFormData);
                                Console.WriteLine(upflag);
                                if (upflag)
                                {
                                    Console.WriteLine("客户的联系人编辑一条成功：" + contacts.Name);
                                    LogHelper.WriteLog("需要更新的终端客户的联系人编辑一条成功：" + contacts.Name, "OP");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-customer catch ends the rest of this pass and is
                // logged with its full text.
                LogHelper.WriteLog(ex.ToString(), "同步终端客户数据到宜搭");
            }

        }
        /// <summary>
        /// Follows the same three phases as SyncTerminalCustomerToYida, with two differences.
        /// Neither payload carries a coordinate field. A failed update is logged as a failure and
        /// never leads to a re-add.
        /// </summary>
        public static void SyncTerminalCustomerToYida_T()
        {
            try
            {
                SqlSugarContext dbContext = new SqlSugarContext();
                using (SqlSugarScope dbContextClient = dbContext.DbContext)
                {
                    var areaListData = dbContextClient.Queryable<BA_SysArea>().ToList();
                    var personListData = dbContextClient.Queryable<OR_Person>().ToList();
                    var entypDataList = dbContextClient.Queryable<BA_SysEnType>().ToList();
                    var sysRolesDataList = dbContextClient.Queryable<AC_SysRoles>().ToList();
                    // Terminal customers are chosen by this enum-type id.
                    var typeId = dbContextClient.Queryable<BA_SysEnType>().Where(w => w.Describe == "客户类型" && w.Name == "终端")?.First().Id ?? 0;
                    //获取业务数据库数据
                    var custData = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == typeId && w.IsSyncYida != true)
                        .ToList();
                    //添加
                    foreach (var cust in custData)
                    {
                        Console.WriteLine("name：：" + cust.CompanyName);
                        // The lookup filter holds only the customer code.
                        Dictionary<string, object> cFormData = new Dictionary<string, object>
                        {
                            { AllCore.field_custCode??"",cust.CusCode}
                        };
                        var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_terminalCust, cFormData, "1", "100"))?.result?.data;
                        // A null reply or an empty list counts as "not present remotely", and only
                        // then is an entry added.
                        if (getListDetailsModels is null || getListDetailsModels?.Count() == 0)
                        {
                            Console.WriteLine("宜搭不存在此客户");
                            // An area id with no row gives an empty name.
                            string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.Province)?.Name ?? "" : "";
                            string city = cust.City.HasValue && cust.City != 0 ? areaListData.FirstOrDefault(w => w.Id == cust.City)?.Name ?? "" : "";
                            string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                            string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                            var status = cust.Status == true ? "启用" : "停用";
                            string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                            string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";
                            string quy = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                            // The same fields as the terminal pass are sent, except the
                            // coordinate.
                            Dictionary<string, string> custFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""}

                            };
                            var yidaId = PublicOptions.Add(AllCore.formid_terminalCust, custFormData);
                            if (yidaId != "")
                            {
                                cust.IsSyncYida = true;
                                dbContextClient.Updateable(cust).ExecuteCommand();
                                Console.WriteLine("添加一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条成功：" + cust.CompanyName, "OP");
                            }
                            else
                            {
                                Console.WriteLine("添加一条失败：" + cust.CompanyName);
                                LogHelper.WriteLog("添加一条失败：" + cust.CompanyName, "OP");
                            }
                        }
                        else
                        {
                            // A customer already present remotely is marked synced without sending
                            // its data.
                            cust.IsSyncYida = true;
                            dbContextClient.Updateable(cust).ExecuteCommand();
                        }
                    }
                    // The cutoff is one day before now, so only rows changed in the last 24 hours
                    // are updated.
                    DateTime nowTime = DateTime.Now.AddDays(-1);
                    var custData2 = dbContextClient.Queryable<CUS_Customer>().Where(w => w.CustomerTypeId == typeId
                    && w.IsSyncYida == true
                    && w.UpdateTime > nowTime).ToList();

                    foreach (var cust in custData2)
                    {
                        try
                        {

                            // First throws for an area id with no row. The per-customer catch then
                            // skips that customer.
                            string province = cust.Province.HasValue && cust.Province != 0 ? areaListData.First(w => w.Id == cust.Province)?.Name ?? "" : "";
                            string city = cust.City.HasValue && cust.City != 0 ? areaListData.First(w => w.Id == cust.City)?.Name ?? "" : "";
                            string userId = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.PsnNum ?? "";
                            string userName = personListData.FirstOrDefault(f => f.Id == cust.SalesRepresentativer)?.Name ?? "";
                            var status = cust.Status == true ? "启用" : "停用";
                            string rj = entypDataList.FirstOrDefault(f => f.Id == cust.Nature)?.Name ?? "";
                            string bu = sysRolesDataList.FirstOrDefault(f => f.Id == cust.BusinessDivision)?.Name ?? "";
                            string quy = entypDataList.FirstOrDefault(f => f.Id == cust.AreaId)?.Name ?? "";
                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_custCode??"",cust.CusCode??""},
                                { AllCore.field_custName??"",cust.CompanyName??""},
                                { AllCore.field_province??"",province??""},
                                { AllCore.field_salesUserId??"",userId??""},
                                { AllCore.field_salesName??"",userName??""},
                                { AllCore.field_custState??"",status??""},
                                { AllCore.field_custCity??"",city??""},
                                { AllCore.field_custArea??"",quy??""},
                                { AllCore.field_custAddress??"",cust.Address??""},
                                { AllCore.field_custNature??"",rj??""},
                                { AllCore.field_custPhone??"",cust.Tel??""},
                                { AllCore.field_custBu??"",bu??""},
                                { AllCore.field_custPostCode??"",cust.PostCode??""}

                            };
                            Dictionary<string, object> upCustFormData2 = new Dictionary<string, object>
                            {
                                { AllCore.field_custCode??"",cust.CusCode}
                            };
                            var getListDetailsModels = JsonConvert.DeserializeObject<resultData>(PublicOptions.GetListDetails(AllCore.formid_terminalCust, upCustFormData2, "1", "100"))?.result?.data;
                            // There is no "" fallback here: when nothing matches, formInstId is
                            // null and is passed to Update as is.
                            string formInstId = getListDetailsModels.FirstOrDefault()?.formInstId;

                            //修改
                            var upflag = PublicOptions.Update(formInstId, upCustFormData);
                           

                            // Success and failure are both logged, and neither branch touches the
                            // database row.
                            if (upflag)
                            {
                                Console.WriteLine("编辑一条成功：" + cust.CompanyName);
                                LogHelper.WriteLog("编辑一条成功：" + cust.CompanyName, "OP");
                            }
                            else
                            {
                                Console.WriteLine("编辑一条失败：" + cust.CompanyName);
                                LogHelper.WriteLog("编辑一条失败：" + cust.CompanyName, "OP");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged, with the customer code.
                            LogHelper.WriteLog($"{cust.CusCode}更新出错：{ex.Message}", "OP");
                        }
                    }
                    // Contacts are taken only for the customers changed since the cutoff, and only
                    // those already marked as synced.
                    var idcust = custData2.Select(s => s.Id).ToList();
                    var contactsdata = dbContextClient.Queryable<CUS_Contacts>().Where(w => w.IsSyncYida == true && idcust.Contains(w.IdCustomer)).ToList();
                    foreach (var contacts in contactsdata)
                    {

                        string buName = sysRolesDataList.FirstOrDefault(f => f.Id == contacts.IdDivision)?.Name ?? "";
                        var cust = custData2.FirstOrDefault(f => f.Id == contacts.IdCustomer);
                        var status = cust?.Status == true ? "启用" : "停用";
                        string sales = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.Name ?? "";
                        string userId = personListData.FirstOrDefault(f => f.Id == cust?.SalesRepresentativer)?.PsnNum ?? "";
                        string area = entypDataList.FirstOrDefault(f => f.Id == cust?.AreaId)?.Name ?? "";

                        if (contacts.IsSyncYida && cust != null)
                        {
                            Dictionary<string, string> upCustFormData = new Dictionary<string, string>
                            {
                                { AllCore.field_buName??"",buName??""},
                                {AllCore.field_companyName??"",cust?.CompanyName??"" },
                                {AllCore.field_companyCode??"",cust?.CusCode??"" },
                                { AllCore.field_contactName??"",contacts.Name??""},
                                { AllCore.field_contactPhone??"",contacts.MobilePhone??""},
                                { AllCore.field_email??"",contacts.Mail??""},
                                { AllCore.field_contactState??"",status??""},
                                { AllCore.field_sales??"",sales??""},
                                { AllCore.field_contactSalesUserId??"",userId??""},
                                { AllCore.field_area??"",area??""}
                            };

                            // Prints a fixed marker for each contact that passed the check.
                            Console.WriteLine("11");
                            // Only a contact with a stored remote id is updated.
                            if (contacts.YidaId != "" && contacts.YidaId != null)
                            {

                                //修改
                                var upflag = PublicOptions.Update(contacts.YidaId, upCustFormData);
                                Console.WriteLine(upflag);
                                if (upflag)
                                {
                                    Console.WriteLine("客户的联系人编辑一条成功：" + contacts.Name);
                                    LogHelper.WriteLog("需要更新的终端客户的联系人编辑一条成功：" + contacts.Name, "OP");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-customer catch ends the rest of this run and is
                // logged with its full text.
                LogHelper.WriteLog(ex.ToString(), "同步终端客户数据到宜搭");
            }

        }

        /// <summary>
        /// The root object that GetListDetails JSON is read into. Json.NET matches property names
        /// without regard to case by default, so lower-case C# names still bind.
        /// </summary>
        public class resultData
        {
            public pageModel result { get; set; }
            public bool success { get; set; }
        }
        /// <summary>
        /// One page of entries. The distribution paging loop stops on an empty data list, not on
        /// totalCount or currentPage.
        /// </summary>
        public class pageModel
        {
            public List<dataModel> data { get; set; }
            public int totalCount { get; set; }
            public int currentPage { get; set; }
        }
        /// <summary>
        /// One remote entry. formInstId is the id passed to Update and Delete. gmtCreate is text
        /// parsed as a date to choose which duplicate is kept. formdata holds the field values.
        /// </summary>
        public class dataModel
        {
            public string formInstId { get; set; }
            public string gmtCreate { get; set; }
            public formdataModel formdata { get; set; }
        }
        /// <summary>
        /// Only the textField_kv0cmg9c field is read. The distribution pass takes it as the entry's
        /// customer code.
        /// </summary>
        public class formdataModel
        {
            public string textField_kv0cmg9c { get; set; }
        }
        /// <summary>
        /// Pairs a remote instance id with the customer code read from that entry. The distribution
        /// pass uses it both for the code comparison and to find which entry to update or delete.
        /// </summary>
        public class idcodeModel
        {
            public string yidaId { get; set; }
            public string code { get; set; }
        }
    }
}
