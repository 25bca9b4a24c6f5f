using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HH.Project.Utils.Log;

namespace AppBase
{
    /// <summary>
    /// Calls to the 宜搭 form API at YidaUrl, signed with appType, systemToken and userId from
    /// appsettings.json. A call that fails gives "" (or false) and is not retried.
    /// </summary>
    public static class PublicOptions
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// One page of every entry of a form; the response body, "" when the call fails.
        /// </summary>
        public static string GetListDetails(string formUuid, string currentPage, string pageSize)
        {
            return GetListDetails(formUuid, new Dictionary<string, object>(), currentPage, pageSize);
        }

        /// <summary>
        /// One page of the entries of a form whose fields equal every searched value, newest
        /// first; the response body, "" when the call fails.
        /// </summary>
        public static string GetListDetails(string formUuid, Dictionary<string, object> searchFields, string currentPage, string pageSize)
        {
            return Post("searchFormDatas.json", new Dictionary<string, string>
            {
                { "formUuid", formUuid },
                { "searchFieldJson", JsonConvert.SerializeObject(searchFields) },
                { "currentPage", currentPage },
                { "pageSize", pageSize }
            });
        }

        /// <summary>
        /// Adds an entry; its formInstId, "" when it was not added.
        /// </summary>
        public static string Add(string formUuid, Dictionary<string, string> formData)
        {
            string body = Post("saveFormData.json", new Dictionary<string, string>
            {
                { "formUuid", formUuid },
                { "formDataJson", JsonConvert.SerializeObject(formData) }
            });
            return Succeeded(body) ? (string)JObject.Parse(body)["result"] ?? "" : "";
        }

        /// <summary>
        /// Writes the given fields into an entry; whether 宜搭 took it.
        /// </summary>
        public static bool Update(string formInstId, Dictionary<string, string> formData)
        {
            return Succeeded(Post("updateFormData.json", new Dictionary<string, string>
            {
                { "formInstId", formInstId },
                { "updateFormDataJson", JsonConvert.SerializeObject(formData) }
            }));
        }

        /// <summary>
        /// Deletes an entry; whether 宜搭 took it.
        /// </summary>
        public static bool Delete(string formInstId)
        {
            return Succeeded(Post("deleteFormData.json", new Dictionary<string, string>
            {
                { "formInstId", formInstId }
            }));
        }

        private static bool Succeeded(string body)
        {
            return body != "" && (bool?)JObject.Parse(body)["success"] == true;
        }

        private static string Post(string api, Dictionary<string, string> fields)
        {
            fields["appType"] = AllCore.Setting("appType");
            fields["systemToken"] = AllCore.Setting("systemToken");
            fields["userId"] = AllCore.Setting("userId");
            try
            {
                using (var response = client.PostAsync($"{AllCore.Setting("YidaUrl")}/v1/form/{api}", new FormUrlEncodedContent(fields)).Result)
                {
                    return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "";
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, "宜搭接口调用失败：" + api);
                return "";
            }
        }
    }
}
