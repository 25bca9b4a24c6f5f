// Stand-in for the 宜搭 form API, a hosted service that can't be had here: a small HTTP server on
// 127.0.0.1 that keeps the entries of every form in memory while it runs. It answers the four form
// calls that PublicOptions makes under /v1/form/: searchFormDatas, saveFormData, updateFormData
// and deleteFormData. Start it with the port as its argument: dotnet run --project stubs/Yida -- 5080
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Yida
{
    public class YidaServer : IDisposable
    {
        public class Entry
        {
            public string FormUuid { get; set; }
            public string FormInstId { get; set; }
            public DateTime GmtCreate { get; set; }
            public JObject FormData { get; set; }
        }

        /// <summary>
        /// Every entry of every form, oldest first.
        /// </summary>
        public List<Entry> Entries { get; } = new List<Entry>();

        private readonly HttpListener listener = new HttpListener();

        public YidaServer(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public static void Main(string[] args)
        {
            using (new YidaServer(int.Parse(args[0])))
            {
                Console.WriteLine($"宜搭 stand-in listening on http://127.0.0.1:{args[0]}/v1/form/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string answer;
                lock (Entries)
                {
                    answer = Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
                }
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, NameValueCollection form)
        {
            var entry = Entries.FirstOrDefault(e => e.FormInstId == form["formInstId"]);
            switch (path)
            {
                case "/v1/form/searchFormDatas.json":
                    var search = JObject.Parse(form["searchFieldJson"] ?? "{}");
                    var found = Entries.Where(e => e.FormUuid == form["formUuid"]
                        && search.Properties().All(p => (string)e.FormData[p.Name] == (string)p.Value)).Reverse().ToList();
                    int page = int.Parse(form["currentPage"] ?? "1"), size = int.Parse(form["pageSize"] ?? "10");
                    var data = found.Skip((page - 1) * size).Take(size).Select(e => new
                    {
                        formInstId = e.FormInstId,
                        gmtCreate = e.GmtCreate.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        formData = e.FormData
                    });
                    return JsonConvert.SerializeObject(new { success = true, result = new { data, currentPage = page, totalCount = found.Count } });
                case "/v1/form/saveFormData.json":
                    entry = new Entry
                    {
                        FormUuid = form["formUuid"],
                        FormInstId = "FINST-" + Guid.NewGuid().ToString("N"),
                        GmtCreate = DateTime.Now,
                        FormData = JObject.Parse(form["formDataJson"])
                    };
                    Entries.Add(entry);
                    return JsonConvert.SerializeObject(new { success = true, result = entry.FormInstId });
                case "/v1/form/updateFormData.json":
                    entry?.FormData.Merge(JObject.Parse(form["updateFormDataJson"]));
                    return JsonConvert.SerializeObject(new { success = entry != null });
                case "/v1/form/deleteFormData.json":
                    return JsonConvert.SerializeObject(new { success = Entries.Remove(entry) });
                default:
                    return null;
            }
        }
    }
}
