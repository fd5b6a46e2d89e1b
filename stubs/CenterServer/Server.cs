// Stand-in for the central data-exchange web interface: answers UploadTableData and
// DownloadTableData as ClientThread calls them, over a folder of one JSON file per table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CenterServer
{
    /// <summary>
    /// A table's file is {"keys": [...], "VERSIONUPDATE_DATE": "yyyy/MM/dd HH:mm:ss", "rows": [...]},
    /// named after the table. Replies are {"error": ..., "msg": ..., "rows": [...]}: "1" done,
    /// "2" some uploaded rows refused, "0" failed.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly int pageSize;

        public Server(int port, string dataFolder, int pageSize = 100)
        {
            this.dataFolder = dataFolder;
            this.pageSize = pageSize;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string reply = "";
                if (context.Request.HttpMethod == "POST")
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        reply = Answer(context.Request.Url.AbsolutePath.Trim('/'), ParseForm(reader.ReadToEnd())).ToString(Formatting.None);
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        private JObject Answer(string interfaceName, Dictionary<string, string> form)
        {
            try
            {
                string tableName = form["TABLENAME"];
                if (interfaceName == "UploadTableData")
                {
                    return Upload(tableName, JArray.Parse(form["JSONSTRING"]));
                }
                if (interfaceName != "DownloadTableData")
                {
                    return Reply("0", "unknown interface: " + interfaceName, new JArray());
                }
                JObject parameter = JObject.Parse(form["JSONPARAMETER"]);
                if (tableName == "HIGHWAY_EXCHANGE.T_DOWNUPDATE")
                {
                    string versionTable = (string)parameter["TABLENAME"];
                    JObject version = new JObject();
                    version["TABLENAME"] = versionTable;
                    version["VERSIONUPDATE_DATE"] = Load(versionTable)["VERSIONUPDATE_DATE"];
                    return Reply("1", "", new JArray(version));
                }
                JArray rows = (JArray)Load(tableName)["rows"];
                if ((string)parameter["TOTALNUMBER"] == "true")
                {
                    JObject total = new JObject();
                    total["numcount"] = rows.Count;
                    total["numpage"] = (rows.Count + pageSize - 1) / pageSize;
                    return Reply("1", "", new JArray(total));
                }
                int page = int.Parse((string)parameter["PAGE"]);
                return Reply("1", "", new JArray(rows.Skip((page - 1) * pageSize).Take(pageSize)));
            }
            catch (JsonException e)
            {
                return Reply("0", "unreadable JSON: " + e.Message, new JArray());
            }
            catch (Exception e)
            {
                return Reply("0", e.Message, new JArray());
            }
        }

        /// <summary>
        /// Adds the rows whose keys the table does not hold yet, and returns the others' keys.
        /// </summary>
        private JObject Upload(string tableName, JArray batch)
        {
            JObject table = Load(tableName);
            JArray keys = (JArray)table["keys"];
            JArray rows = (JArray)table["rows"];
            JArray refused = new JArray();
            int added = 0;
            foreach (JObject row in batch)
            {
                if (rows.Any(stored => keys.All(key => SameValue(stored[(string)key], row[(string)key]))))
                {
                    JObject rowKeys = new JObject();
                    foreach (JToken key in keys)
                    {
                        rowKeys[(string)key] = row[(string)key];
                    }
                    refused.Add(rowKeys);
                }
                else
                {
                    rows.Add(row);
                    added++;
                }
            }
            if (added > 0)
            {
                table["VERSIONUPDATE_DATE"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                File.WriteAllText(TablePath(tableName), table.ToString(Formatting.Indented));
            }
            if (refused.Count == 0)
            {
                return Reply("1", "", new JArray());
            }
            return Reply("2", refused.Count + " rows stand already", refused);
        }

        /// <summary>
        /// Values compare as numbers where both are numbers, so 1 and 1.0 are one key.
        /// </summary>
        private static bool SameValue(JToken stored, JToken uploaded)
        {
            string storedText = stored == null ? "" : stored.ToString(Formatting.None).Trim('"');
            string uploadedText = uploaded == null ? "" : uploaded.ToString(Formatting.None).Trim('"');
            decimal storedNumber;
            decimal uploadedNumber;
            if (decimal.TryParse(storedText, NumberStyles.Float, CultureInfo.InvariantCulture, out storedNumber) &&
                decimal.TryParse(uploadedText, NumberStyles.Float, CultureInfo.InvariantCulture, out uploadedNumber))
            {
                return storedNumber == uploadedNumber;
            }
            return storedText == uploadedText;
        }

        private string TablePath(string tableName)
        {
            return Path.Combine(dataFolder, tableName + ".json");
        }

        private JObject Load(string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName) || !File.Exists(TablePath(tableName)))
            {
                throw new InvalidOperationException("unknown table: " + tableName);
            }
            return JObject.Parse(File.ReadAllText(TablePath(tableName)));
        }

        private static JObject Reply(string error, string msg, JArray rows)
        {
            JObject reply = new JObject();
            reply["error"] = error;
            reply["msg"] = msg;
            reply["rows"] = rows;
            return reply;
        }
    }
}
