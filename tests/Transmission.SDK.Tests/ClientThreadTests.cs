using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Transmission.SDK.ThreadPool;
using Xunit;

namespace Transmission.SDK.Tests
{
    public class ClientThreadTests : IDisposable
    {
        private const string TopTable = "HIGHWAY_STORAGE.T_TEST_UPLOAD";
        private const string DownTable = "HIGHWAY_STORAGE.T_TEST_DOWNLOAD";

        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own fresh folder from
        /// the GUID.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "center-" + Guid.NewGuid().ToString("N"));
        private readonly int port;
        private readonly CenterServer.Server center;

        public ClientThreadTests()
        {
            Directory.CreateDirectory(dataFolder);
            // Binding to port 0 makes the system choose a free port. The probe is stopped so the
            // server can listen on that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // A page size of 2 splits the download test's five center rows into (5 + 2 - 1) / 2 =
            // 3 pages.
            center = new CenterServer.Server(port, dataFolder, 2);
            center.Start();
        }

        public void Dispose()
        {
            center.Dispose();
            Directory.Delete(dataFolder, true);
        }

        /// <summary>
        /// The host's configuration: one table, as IConfigInterface hands it to ClientThread.
        /// </summary>
        private sealed class Config : IConfigInterface
        {
            /// <summary>
            /// The fields are public so each config builder fills only the maps its table needs,
            /// leaving the others empty.
            /// </summary>
            public Hashtable TableNames = new Hashtable();
            public Hashtable AllDataSql = new Hashtable();
            public Hashtable CreateDateNames = new Hashtable();
            public Hashtable TableDatas = new Hashtable();
            public Hashtable StateNames = new Hashtable();
            public Hashtable Times = new Hashtable();
            public Hashtable MaxDataQuantities = new Hashtable();

            public Hashtable onTableNameList() { return TableNames; }
            public Hashtable onAllDataSql() { return AllDataSql; }
            public Hashtable onCreateDateName() { return CreateDateNames; }
            public Hashtable onTableDatas() { return TableDatas; }
            public Hashtable onStateNames() { return StateNames; }
            public Hashtable onTimeList() { return Times; }
            public Hashtable onMaxDataQuantityList() { return MaxDataQuantities; }
        }

        private ClientThread NewClient(Config config)
        {
            ClientThread client = new ClientThread();
            // "S01,S02" names two codes. The download test expects one version row for each of
            // them.
            client.setConfiguration("http://127.0.0.1:" + port, "E01", "S01,S02", "1", "SHOP1", "00-00", "M1");
            client.setConfigThread(config);
            return client;
        }

        /// <summary>
        /// The host's UI thread: one WinForms message loop for all tests.
        /// </summary>
        private static readonly Control ui = StartUi();

        private static Control StartUi()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                // Reading Handle forces the window to be created on this thread, so Invoke has a
                // window to marshal to. ready is set only after that, so StartUi never returns a
                // control that is not yet usable.
                control = new Control();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            });
            // A background thread does not keep the test process alive after the tests end.
            thread.IsBackground = true;
            // WinForms needs an STA thread for its windows and message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        /// <summary>
        /// Calls onState on the UI thread, as a host does, and waits until the table reports its
        /// end; returns that report.
        /// </summary>
        private static string RunUntilEnd(ClientThread client, bool upload)
        {
            string result = null;
            // The handlers are attached before onState so an early end report is not missed. They
            // may set result on another thread while the loop below polls it.
            client.UploadStringEvent += (info, text) => { if (!info.StartToEnd) result = text; };
            client.DownloadStringEvent += (info, text) => { if (!info.StartToEnd) result = text; };
            client.IsUpload(upload);
            // Only one direction is switched on per run, so the single end report belongs to the
            // table under test.
            client.IsDownload(!upload);
            bool started = false;
            // Invoke blocks until onState has returned on the UI thread. The tests expect false
            // only for an incomplete configuration.
            ui.Invoke(new Action(() => started = client.onState(Database.Helper())));
            Assert.True(started);
            // Polls every 200 ms for up to 90 seconds. If no end report arrives, Assert.NotNull
            // fails the test.
            DateTime deadline = DateTime.Now.AddSeconds(90);
            while (result == null && DateTime.Now < deadline)
            {
                Thread.Sleep(200);
            }
            Assert.NotNull(result);
            return result;
        }

        private void WriteCenterTable(string tableName, string version, JArray rows)
        {
            JObject table = new JObject();
            table["keys"] = new JArray("ID");
            table["VERSIONUPDATE_DATE"] = version;
            table["rows"] = rows;
            File.WriteAllText(Path.Combine(dataFolder, tableName + ".json"), table.ToString());
        }

        private JArray CenterRows(string tableName)
        {
            return (JArray)JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, tableName + ".json")))["rows"];
        }

        private static Config UploadConfig(string filter)
        {
            Config config = new Config();
            config.TableNames[TopTable] = "TOP";
            config.AllDataSql[TopTable] = "SELECT * FROM " + TopTable + " WHERE TRANSFER_STATE = 0";
            config.CreateDateNames[TopTable] = "CREATE_DATE";
            config.TableDatas[TopTable] = new TopParameter(TopTable, new Dictionary<string, DataCheckHelper.ValueType> { { "ID", DataCheckHelper.ValueType.Number } }, filter);
            config.StateNames[TopTable] = "TRANSFER_STATE";
            config.Times[TopTable] = 1;
            // With a cap of 2, the three rows in the first test exceed one batch.
            config.MaxDataQuantities[TopTable] = 2;
            return config;
        }

        private static void CreateUploadTable(params string[] names)
        {
            Database.Helper().ExcuteSql("DROP TABLE IF EXISTS " + TopTable);
            Database.Helper().ExcuteSql("CREATE TABLE " + TopTable + " (ID NUMBER(10), NAME VARCHAR2(50), TRANSFER_STATE NUMBER(1), CREATE_DATE DATE)");
            for (int i = 0; i < names.Length; i++)
            {
                // Rows get IDs 1 to n in the order of names, and all start unsent at
                // TRANSFER_STATE 0.
                Database.Execute("INSERT INTO " + TopTable + " VALUES (:P0, :P1, 0, SYSDATE)", i + 1, names[i]);
            }
        }

        private static decimal[] SentIds()
        {
            // 9 is the state the tests expect on rows the center accepted.
            return Database.Helper().ExcuteSqlGetDataSet("SELECT ID FROM " + TopTable + " WHERE TRANSFER_STATE = 9 ORDER BY ID").Tables[0]
                .Rows.Cast<DataRow>().Select(row => (decimal)row["ID"]).ToArray();
        }

        [Fact]
        public void UploadSendsRowsInBatchesAndMarksThemSent()
        {
            CreateUploadTable("a", "b", "c");
            WriteCenterTable(TopTable, "", new JArray());

            string result = RunUntilEnd(NewClient(UploadConfig(null)), true);

            Assert.Contains("上传总条数:3 成功条数:3 智能过滤(不改变状态):0 失败条数:0", result);
            Assert.Equal(new[] { "a", "b", "c" }, CenterRows(TopTable).Select(row => (string)row["NAME"]).ToArray());
            Assert.Equal(new[] { 1m, 2m, 3m }, SentIds());
        }

        [Fact]
        public void UploadLeavesRefusedAndFilteredRowsUnmarked()
        {
            CreateUploadTable("a", "b", "c", "skip");
            // The center already holds ID 2, so it refuses the uploaded row 2 and reports it with
            // error "2".
            WriteCenterTable(TopTable, "", new JArray(JObject.Parse("{\"ID\": 2, \"NAME\": \"center\"}")));

            ClientThread client = NewClient(UploadConfig("NAME = 'skip'"));
            client.setVipStartUp(new List<string> { TopTable });
            DateTime start = DateTime.Now;

            string result = RunUntilEnd(client, true);

            // A VIP table starts at once, not on the queue's next 10-second tick.
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(8));

            // Of the four rows, 1 and 3 are accepted, 2 is refused and counted as failed, and
            // "skip" (ID 4) matches the filter. Only rows 1 and 3 reach state 9.
            Assert.Contains("上传总条数:4 成功条数:2 智能过滤(不改变状态):1 失败条数:1", result);
            Assert.Equal(new[] { 1m, 3m }, SentIds());
            // The refused upload does not overwrite the center's own row 2.
            Assert.Equal("center", (string)CenterRows(TopTable).Single(row => (int)row["ID"] == 2)["NAME"]);
        }

        private static Config DownloadConfig()
        {
            Config config = new Config();
            config.TableNames[DownTable] = "DOWN";
            config.AllDataSql[DownTable] = "SELECT * FROM " + DownTable;
            // The last array's condition, LOCKED = 1, matches local row 3. The test expects that
            // row to be counted under 智能过滤(整行数据) and left unchanged.
            config.TableDatas[DownTable] = new DownParameter(
                new Dictionary<string, DataCheckHelper.ValueType> { { "ID", DataCheckHelper.ValueType.Number } },
                new Dictionary<string, DataCheckHelper.CheckType> { { "NAME", DataCheckHelper.CheckType.String }, { "PRICE", DataCheckHelper.CheckType.Number } },
                new Dictionary<string, DataCheckHelper.ValueType> { { "ID", DataCheckHelper.ValueType.Number }, { "NAME", DataCheckHelper.ValueType.String }, { "PRICE", DataCheckHelper.ValueType.Number } },
                false, new string[] { null }, new[] { "LOCKED = 1" });
            config.Times[DownTable] = 1;
            return config;
        }

        [Fact]
        public void DownloadInsertsUpdatesCountsAndRecordsTheVersion()
        {
            Database.Helper().ExcuteSql("DROP TABLE IF EXISTS " + DownTable);
            Database.Helper().ExcuteSql("CREATE TABLE " + DownTable + " (ID NUMBER(10), NAME VARCHAR2(50), PRICE NUMBER(10,2), LOCKED NUMBER(1))");
            // 1000 rows ahead of them put the center's rows on the second page of local data.
            Database.Execute("INSERT INTO " + DownTable + " SELECT SEQ + 1000, :P0, 0, 0 FROM seq_1_to_1000", "filler");
            // Local rows 1 to 3 are set up to give one match, one change and one locked row
            // against the center's copies.
            Database.Execute("INSERT INTO " + DownTable + " VALUES (1, :P0, 2.5, 0)", "same");
            Database.Execute("INSERT INTO " + DownTable + " VALUES (2, :P0, 1, 0)", "old");
            Database.Execute("INSERT INTO " + DownTable + " VALUES (3, :P0, 1, 1)", "locked");
            // With no recorded version for this table, the first run takes the center's version as
            // new and downloads.
            Database.Execute("DELETE FROM HIGHWAY_EXCHANGE.T_DOWNUPDATE WHERE TABLENAME = :P0", DownTable);
            // Row 1 matches because PRICE is compared as a number (2.50 equals 2.5). Row 2 has a
            // new name, row 3 is locked, and rows 4 and 5 are new. That gives 1 updated, 2 added,
            // 1 same and 1 filtered out of 5.
            WriteCenterTable(DownTable, "2026/12/01 10:00:00", JArray.Parse(
                "[{ID:1,NAME:'same',PRICE:2.50},{ID:2,NAME:'new',PRICE:3},{ID:3,NAME:'center',PRICE:9},{ID:4,NAME:'added',PRICE:4.25},{ID:5,NAME:'added too',PRICE:5}]"));

            string result = RunUntilEnd(NewClient(DownloadConfig()), false);

            Assert.Contains("下发数据总条数:5 更新成功:1 添加成功:2 相同数据:1 智能过滤(整行数据):1", result);
            DataTable local = Database.Helper().ExcuteSqlGetDataSet("SELECT ID, NAME, PRICE FROM " + DownTable + " WHERE ID < 1000 ORDER BY ID").Tables[0];
            Assert.Equal(new[] { "same", "new", "locked", "added", "added too" }, local.Rows.Cast<DataRow>().Select(row => (string)row["NAME"]).ToArray());
            Assert.Equal(4.25m, local.Rows[3]["PRICE"]);
            DataTable versions = Database.Helper().ExcuteSqlGetDataSet("SELECT SERVERPARTCODE, VERSIONUPDATE_DATE FROM HIGHWAY_EXCHANGE.T_DOWNUPDATE WHERE TABLENAME = '" + DownTable + "' ORDER BY SERVERPARTCODE").Tables[0];
            Assert.Equal(new[] { "S01", "S02" }, versions.Rows.Cast<DataRow>().Select(row => (string)row["SERVERPARTCODE"]).ToArray());
            // The center's version text is stored as a DATE value.
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), versions.Rows[0]["VERSIONUPDATE_DATE"]);

            // The local change is made after the version was recorded. The second run expects
            // nothing downloaded because the center's version is unchanged, so the local change
            // survives.
            Database.Execute("UPDATE " + DownTable + " SET NAME = :P0 WHERE ID = 2", "changed here");
            string again = RunUntilEnd(NewClient(DownloadConfig()), false);

            Assert.Contains("下发数据总条数:0 更新成功:0 添加成功:0", again);
            Assert.Equal("changed here", Database.Helper().ExcuteSqlBackData("SELECT NAME FROM " + DownTable + " WHERE ID = 2"));
        }

        [Fact]
        public void OnStateRefusesAnIncompleteConfig()
        {
            Config config = UploadConfig(null);
            // Leaving the table without a parameter object makes onState return false at once.
            // That is why this test calls it directly instead of through the UI thread.
            config.TableDatas.Clear();

            Assert.False(NewClient(config).onState(Database.Helper()));
        }
    }
}
