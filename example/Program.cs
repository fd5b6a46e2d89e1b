// Example host: does a host program's part for ClientThread (upload and download) on the stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Transmission.SDK;
using Transmission.SDK.ThreadPool;

namespace Example
{
    /// <summary>
    /// 示例配置：一张上传表(TOP)及一张下发表(DOWN)
    /// </summary>
    public class ExampleConfig : IConfigInterface
    {
        private const string TopTable = "HIGHWAY_STORAGE.T_SELLDATA";
        private const string DownTable = "HIGHWAY_STORAGE.T_COMMODITY";

        public Hashtable onTableNameList()
        {
            return new Hashtable { { TopTable, "TOP" }, { DownTable, "DOWN" } };
        }

        public Hashtable onAllDataSql()
        {
            return new Hashtable
            {
                { TopTable, "SELECT * FROM " + TopTable + " WHERE TRANSFER_STATE = 0" },
                { DownTable, "SELECT * FROM " + DownTable }
            };
        }

        public Hashtable onCreateDateName()
        {
            return new Hashtable { { TopTable, "CREATE_DATE" } };
        }

        public Hashtable onTableDatas()
        {
            return new Hashtable
            {
                { TopTable, new TopParameter(TopTable, new Dictionary<string, DataCheckHelper.ValueType> { { "SELLDATA_ID", DataCheckHelper.ValueType.Number } }) },
                { DownTable, new DownParameter(
                    new Dictionary<string, DataCheckHelper.ValueType> { { "COMMODITY_ID", DataCheckHelper.ValueType.Number } },
                    new Dictionary<string, DataCheckHelper.CheckType>
                    {
                        { "COMMODITY_NAME", DataCheckHelper.CheckType.String },
                        { "COMMODITY_PRICE", DataCheckHelper.CheckType.Number },
                        { "UPDATE_DATE", DataCheckHelper.CheckType.DateTime }
                    },
                    new Dictionary<string, DataCheckHelper.ValueType>
                    {
                        { "COMMODITY_ID", DataCheckHelper.ValueType.Number },
                        { "COMMODITY_NAME", DataCheckHelper.ValueType.String },
                        { "COMMODITY_PRICE", DataCheckHelper.ValueType.Number },
                        { "UPDATE_DATE", DataCheckHelper.ValueType.DateTime }
                    }) }
            };
        }

        public Hashtable onStateNames()
        {
            return new Hashtable { { TopTable, "TRANSFER_STATE" } };
        }

        public Hashtable onTimeList()
        {
            return new Hashtable { { TopTable, 1 }, { DownTable, 1 } };
        }

        public Hashtable onMaxDataQuantityList()
        {
            // Only the upload table gets a row cap; the download table has no entry.
            return new Hashtable { { TopTable, 50 } };
        }
    }

    public static class Program
    {
        /// <summary>
        /// 参数：接口地址、数据库服务器、端口、服务名、用户、密码；不给时用本机的替身
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string[] settings = { "http://127.0.0.1:8090", "127.0.0.1", "3306", "TRANSMISSION", "transmission", "transmission" };
            // Copies only as many arguments as were given, up to six, over the defaults. For
            // example, two arguments replace the interface address and database server, and the
            // port stays 3306. A seventh argument is ignored.
            Array.Copy(args, settings, Math.Min(args.Length, settings.Length));
            // Passing false to UTF8Encoding writes no byte order mark, so the Chinese report text
            // reaches the console as plain UTF-8.
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);

            ClientThread client = new ClientThread(settings[0], "E01", "S01", "1", "SHOP01", "00-00-00-00-00-00", "M01");
            client.setConfigThread(new ExampleConfig());
            client.IsUpload(true);
            client.IsDownload(true);

            // Holds the tables that have sent their end report. The report handlers and the timer
            // tick both touch it, so every access is under lock.
            HashSet<string> ended = new HashSet<string>();
            Action<string, bool, string> report = (tableName, startToEnd, text) =>
            {
                Console.WriteLine(text);
                // A report whose StartToEnd is false is taken as that table's end, the same test
                // RunUntilEnd uses in the tests. Because this is a set, repeated end reports from
                // one table count once.
                if (!startToEnd)
                {
                    lock (ended) { ended.Add(tableName); }
                }
            };
            client.UploadStringEvent += (info, text) => report(info.TableName, info.StartToEnd, text);
            client.DownloadStringEvent += (info, text) => report(info.TableName, info.StartToEnd, text);

            // This is a Windows Forms Timer, so Tick runs on the thread inside Application.Run,
            // this STA thread. onState is therefore called on the UI thread, as the tests do
            // through Invoke.
            Timer timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += (sender, e) =>
            {
                lock (ended)
                {
                    // Two is the number of tables ExampleConfig names, so the program exits once
                    // both have ended. The return skips the onState call below.
                    if (ended.Count == 2)
                    {
                        timer.Stop();
                        Application.Exit();
                        return;
                    }
                }
                // Until both tables end, every one-second tick calls onState again. Each call gets
                // a new OracleHelper built from settings 1 to 5: server, port, service name, user
                // and password.
                client.onState(new OracleHelper(settings[1], settings[2], settings[3], settings[4], settings[5]));
            };
            timer.Start();
            // Runs a message loop with no form, which ends only when the tick calls
            // Application.Exit.
            Application.Run();
        }
    }
}
