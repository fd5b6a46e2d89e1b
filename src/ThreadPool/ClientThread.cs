using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Transmission.SDK.ThreadPool
{
    /**
     * 数据流转客户端
     * Version:1.0.0
     * Date:2019-04-09
     * */
    public class ClientThread
    {
        //****************************委托声明及事件定义***************************
        public delegate void OutputResultsDownArg(DownResultInfo downResultInfo, string resultString);
        /// <summary>
        /// Raised on the upload worker thread, not on the caller's thread: once when a run starts
        /// (only if a handler is attached at that moment) and once at its end with the
        /// UploadResultInfo and its result text, so handlers that touch controls need to marshal to
        /// the UI thread themselves.
        /// </summary>
        public event OutputResultsUploadArg UploadStringEvent;
        /// <summary>
        /// Same pattern for download runs: raised on the download worker thread at start and at
        /// end, carrying the DownResultInfo with its counts of inserted, updated, identical and
        /// filtered rows.
        /// </summary>
        public event OutputResultsDownArg DownloadStringEvent;
        /// <summary>
        /// The string is either the table name with the start suffix or
        /// UploadResultInfo.toResultString() at the end of the run.
        /// </summary>
        public delegate void OutputResultsUploadArg(UploadResultInfo uploadResultInfo, string resultString);
        //*********************************变量定义*******************************
        private string _IpAddress = null;//服务器配置
        /// <summary>
        /// Passed as the account argument of every HttpDataHelper.InsertDataByJson call, for
        /// uploads, downloads and the version check alike.
        /// </summary>
        private string _CodeEndaccount = null;//结算单位编码
        private string _Serverpartcode = null;//区管理处编码
        private string _Serverpartshop_id = null;//路段编码
        private string _Shopcode = null;//服务区编码
        private string _Machinecode = null;//收费站编码
        private string _Macaddress = null;//MAC地址
        /// <summary>
        /// Built by setConfiguration and sent unchanged as the fixed parameter of every download
        /// request; onState refuses to start while it is blank, so it also marks that
        /// setConfiguration succeeded. The download path reparses it to read SERVERPARTCODE.
        /// </summary>
        private string _JsonString = null;//固定参数

        /// <summary>
        /// Both interface names are passed to HttpDataHelper.InsertDataByJson; onState checks them
        /// for blankness together with the configured address.
        /// </summary>
        private string _InterfaceNameUpload = "UploadTableData";//上传接口名称
        private string _InterfaceNameDownload = "DownloadTableData";//下载接口名称

        /// <summary>
        /// Rows per upload batch. setConfiguration only accepts values from 1 to 99, so 100 is the
        /// largest batch reachable through it; a table listed in maxDataQuantityList uses its own
        /// value instead.
        /// </summary>
        private int _MaxDataQuantity = 100;//默认每批次上送数量

        /// <summary>
        /// Compared with the part of each table key after the first dot, upper-cased; a null or
        /// empty list means every "TOP" table gets a thread.
        /// </summary>
        private List<string> _StartUpTypes = null;//启动上传特定上传数据字典
        /// <summary>
        /// Same matching rule as _StartUpTypes, applied to "DOWN" tables.
        /// </summary>
        private List<string> _StartDownTypes = null;//启动下载特定下载数据字典

        /// <summary>
        /// Matched against the full table key, not the part after the dot; a listed table's thread
        /// is started as soon as its wait count is reached, without going through the queue limit.
        /// </summary>
        private List<string> _VipStartUp = null;//插队数据

        private bool _IsUpload = false;//是否开启上传
        private bool _IsDownload = false;//是否开启下载

        /// <summary>
        /// Keys are table names of the form schema.table and values pick the direction: "TOP" for
        /// upload, "DOWN" for download; any other value gets no thread. Iterated by both
        /// OpenThreadPoolMain and timer_Tick.
        /// </summary>
        private Hashtable tableNameList = null;//数据表名称集合
        /// <summary>
        /// Per-table SELECT text: for uploads it selects the rows to send, for downloads it is
        /// wrapped in ROWNUM paging to read the local rows that incoming rows are compared with.
        /// </summary>
        private Hashtable allDataSql = null;//所有数据SQL集合
        /// <summary>
        /// Per-table column whose earliest value within a batch is sent as ENDDATE with that upload
        /// batch.
        /// </summary>
        private Hashtable createDateName = null;//创建时间字段名称集合
        /// <summary>
        /// Per-table settings object, cast to TopParameter for upload tables and to DownParameter
        /// for download tables, so each entry must match its table's direction.
        /// </summary>
        private Hashtable tableDatas = null;//数据表对象集合
        /// <summary>
        /// Per-table status column that the upload run sets to 9 for rows the interface accepted.
        /// </summary>
        private Hashtable stateNames = null;//状态标识
        /// <summary>
        /// Per-table number of OpenThreadPoolMain passes a waiting thread sits through before it is
        /// started (if listed in _VipStartUp) or queued; a table without an entry here is never
        /// started.
        /// </summary>
        private Hashtable timeList = null;//时间集合
        /// <summary>
        /// Optional per-table batch size; values are parsed with int.Parse on the worker thread,
        /// and a parse failure falls back to _MaxDataQuantity.
        /// </summary>
        private Hashtable maxDataQuantityList = null;//每批次上送数量集合

        /// <summary>
        /// Per-table pass counter compared against timeList; it keeps its value when the table's
        /// thread object is replaced and is reset to 0 only when the table is enqueued.
        /// </summary>
        private Hashtable timeCountList = null;//时间计数集合

        /// <summary>
        /// Table key to the Thread most recently built for it; a finished thread stays here until a
        /// later pass replaces it.
        /// </summary>
        private Hashtable threadList = null;//线程对象集合
        /// <summary>
        /// Wrapped with Hashtable.Synchronized because worker threads add and replace entries
        /// concurrently; every run stores a new CancellationTokenSource under its table key.
        /// </summary>
        private Hashtable tokenSourceList = null;//线程取消对象集合
        /// <summary>
        /// Tables whose wait has elapsed, in arrival order; only timer_Tick removes entries.
        /// </summary>
        private Queue<QueueInfo> listQueue = null;//延时队列集合
        /// <summary>
        /// Maximum number of tables running at once when timer_Tick starts queued threads;
        /// setConfiguration replaces it only with a positive value.
        /// </summary>
        private int _QueueMax = 6;//延时队列上限

        /// <summary>
        /// Created on the first pass and reused; as a Windows Forms timer it raises Tick on the
        /// thread whose message loop started it.
        /// </summary>
        private System.Windows.Forms.Timer timer = null;

        /**
         * 无参构造函数
         * Date：2019-04-09
         * */
        public ClientThread()
        {
        }

        /**
         * 有参构造函数
         * @param ipAddress web接口地址
         * Date：2019-04-09
         * */
        public ClientThread(string ipAddress, string codeEndaccount, string serverpartcode, 
            string serverpartshop_id, string shopcode, string macaddress, string machinecode, int maxDataQuantity = 0, int queueMax = 0)
        {
            // If ipAddress or serverpartcode is blank, setConfiguration returns without storing
            // anything, so the object stays unconfigured and onState returns false.
            setConfiguration(ipAddress, codeEndaccount, serverpartcode,
                 serverpartshop_id, shopcode, macaddress, machinecode, maxDataQuantity, queueMax);
        }

        /**
         * 接口及固定参数配置对象
         * @param ipAddress web接口地址
         * Date：2019-04-09
         * */
        public void setConfiguration(string ipAddress,string codeEndaccount, string serverpartcode, string serverpartshop_id, string shopcode, string macaddress, string machinecode, int maxDataQuantity = 0, int queueMax = 0)
        {
            // Both values are required; when either is blank every field, including values from an
            // earlier successful call, is left as it was.
            if (string.IsNullOrWhiteSpace(ipAddress) || string.IsNullOrWhiteSpace(serverpartcode))
            {
                return;
            }

            // Only 1 to 99 replaces the batch size: 0 (the default) or 250 keeps the current
            // value, which starts at 100.
            if (maxDataQuantity > 0 && maxDataQuantity < 100)
            {
                _MaxDataQuantity = maxDataQuantity;
            }

            // queueMax of 0 keeps the current limit, which is 6 unless an earlier call changed it.
            if (queueMax > 0)
            {
                _QueueMax = queueMax;
            }

            _IpAddress = ipAddress;
            // Stored as an empty string so later concatenations into request parameters never
            // receive null.
            _CodeEndaccount = codeEndaccount == null ? "" : codeEndaccount;
            _Serverpartcode = serverpartcode;
            _Serverpartshop_id = serverpartshop_id;
            _Shopcode = shopcode;
            _Machinecode = machinecode;
            _Macaddress = macaddress;

            // Written in the relaxed single-quoted form that Newtonsoft's JObject.Parse accepts,
            // because OpenDownThreads reparses this text. Values are joined as given, so a
            // SERVERPARTCODE such as "A,B" stays one string here and is split later into one
            // version row per code.
            _JsonString = "{SERVERPARTCODE:'" + serverpartcode + "',SERVERPARTSHOP_ID:'" + serverpartshop_id + "',SHOPCODE:'" + shopcode + "',MACHINECODE:'" + machinecode + "',MACADDRESS:'" + _Macaddress + "'}";
        }

        /**
         * 线程业务配置对象
         * @param ConfigInterface 配置接口
         * Date：2019-04-09
         * */
        public void setConfigThread(IConfigInterface configInterface)
        {
            // A null interface is ignored. Each table set is fetched only while its field is still
            // null, so a second call with a different IConfigInterface does not replace sets
            // already loaded.
            if (configInterface != null)
            {
                if (tableNameList == null)
                {
                    tableNameList = configInterface.onTableNameList();
                }
                if (allDataSql == null)
                {
                    allDataSql = configInterface.onAllDataSql();
                }
                if (createDateName == null)
                {
                    createDateName = configInterface.onCreateDateName();
                }
                if (tableDatas == null)
                {
                    tableDatas = configInterface.onTableDatas();
                }
                if (stateNames == null)
                {
                    stateNames = configInterface.onStateNames();
                }
                if (timeList == null)
                {
                    timeList = configInterface.onTimeList();
                }
                if (maxDataQuantityList == null)
                {
                    maxDataQuantityList = configInterface.onMaxDataQuantityList();
                }
            }
        }

        //*********************************静态变量定义*******************************
        static OracleHelper oracleHelper = null;

        /**
         * 获取数据表集合
         * @return Hashtable
         * Date：2019-04-09
         * */
        public Hashtable getTableNameList()
        {
            // Returns the live Hashtable reference, so changes made through it are seen by the
            // next OpenThreadPoolMain pass and by timer_Tick.
            return tableNameList;
        }

        /**
         * 获取所有数据SQL集合
         * @return Hashtable
         * Date：2019-04-09
         * */
        public Hashtable getAllDataSql()
        {
            return allDataSql;
        }

        /**
         * 获取起启动上传特定上传数据字典
         * @return List
         * Date：2019-04-09
         * */
        public List<string> getStartUpTypes()
        {
            // Returns the list reference given to IsUpload, or null when none was given.
            return _StartUpTypes;
        }

        /**
         * 获取起启动下载特定下载数据字典
         * @return List
         * Date：2019-04-09
         * */
        public List<string> getStartDownTypes()
        {
            return _StartDownTypes;
        }

        /**
         * 设置插队数据表
         * @param vipStartUp 插队集合
         * Date：2019-04-09
         * */
        public void setVipStartUp(List<string> vipStartUp)
        {
            // Keeps the caller's list reference; it is read on every pass, so later changes to
            // that list change which tables skip the queue.
            _VipStartUp = vipStartUp;
        }

        /**
         * 获取创建时间字段名称集合
         * @return Hashtable
         * Date：2019-04-09
         * */
        public Hashtable getCreateDateName()
        {
            return createDateName;
        }

        /**
         * 设置是否开启上传及开启上传的数据
         * @param isUpload 是否开启上传
         * @param startUpTypes 开启上传数据条件集合
         * Date：2019-04-09
         * */
        public void IsUpload(bool isUpload = false, List<string> startUpTypes = null)
        {
            // Affects only threads built on later passes; a thread already created keeps running,
            // and an existing unstarted one can still be started. Calling with no list clears the
            // filter.
            _IsUpload = isUpload;
            _StartUpTypes = startUpTypes;
        }

        /**
         * 设置是否开启下载及开启下载的数据
         * @param isDownload 是否开启下载
         * @param startDownTypes 开启下载数据条件集合
         * Date：2019-04-09
         * */
        public void IsDownload(bool isDownload = false, List<string> startDownTypes = null)
        {
            // Same rules as IsUpload, applied to "DOWN" tables.
            _IsDownload = isDownload;
            _StartDownTypes = startDownTypes;
        }

        /**
         * 线程池方法
         * Date：2019-04-09
         * */
        private void OpenThreadPoolMain()
        {
            // Collections are created on the first pass and kept across calls, so thread objects,
            // counters and the queue persist between onState calls.
            if (threadList == null)
                threadList = new Hashtable();

            if (tokenSourceList == null)
                tokenSourceList = Hashtable.Synchronized(new Hashtable());

            if (listQueue == null)
            {
                listQueue = new Queue<QueueInfo>();
            }

            if (timeCountList == null)
            {
                timeCountList = new Hashtable();
            }

            // Any exception in the loop ends the whole pass silently, so one malformed entry can
            // keep later tables from being handled on that pass.
            try
            {
                //1.遍历集合-创建或获取线程数据
                foreach (string tableName in tableNameList.Keys)
                {
                    //启动特定上传数据字典
                    if (_IsUpload && "TOP".Equals(tableNameList[tableName].ToString()))
                    {
                        // Table keys must contain a dot: Split('.')[1] on a key without one throws
                        // and ends the pass. Example: key "SALES.T_ORDER" is kept only when the
                        // list contains "T_ORDER".
                        if (_StartUpTypes != null && _StartUpTypes.Count > 0 && !_StartUpTypes.Contains(tableName.Split('.')[1].ToUpper()))
                        {
                            continue;
                        }
                    }

                    //启动特定下载数据字典
                    if (_IsDownload && "DOWN".Equals(tableNameList[tableName].ToString()))
                    {
                        // Same filter for download tables, checked against _StartDownTypes.
                        if (_StartDownTypes != null && _StartDownTypes.Count > 0 && !_StartDownTypes.Contains(tableName.Split('.')[1].ToUpper()))
                        {
                            continue;
                        }
                    }

                    // A new thread is built when the table has no entry, a null entry, or a thread
                    // that is not alive. An unstarted Thread also reports IsAlive false, so a
                    // table still waiting for its turn gets a fresh unstarted thread on each pass;
                    // its timeCountList counter is not reset by this.
                    if (!threadList.ContainsKey(tableName) || (threadList.ContainsKey(tableName) && threadList[tableName] == null) || (threadList.ContainsKey(tableName) && threadList[tableName] != null && !((Thread)threadList[tableName]).IsAlive))
                    {
                        //2.创建线程，并处理内存泄漏
                        try
                        {
                            // Upload thread only for "TOP" tables while uploads are enabled. The
                            // lambda captures the per-iteration foreach variable, so each thread
                            // keeps its own table key, and it reads the instance fields when it
                            // runs rather than when it is built.
                            if (_IsUpload && "TOP".Equals(tableNameList[tableName].ToString()))
                            {
                                Thread thread = new Thread(
                                    (e) =>
                                    {
                                        // Batch size starts from the shared default and may be
                                        // overridden per table below.
                                        int maxValue = _MaxDataQuantity;
                                        try
                                        {
                                            if (maxDataQuantityList != null && maxDataQuantityList.ContainsKey(tableName))
                                            {
                                                maxValue = int.Parse(maxDataQuantityList[tableName].ToString());
                                            }
                                        }
                                        catch { }

                                        // allDataSql, createDateName and stateNames are indexed
                                        // with ToString() here, so every upload table needs
                                        // entries in all three, and its tableDatas entry must be a
                                        // TopParameter or null.
                                        OpenTopThreads(_IpAddress, _InterfaceNameUpload, _CodeEndaccount, 
                                            _Serverpartcode, _Serverpartshop_id, _Shopcode, _Macaddress, _Machinecode, 
                                            tableName, allDataSql[tableName].ToString(), createDateName[tableName].ToString(), 
                                            (TopParameter)tableDatas[tableName], stateNames[tableName].ToString(),
                                            tokenSourceList, maxValue, UploadStringEvent);
                                    }
                                );
                                // Background threads do not keep the process alive once the
                                // foreground threads have ended.
                                thread.IsBackground = true;

                                // The indexer replaces a finished or waiting thread's entry; Add
                                // is used only for a key seen for the first time.
                                if (threadList.ContainsKey(tableName))
                                {
                                    threadList[tableName] = thread;
                                }
                                else
                                {
                                    threadList.Add(tableName, thread);
                                }

                                // The counter is created once per table and survives later thread
                                // replacements.
                                if (!timeCountList.ContainsKey(tableName))
                                {
                                    timeCountList.Add(tableName, 0);
                                }
                            }
                        }
                        catch { }

                        try
                        {
                            // A key has one direction value, so at most one of the two blocks
                            // builds a thread for it on a given pass.
                            if (_IsDownload && "DOWN".Equals(tableNameList[tableName].ToString()))
                            {
                                Thread thread = new Thread(
                                    (e) =>
                                    {
                                        // Download runs receive the fixed _JsonString and the
                                        // table's DownParameter; the cast fails for an entry of
                                        // any other type.
                                        OpenDownThreads(_IpAddress, _InterfaceNameDownload, _CodeEndaccount,
                                            tableName, allDataSql[tableName].ToString(), tokenSourceList,
                                            (DownParameter)tableDatas[tableName], _JsonString, DownloadStringEvent);
                                    }
                                );
                                thread.IsBackground = true;

                                if (threadList.ContainsKey(tableName))
                                {
                                    threadList[tableName] = thread;
                                }
                                else
                                {
                                    threadList.Add(tableName, thread);
                                }

                                if (!timeCountList.ContainsKey(tableName))
                                {
                                    timeCountList.Add(tableName, 0);
                                }
                            }
                        }
                        catch { }
                    }

                    //3.启动线程阻断线程泄漏
                    if (threadList.ContainsKey(tableName) && threadList[tableName] != null && (((Thread)threadList[tableName]).ThreadState & ThreadState.Unstarted) != 0)
                    {
                        // The wait advances only for tables present in both timeCountList and
                        // timeList; without a timeList entry the thread is built but never started
                        // or queued.
                        if (timeCountList != null && timeCountList.ContainsKey(tableName) && timeList != null && timeList.ContainsKey(tableName))
                        {
                            // One increment per pass while the stored thread is unstarted.
                            timeCountList[tableName] = int.Parse(timeCountList[tableName].ToString()) + 1;
                            // Example: with a timeList value of 3 the counts after three passes
                            // are 1, 2 and 3, and on the third pass the table is started or
                            // queued.
                            if (int.Parse(timeCountList[tableName].ToString()) >= int.Parse(timeList[tableName].ToString()))//数据等待时间
                            {
                                //插队数据
                                try
                                {

                                    // Listed tables start immediately, outside the _QueueMax
                                    // limit; Start on a thread that is already running throws, and
                                    // the catch ignores it. The table is still enqueued below, and
                                    // timer_Tick later drops that entry because the thread is no
                                    // longer unstarted.
                                    if (_VipStartUp != null && _VipStartUp.Contains(tableName))
                                    {
                                        ((Thread)threadList[tableName]).Start();
                                    }
                                }
                                catch { }

                                // A new QueueInfo is built on each pass, so duplicate detection
                                // through Contains depends on how QueueInfo defines equality.
                                QueueInfo queue = new QueueInfo();
                                queue.threadName = tableName;
                                // The size check allows adding while the count is at most the
                                // number of tables, so with 5 tables the queue can reach 6
                                // entries; when it is full the counter is not reset and the table
                                // tries again on the next pass.
                                if (listQueue != null && !listQueue.Contains(queue) && listQueue.Count <= tableNameList.Count)
                                {//新增延时队列
                                    listQueue.Enqueue(queue);

                                    if (!timeCountList.ContainsKey(tableName))
                                    {
                                        timeCountList.Add(tableName, 0);
                                    }
                                    else {
                                        // Resetting after enqueueing makes the table wait its full
                                        // timeList count again before it can be queued a second
                                        // time.
                                        timeCountList[tableName] = 0;
                                    }
                                }
                            }
                        }
                    }
                }

                //开启延时队列
                try
                {
                    // The timer is built once and started if stopped; Interval 10000 means one
                    // queue check every 10 seconds, and as a Windows Forms timer those checks run
                    // only while the thread that started it pumps messages.
                    if (timer == null)
                    {
                        timer = new System.Windows.Forms.Timer();
                        timer.Interval = 10000;
                        timer.Tick += new EventHandler(timer_Tick);
                    }
                    if (!timer.Enabled)
                    {
                        timer.Start();
                    }
                }
                catch { }
            }
            catch { }
        }

        /**
         * 上传线程封装方法
         * Date：2019-04-09
         * */
        private static void OpenTopThreads(string _IpAddress, string _InterfaceName, string _CodeEndaccount, 
            string serverpartcode, string serverpartshop_id, string shopcode, string macaddress, string machinecode,
            string tableName, string allDataSql, string createDateName,
            TopParameter tableKey, string stateName, Hashtable tokenSourceList, int maxDataQuantity = 0, OutputResultsUploadArg uploadStringEvent = null)
        {
            // One result object per run collects counts and errors and is handed to the handler at
            // start and at end.
            UploadResultInfo uploadResultInfo = new UploadResultInfo(tableName);
            // The start notice and CreateDate are set only when a handler is attached at this
            // moment.
            if (uploadStringEvent != null)
            {
                uploadResultInfo.StartToEnd = true;
                uploadResultInfo.CreateDate = DateTime.Now;
                uploadStringEvent(uploadResultInfo, tableName + " 启动");
            }

            // Times the whole run; the elapsed time is reported at the end whether the run
            // succeeded or not.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            //数据上传逻辑
            if (!string.IsNullOrEmpty(tableName))
            {
                // A fresh source replaces any earlier one for this table in the shared table, so a
                // lookup by table key finds the current run's source. The early return below
                // happens only if that source is cancelled between being stored and being checked.
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                try
                {
                    if (!tokenSourceList.ContainsKey(tableName))
                    {
                        tokenSourceList.Add(tableName, tokenSource);
                    }
                    else
                    {
                        tokenSourceList[tableName] = tokenSource;
                    }
                }
                catch { }
                if (tokenSource != null && tokenSource.Token.IsCancellationRequested)
                {
                    tokenSource.Dispose();
                    tokenSource = null;
                    return;
                }

                try
                {

                    // The whole SELECT result is loaded into memory before being split into
                    // batches.
                    DataTable data = oracleHelper.ExcuteSqlGetDataSet(allDataSql, "Template").Tables[0];

                    // With zero rows nothing is sent, but the end notice is still raised with
                    // TotalNumber 0.
                    uploadResultInfo.TotalNumber = data.Rows.Count;
                    if (uploadResultInfo.TotalNumber > 0)
                    {
                        // A per-table batch size of 0 makes SplitDataTable divide by zero; the
                        // exception is caught below and reported as Error.
                        DataSet SplitData = SplitDataTable(data, maxDataQuantity);
                        if (SplitData != null)
                        {
                            for (int i = 0; i < SplitData.Tables.Count; i++)
                            {
                                // Holds the raw response of the current batch so the batch catch
                                // can report it.
                                string begin = string.Empty;
                                try
                                {
                                    // Per-batch counter of rows collected into the single-key IN
                                    // list; it is added to SuccessNumber only after that UPDATE
                                    // runs.
                                    uploadResultInfo.SuccessNumberTemp = 0;

                                    if (SplitData.Tables[i].Rows.Count > 0)
                                    {
                                        // ENDDATE ends up as the original text of the earliest
                                        // parseable date in this batch; rows with blank or
                                        // unparseable values are skipped. Example: values 10:00,
                                        // 09:30 and 11:00 give the 09:30 text.
                                        string ENDDATE = string.Empty;
                                        foreach (DataRow dr in SplitData.Tables[i].Rows)
                                        {
                                            try
                                            {
                                                if (dr[createDateName] != null && !string.IsNullOrWhiteSpace(dr[createDateName].ToString()))
                                                {
                                                    if (string.IsNullOrEmpty(ENDDATE))
                                                    {
                                                        // Parsed before the first assignment so that an
                                                        // unparseable first value is skipped instead of
                                                        // becoming the comparison base.
                                                        DateTime.Parse(dr[createDateName].ToString());
                                                        ENDDATE = dr[createDateName].ToString();
                                                    }
                                                    else
                                                    {
                                                        if (DateTime.Parse(ENDDATE) > DateTime.Parse(dr[createDateName].ToString()))
                                                        {
                                                            ENDDATE = dr[createDateName].ToString();
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }
                                        }

                                        // Each batch is sent as JSON together with the station
                                        // values and this batch's ENDDATE.
                                        begin = HttpDataHelper.InsertDataByJson(_IpAddress, _InterfaceName, tableName, _CodeEndaccount, JsonHelper.DataTableToJsonSerializer(SplitData.Tables[i]),
                                            "{SERVERPARTCODE:'" + serverpartcode + "',SERVERPARTSHOP_ID:'" + serverpartshop_id + "',SHOPCODE:'" + shopcode + "',MACHINECODE:'" + machinecode + "',MACADDRESS:'" + macaddress + "',ENDDATE:'" + ENDDATE + "'}");
                                        // A response that is not JSON throws and is reported by
                                        // the batch catch, with the raw text in InterfaceError.
                                        JObject jb = JObject.Parse(begin);
                                        // Without an error property, or without a TopParameter for
                                        // the table, the batch is neither counted nor marked.
                                        if (jb.Property("error") != null && tableKey != null)
                                        {
                                            // Error values 1 and 2 both lead to local marking; any
                                            // other value stores msg, or the raw response when msg
                                            // is missing, in InterfaceError.
                                            if ("1".Equals(jb.Property("error").Value.ToString()) || "2".Equals(jb.Property("error").Value.ToString()))
                                            {
                                                // With no key fields configured the whole batch is
                                                // counted as successful and no local row is updated.
                                                if (tableKey.FieldKeyList.Count > 0)
                                                {
                                                    // Marking needs the returned rows; without them
                                                    // nothing in this batch is marked or counted.
                                                    if (jb.Property("rows") != null)
                                                    {
                                                        JArray keys = JArray.Parse(jb.Property("rows").Value.ToString());
                                                        // keyStrings[j][k] holds returned row j's value for
                                                        // key field k, in FieldKeyList order; a field
                                                        // missing from that row stays null.
                                                        string[][] keyStrings = new string[keys.Count][];//中心端存在数据
                                                        for (int j = 0; j < keys.Count; j++)
                                                        {
                                                            keyStrings[j] = new string[tableKey.FieldKeyList.Count];
                                                            for (int k = 0; k < tableKey.FieldKeyList.Count; k++)
                                                            {
                                                                JObject jbKey = JObject.Parse(keys[j].ToString());
                                                                if (jbKey.Property(tableKey.FieldKeyList.Keys.ElementAt(k)) != null)
                                                                {
                                                                    keyStrings[j][k] = jbKey.Property(tableKey.FieldKeyList.Keys.ElementAt(k)).Value.ToString();
                                                                }
                                                            }
                                                        }

                                                        // Per local row: isInsert false means the row
                                                        // matched a returned row, isFilter false means the
                                                        // configured filter matched; only rows with both
                                                        // still true are marked.
                                                        bool isInsert = true;//是否插入
                                                        bool isFilter = true;//是否过滤
                                                        string filterTableStrings = string.Empty;
                                                        foreach (DataRow filterData in SplitData.Tables[i].Rows)
                                                        {
                                                            isInsert = true;
                                                            isFilter = true;

                                                            // Only under error 2 is each local row compared to
                                                            // the returned rows; a row whose key values all
                                                            // equal one returned row is left unmarked. Example:
                                                            // keys ID and SHOP with a returned row ID 5, SHOP A
                                                            // exclude local row 5/A because keyTemp reaches 2.
                                                            if ("2".Equals(jb.Property("error").Value.ToString()))
                                                            {
                                                                for (int j = 0; j < keyStrings.Length; j++)
                                                                {
                                                                    int keyTemp = 0;
                                                                    for (int k = 0; k < tableKey.FieldKeyList.Count; k++)
                                                                    {
                                                                        if (keyStrings[j] != null && keyStrings[j][k].Equals(filterData[tableKey.FieldKeyList.Keys.ElementAt(k)].ToString()))
                                                                        {
                                                                            keyTemp++;
                                                                        }
                                                                    }

                                                                    if (keyTemp == tableKey.FieldKeyList.Count)
                                                                    {
                                                                        isInsert = false;
                                                                        break;
                                                                    }
                                                                }
                                                            }

                                                            // Builds a DataTable.Select expression of the form
                                                            // "KEY1 = v1 AND KEY2 = v2 AND  (filter)"; every key
                                                            // is followed by AND, so the configured filter
                                                            // closes the expression. A match excludes the row
                                                            // and adds one to FilterNumber.
                                                            if (!string.IsNullOrWhiteSpace(tableKey.FilterDataTableSql))
                                                            {
                                                                string filterDataTableSql = string.Empty;
                                                                DataRow[] datas = null;
                                                                for (int j = 0; j < tableKey.FieldKeyList.Count; j++)
                                                                {
                                                                    filterDataTableSql += tableKey.FieldKeyList.Keys.ElementAt(j) +
                                                                                " = " + DataCheckHelper.IsArrayType(tableKey.FieldKeyList[tableKey.FieldKeyList.Keys.ElementAt(j)], filterData[tableKey.FieldKeyList.Keys.ElementAt(j)].ToString()) + " AND ";
                                                                }
                                                                filterDataTableSql += " (" +tableKey.FilterDataTableSql+ ")";
                                                                datas = SplitData.Tables[i].Select(filterDataTableSql);
                                                                if (datas != null && datas.Length > 0)
                                                                {
                                                                    isFilter = false;
                                                                    uploadResultInfo.FilterNumber++;
                                                                }
                                                            }

                                                            if (isInsert && isFilter)
                                                            {
                                                                // With one key field the values are collected for a
                                                                // single UPDATE ... IN (...) per batch.
                                                                if (tableKey.FieldKeyList.Keys.Count == 1)
                                                                {
                                                                    filterTableStrings += (string.IsNullOrEmpty(filterTableStrings) ? "" : ",") + DataCheckHelper.IsArrayType(tableKey.FieldKeyList[tableKey.FieldKeyList.Keys.ElementAt(0)], filterData[tableKey.FieldKeyList.Keys.ElementAt(0)].ToString());
                                                                    uploadResultInfo.SuccessNumberTemp++;
                                                                }
                                                                else
                                                                {
                                                                    // With several key fields each row gets its own
                                                                    // UPDATE; a failing row is skipped without being
                                                                    // counted and without stopping the batch.
                                                                    try
                                                                    {
                                                                        string tableKeySql = string.Empty;
                                                                        for (int j = 0; j < tableKey.FieldKeyList.Count; j++)
                                                                        {
                                                                            // Joins each key field as KEY = value with AND
                                                                            // between them, formatted by its configured
                                                                            // ValueType.
                                                                            tableKeySql += (string.IsNullOrEmpty(tableKeySql) ? "" : " AND ") + tableKey.FieldKeyList.Keys.ElementAt(j) +
                                                                                " = " + DataCheckHelper.IsArrayType(tableKey.FieldKeyList[tableKey.FieldKeyList.Keys.ElementAt(j)], filterData[tableKey.FieldKeyList.Keys.ElementAt(j)].ToString());
                                                                        }

                                                                        string strSql = string.Format("UPDATE {0} SET {1} = 9 WHERE {2}", tableKey.LocalTableName, stateName, tableKeySql);
                                                                        oracleHelper.ExecuteSqlTran(strSql);
                                                                        uploadResultInfo.SuccessNumber++;
                                                                    }
                                                                    catch { }
                                                                }
                                                            }
                                                        }

                                                        // Runs only if at least one value was collected; if
                                                        // the UPDATE throws, SuccessNumberTemp is not added
                                                        // and the batch catch records the error.
                                                        if (!string.IsNullOrEmpty(filterTableStrings) && tableKey.FieldKeyList.Keys.Count == 1)
                                                        {
                                                            string strSql = string.Format("UPDATE {0} SET {1} = 9 WHERE {2} IN({3})", tableKey.LocalTableName, stateName, tableKey.FieldKeyList.Keys.ElementAt(0), filterTableStrings);
                                                            oracleHelper.ExecuteSqlTran(strSql);
                                                            uploadResultInfo.SuccessNumber += uploadResultInfo.SuccessNumberTemp;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    uploadResultInfo.SuccessNumber += SplitData.Tables[i].Rows.Count;
                                                }
                                            }
                                            else
                                            {
                                                if (uploadResultInfo != null)
                                                {
                                                    uploadResultInfo.InterfaceError = jb.Property("msg") != null ? jb.Property("msg").Value.ToString() : begin;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failing batch does not stop later batches; Error and
                                    // InterfaceError keep only the last failure.
                                    if (uploadResultInfo != null)
                                    {
                                        uploadResultInfo.Error = ex.Message;
                                        uploadResultInfo.InterfaceError = begin;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when the SELECT or the split fails, before any batch is sent.
                    if (uploadResultInfo != null)
                    {
                        uploadResultInfo.Error = ex.Message;
                    }
                }
            }

            stopwatch.Stop();
            if (uploadResultInfo != null)
            {
                // StartToEnd false marks this as the end notice rather than the start notice.
                uploadResultInfo.StartToEnd = false;
                uploadResultInfo.Elapsed = stopwatch.Elapsed;
                uploadResultInfo.RecordDate = DateTime.Now;

                if (uploadStringEvent != null)
                {
                    uploadStringEvent(uploadResultInfo, uploadResultInfo.toResultString());
                }
            }

            uploadResultInfo = null;
            // Called after every run, successful or not.
            MemoryManagement.FlushMemory();//释放内存
        }

        /**
         * 下载线程封装方法
         * Date：2019-04-09
         * */
        private static void OpenDownThreads(string _IpAddress, string _InterfaceName, string _CodeEndaccount,
            string tableName, string allDataSql, Hashtable tokenSourceList,
            DownParameter _DownParameter, string _JsonString = "", OutputResultsDownArg downloadStringEvent = null)
        {
            // Same start notice rule as uploads: raised only when a handler is attached at this
            // moment.
            DownResultInfo downResultInfo = new DownResultInfo(tableName);
            if (downloadStringEvent != null)
            {
                downResultInfo.StartToEnd = true;
                downResultInfo.CreateDate = DateTime.Now;
                downloadStringEvent(downResultInfo, tableName + " 启动");
            }

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // Token source handling matches the upload run: a fresh source replaces any earlier
            // one for this table.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            try
            {
                if (!tokenSourceList.ContainsKey(tableName))
                {
                    tokenSourceList.Add(tableName, tokenSource);
                }
                else
                {
                    tokenSourceList[tableName] = tokenSource;
                }
            }
            catch { }

            if (tokenSource != null && tokenSource.Token.IsCancellationRequested)
            {
                tokenSource.Dispose();
                tokenSource = null;
                return;
            }

            // Holds the latest raw response so error messages can include it.
            string begin = string.Empty;

            try
            {
                // The version check returns the center's version date text only when local data is
                // older or has no version; null or blank skips the download, leaving only the
                // timing and the end notice.
                string beginTableName = IsStartDownData(_IpAddress, _InterfaceName, _CodeEndaccount, tableName, _JsonString, downResultInfo);
                if (!string.IsNullOrWhiteSpace(beginTableName))
                {
                    // The first request asks only for statistics; rows[0] of its response must
                    // carry numcount and numpage.
                    begin = HttpDataHelper.InsertDataByJson(_IpAddress, _InterfaceName, tableName, _CodeEndaccount, _JsonString, "{TOTALNUMBER:'true'}");
                    if (!string.IsNullOrEmpty(begin))
                    {
                        JObject jb = JObject.Parse(begin);
                        if (jb.Property("error") != null && jb.Property("msg") != null && jb.Property("rows") != null)
                        {
                            // When error is present but not 1, the run ends with no rows processed
                            // and no InterfaceError set.
                            if ("1".Equals(jb.Property("error").Value.ToString()))
                            {
                                JArray tableStatistics = JArray.Parse(jb.Property("rows").Value.ToString());
                                JObject jbStatistics = JObject.Parse(tableStatistics[0].ToString());

                                // TotalNumber is the center's row count, later checked against
                                // what was processed.
                                downResultInfo.TotalNumber = int.Parse(jbStatistics.Property("numcount").Value.ToString());

                                //完整刷新-清空数据
                                if (_DownParameter.IsDeleteInsert)
                                {
                                    // For a full refresh every local row is deleted first, so the
                                    // comparison below finds nothing and every incoming row
                                    // becomes an INSERT. A failed DELETE is ignored and rows are
                                    // compared with what is still there. Only the first two parts
                                    // of the key name the table.
                                    try
                                    {
                                        oracleHelper.ExecuteSqlTran("DELETE FROM " + tableName.Split('.')[0] + "." + tableName.Split('.')[1]);
                                    }
                                    catch { }
                                }

                                // Pages run from 1 to numpage inclusive: numpage 3 requests pages
                                // 1, 2 and 3, and numpage 0 requests none. numpage is reparsed on
                                // each check.
                                int resultPage = 1;
                                while (resultPage <= int.Parse(jbStatistics.Property("numpage").Value.ToString()))
                                {//循环获取数据
                                    try
                                    {
                                        begin = HttpDataHelper.InsertDataByJson(_IpAddress, _InterfaceName, tableName, _CodeEndaccount, _JsonString, "{TOTALNUMBER:'false',PAGE:'" + resultPage + "'}");

                                        if (!string.IsNullOrEmpty(begin))
                                        {
                                            jb = JObject.Parse(begin);
                                            if (jb.Property("error") != null && jb.Property("msg") != null && jb.Property("rows") != null)
                                            {
                                                if ("1".Equals(jb.Property("error").Value.ToString()))
                                                {
                                                    // The page's rows become ds.Tables[0]; each row must
                                                    // contain every key and field named in the
                                                    // DownParameter lists.
                                                    DataSet ds = JsonHelper.JsonToDataSet(jb.Property("rows").Value.ToString());

                                                    decimal sumOrder = 0;

                                                    try
                                                    {
                                                        // Counts the local table's rows again for every
                                                        // page, so rows inserted by earlier pages are part
                                                        // of the comparison. If the query fails or the value
                                                        // is not a boxed decimal, sumOrder stays 0 and no
                                                        // local snapshot is read.
                                                        sumOrder = (decimal)oracleHelper.ExcuteSqlGetDataSet("SELECT COUNT(1) FROM " + tableName.Split('.')[0] + "." + tableName.Split('.')[1], "Template").Tables[0].Rows[0][0];
                                                    }
                                                    catch (Exception) { }

                                                    DataSet dsReplace = new DataSet();
                                                    // Local rows are read in chunks of 1000: 2500 rows
                                                    // give Math.Ceiling(2.5) = 3 chunks covering RN 1 to
                                                    // 1000, 1001 to 2000 and 2001 to 2500.
                                                    for (int i = 0; i < Math.Ceiling(sumOrder / 1000); i++)
                                                    {

                                                        // The configured SELECT is wrapped in ROWNUM paging,
                                                        // so each chunk has an extra RN column; the count
                                                        // comes from the whole table while the rows come
                                                        // from allDataSql, so a narrower SELECT only leaves
                                                        // later chunks short or empty. Copy detaches each
                                                        // table so it can be added to dsReplace.
                                                        dsReplace.Tables.Add(oracleHelper.ExcuteSqlGetDataSet("SELECT * FROM (SELECT ROWNUM AS RN,T.* FROM (" + allDataSql + ") T WHERE ROWNUM <=" + ((i + 1) * 1000) + ") WHERE RN > " + (i * 1000), tableName.Split('.')[1] + i).Tables[0].Copy());
                                                    }

                                                    // Statements for this page are collected and run
                                                    // together after all rows are examined.
                                                    List<string> sql = new List<string>();
                                                    downResultInfo.UpNumberTemp = 0;
                                                    downResultInfo.AddNumberTemp = 0;
                                                    foreach (DataRow dr in ds.Tables[0].Rows)
                                                    {
                                                        // beginSqlWhere joins the key fields as KEY = value
                                                        // with AND and is used twice, as a DataTable.Select
                                                        // filter on the snapshot and as the WHERE of the
                                                        // UPDATE, so the formatted values must read
                                                        // correctly in both.
                                                        string beginSqlWhere = string.Empty;
                                                        foreach (KeyValuePair<string, DataCheckHelper.ValueType> item in _DownParameter.ParameterKeyList)
                                                        {
                                                            beginSqlWhere += (string.IsNullOrEmpty(beginSqlWhere) ? " " : " AND ") +
                                                                            item.Key + " = " + DataCheckHelper.IsArrayType(item.Value, dr[item.Key].ToString()); 
                                                        }
                                                        //查询是否已存在数据
                                                        DataRow[] updateDataRow = null;
                                                        // Chunks are searched in order and the search stops
                                                        // at the first chunk with a match; only the first
                                                        // matching row is compared.
                                                        for (int j = 0; j < dsReplace.Tables.Count; j++)
                                                        {
                                                            updateDataRow = dsReplace.Tables[j].Select(beginSqlWhere);
                                                            if (updateDataRow != null && updateDataRow.Length > 0)
                                                            {
                                                                break;
                                                            }
                                                        }

                                                        if (updateDataRow != null && updateDataRow.Length > 0)
                                                        {
                                                            bool istrue = false;
                                                            string updateSet = string.Empty;
                                                            List<string> filterFields = new List<string>();

                                                            //过滤数据
                                                            if (_DownParameter.FilterDataTableSql != null && _DownParameter.FilterDataTableSql.Length > 0)
                                                            {
                                                                // Filter i is tested against the existing local row
                                                                // and paired with FilterFields[i] by index, so the
                                                                // two arrays need the same length. A match with a
                                                                // blank field name counts as a whole-row filter
                                                                // (FilterNumber); a named field counts as a field
                                                                // filter (FilterFieldNumber). Matches are not
                                                                // recorded when FilterFields is null or empty.
                                                                for (int i = 0; i < _DownParameter.FilterDataTableSql.Length; i++)
                                                                {
                                                                    DataRow[] datas = updateDataRow[0].Table.Select(string.Format(" {0} AND ({1})", beginSqlWhere, _DownParameter.FilterDataTableSql[i]));
                                                                    //过滤字段
                                                                    if (_DownParameter.FilterFields != null && _DownParameter.FilterFields.Length > 0)
                                                                    {
                                                                        if (datas != null && datas.Length > 0)
                                                                        {
                                                                            if(string.IsNullOrWhiteSpace(_DownParameter.FilterFields[i]))
                                                                                downResultInfo.FilterNumber++;
                                                                            else
                                                                                downResultInfo.FilterFieldNumber++;
                                                                            filterFields.Add(_DownParameter.FilterFields[i]);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            //数据控制项
                                                            foreach (KeyValuePair<string, DataCheckHelper.CheckType> item in _DownParameter.ParameterCheckList)
                                                            {
                                                                // Check fields named in filterFields, in upper or
                                                                // lower case, are skipped; a null entry skips all of
                                                                // them.
                                                                if (filterFields.Count > 0 && 
                                                                    (filterFields.Contains(item.Key.ToUpper()) 
                                                                    || filterFields.Contains(item.Key.ToLower())
                                                                    || filterFields.Contains(null)))
                                                                {//当前字段是过滤字段
                                                                    continue;
                                                                }

                                                                // The first check field whose local and incoming
                                                                // values differ marks the row for update.
                                                                if (!DataCheckHelper.IsCheckValue(item.Value, updateDataRow[0][item.Key], dr[item.Key]))
                                                                {
                                                                    istrue = true;
                                                                    break;
                                                                }
                                                            }

                                                            // A row with no differences is counted as identical
                                                            // and produces no SQL, unless a null whole-row
                                                            // filter is present; that case goes on to the update
                                                            // branch, where the empty SET list suppresses the
                                                            // statement.
                                                            if (!istrue && !filterFields.Contains(null))
                                                            {
                                                                downResultInfo.IdenticalNumber++;
                                                            }
                                                            else
                                                            {
                                                                // The SET list covers ParameterList fields except
                                                                // filter fields, compared case-insensitively; a
                                                                // blank or null entry excludes every field. Example:
                                                                // fields NAME and PRICE with filter field PRICE give
                                                                // only NAME = value.
                                                                foreach (KeyValuePair<string, DataCheckHelper.ValueType> item in _DownParameter.ParameterList)
                                                                {
                                                                    bool isUpdateSet = false;
                                                                    if (filterFields.Count > 0)
                                                                    {
                                                                        foreach (string item1 in filterFields)
                                                                        {
                                                                            if (string.IsNullOrWhiteSpace(item1))
                                                                            {
                                                                                isUpdateSet = true;
                                                                                break;
                                                                            }

                                                                            if (item1.ToUpper() == item.Key.ToUpper())
                                                                            {
                                                                                isUpdateSet = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    
                                                                    if (!isUpdateSet)
                                                                    {//当前字段不是过滤字段-设置过滤字段不更新
                                                                        updateSet += (string.IsNullOrEmpty(updateSet) ? "" : ",") +
                                                                            item.Key + " = " + DataCheckHelper.IsArrayType(item.Value, dr[item.Key].ToString());
                                                                    }
                                                                }
                                                                // When every field is excluded no statement is added
                                                                // and the row is not counted as updated.
                                                                if (!string.IsNullOrWhiteSpace(updateSet))//更新不为NULL
                                                                {
                                                                    sql.Add(string.Format("UPDATE {0} SET {1} WHERE {2} ", tableName.Split('.')[0] + "." + tableName.Split('.')[1], updateSet, string.IsNullOrEmpty(beginSqlWhere)?"":beginSqlWhere));
                                                                    downResultInfo.UpNumberTemp++;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An incoming row with no local match is inserted
                                                            // with every ParameterList field.
                                                            string beginSql = string.Empty;
                                                            string beginSqlField = string.Empty;

                                                            foreach (KeyValuePair<string, DataCheckHelper.ValueType> item in _DownParameter.ParameterList)
                                                            {
                                                                beginSql += (string.IsNullOrEmpty(beginSql) ? "" : ",") + item.Key;
                                                                beginSqlField += (string.IsNullOrEmpty(beginSqlField) ? "" : ",") +
                                                                    DataCheckHelper.IsArrayType(item.Value, dr[item.Key].ToString());
                                                            }
                                                            sql.Add(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName.Split('.')[0] + "." + tableName.Split('.')[1], beginSql, beginSqlField));
                                                            downResultInfo.AddNumberTemp++;
                                                        }
                                                    }

                                                    // The page's statements go to ExecuteSqlTran as one
                                                    // list; the temporary counts are added only after it
                                                    // returns, so if it throws this page's inserts and
                                                    // updates are not counted.
                                                    if (sql.Count > 0)
                                                    {
                                                        oracleHelper.ExecuteSqlTran(sql);
                                                        downResultInfo.UpNumber += downResultInfo.UpNumberTemp;
                                                        downResultInfo.AddNumber += downResultInfo.AddNumberTemp;
                                                    }
                                                }
                                                else
                                                {
                                                    if (downResultInfo != null)
                                                    {
                                                        // Overwrites any earlier page's interface message
                                                        // rather than appending to it.
                                                        downResultInfo.InterfaceError = jb.Property("msg").Value.ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (downResultInfo != null)
                                        {
                                            // Per-page failures are appended with the page number
                                            // and the loop moves on to the next page.
                                            downResultInfo.Error += "第" + resultPage + "页异常：" + ex.Message;
                                            downResultInfo.InterfaceError += "第" + resultPage + "页异常：" + begin;
                                        }
                                    }
                                    // Advances even after a failure, so a failed page is not
                                    // retried in this run.
                                    resultPage++;
                                }

                                try
                                {
                                    // The version row is written only when every center row is
                                    // accounted for. Example: numcount 50 with 10 updated, 30
                                    // inserted, 8 identical and 2 filtered gives 0.
                                    // FilterFieldNumber is left out because those rows are also
                                    // counted as updated or identical.
                                    if ((downResultInfo.TotalNumber -
                                        downResultInfo.UpNumber -
                                        downResultInfo.AddNumber -
                                        downResultInfo.IdenticalNumber -
                                        downResultInfo.FilterNumber) == 0)
                                    {
                                        // Looks for an existing version row for this table to
                                        // choose between UPDATE and INSERT.
                                        DataSet t_downupdate = oracleHelper.ExcuteSqlGetDataSet(string.Format("SELECT VERSIONUPDATE_DATE FROM HIGHWAY_EXCHANGE.T_DOWNUPDATE WHERE TABLENAME = {0}", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, tableName)), "Template");
                                        if (t_downupdate.Tables[0].Rows.Count > 0)
                                        {
                                            // Stores the center version date that IsStartDownData
                                            // returned, so later checks skip the table until the
                                            // center date moves forward.
                                            oracleHelper.ExecuteSqlTran(string.Format(@"UPDATE HIGHWAY_EXCHANGE.T_DOWNUPDATE 
                                                    SET VERSIONUPDATE_DATE = {0},CREATE_DATE = {1} WHERE TABLENAME = {2}",
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, beginTableName),
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, DateTime.Now.ToString()),
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, tableName)));
                                        }
                                        else
                                        {
                                            // The table has no version row yet: one is inserted
                                            // per comma-separated SERVERPARTCODE from _JsonString,
                                            // each with DOWNUPDATE_ID 1. Example: "A,B" inserts
                                            // two rows.
                                            jb = JObject.Parse(_JsonString);
                                            string[] strings = jb.Property("SERVERPARTCODE").Value.ToString().Split(',');
                                            foreach (string item in strings)
                                            {
                                                oracleHelper.ExecuteSqlTran(string.Format(@"INSERT INTO HIGHWAY_EXCHANGE.T_DOWNUPDATE(
                                                            DOWNUPDATE_ID,SERVERPARTCODE,TABLENAME,VERSIONUPDATE_DATE,CREATE_DATE
                                                        ) VALUES (1,{0},{1},{2},{3})", 
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, item),
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, tableName),
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, beginTableName),
                                                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, DateTime.Now.ToString())));
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while recording the version overwrites Error with
                                    // its message.
                                    if (downResultInfo != null)
                                    {
                                        downResultInfo.Error = ex.Message;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (downResultInfo != null)
                            {
                                // Reached when the statistics response lacks error, msg or rows.
                                downResultInfo.InterfaceError = jb.Property("msg") != null ? jb.Property("msg").Value.ToString() : begin;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the page loop, such as an unparseable statistics
                // response or a missing numcount.
                if (downResultInfo != null)
                {
                    downResultInfo.Error = ex.Message;
                    downResultInfo.InterfaceError = begin;
                }
            }

            stopwatch.Stop();
            if (downResultInfo != null)
            {
                // StartToEnd false marks this as the end notice.
                downResultInfo.StartToEnd = false;
                downResultInfo.Elapsed = stopwatch.Elapsed;
                downResultInfo.RecordDate = DateTime.Now;

                if (downloadStringEvent != null)
                {
                    downloadStringEvent(downResultInfo, downResultInfo.toResultString());
                }
            }

            downResultInfo = null;
            MemoryManagement.FlushMemory();//释放内存
        }

        /**
         * 下载接口更新时间控制
         * Date：2019-04-09
         * */
        private static string IsStartDownData(string _IpAddress, string _InterfaceName, string _CodeEndaccount,
            string tableName, string _JsonString, DownResultInfo _DownResultInfo)
        {
            // Returns the center version date text when the table needs downloading and null
            // otherwise; any problem also returns null and is written into the result object.
            string result = string.Empty;

            try
            {
                // Reads the local version row for the table before asking the interface for the
                // center's.
                DataTable t_downupdate = oracleHelper.ExcuteSqlGetDataSet("SELECT VERSIONUPDATE_DATE FROM HIGHWAY_EXCHANGE.T_DOWNUPDATE WHERE TABLENAME = '" + tableName + "'", "Template").Tables[0];
                // Asks the interface for the center's version row of this table, passing TABLENAME
                // together with the station parameters.
                result = HttpDataHelper.InsertDataByJson(_IpAddress, _InterfaceName, "HIGHWAY_EXCHANGE.T_DOWNUPDATE", _CodeEndaccount, _JsonString, "{TOTALNUMBER:'false',TABLENAME:'" + tableName + "'}");
                if (!string.IsNullOrEmpty(result))
                {
                    JObject jb = JObject.Parse(result);
                    if (jb.Property("error") != null && jb.Property("msg") != null && jb.Property("rows") != null)
                    {
                        if ("1".Equals(jb.Property("error").Value.ToString()))
                        {
                            DataSet ds = JsonHelper.JsonToDataSet(jb.Property("rows").Value.ToString());
                            // Only the first returned row is read; an empty rows array throws and
                            // the catch records the error.
                            string VERSIONUPDATE_DATE = ds.Tables[0].Rows[0]["VERSIONUPDATE_DATE"].ToString();

                            // No local row, a blank local date, or a local date earlier than the
                            // center's returns the center text; an equal or later local date
                            // returns null. Example: local 08:00 with center 09:00 returns the
                            // center text; both at 09:00 return null.
                            if (!string.IsNullOrWhiteSpace(VERSIONUPDATE_DATE))
                            {
                                DateTime center_VERSIONUPDATE_DATE = DateTime.Parse(VERSIONUPDATE_DATE);
                                if (t_downupdate != null && t_downupdate.Rows.Count > 0)
                                {
                                    if (t_downupdate.Rows[0]["VERSIONUPDATE_DATE"] != null && !string.IsNullOrWhiteSpace(t_downupdate.Rows[0]["VERSIONUPDATE_DATE"].ToString()))
                                    {
                                        if (DateTime.Parse(t_downupdate.Rows[0]["VERSIONUPDATE_DATE"].ToString()) < center_VERSIONUPDATE_DATE)
                                        {
                                            return VERSIONUPDATE_DATE;
                                        }
                                        else
                                        {
                                            return null;
                                        }
                                    }
                                    else
                                    {
                                        return VERSIONUPDATE_DATE;
                                    }
                                }
                                else
                                {
                                    return VERSIONUPDATE_DATE;
                                }
                            }
                        }
                    }
                }
                // Reached whenever no decision was made: missing properties, an error other than
                // 1, or a blank center date.
                if (_DownResultInfo != null)
                {
                    _DownResultInfo.Error = "接口更新时间控制错误日志:接口返回数据异常";
                    _DownResultInfo.InterfaceError = result;
                }
            }
            catch (Exception ex)
            {
                if (_DownResultInfo != null)
                {
                    _DownResultInfo.Error = "接口更新时间控制错误日志:" + ex.Message;
                }
            }
            finally
            {
                // Clearing the local does not change a value already returned from the try block.
                result = null;
            }
            return null;
        }

        /**
        * 拆分集合
        * @param originalTable 原始数据集合
        * @param rowsNum 批次大小
        * Date：2019-04-09
        * */
        private static DataSet SplitDataTable(DataTable originalTab, int rowsNum)
        {
            // Number of batches, rounded up: 250 rows with rowsNum 100 give 3 tables of 100, 100
            // and 50 rows. Zero rows give none; rowsNum 0 throws DivideByZeroException.
            int tableNum = (int)Math.Ceiling((decimal)originalTab.Rows.Count / rowsNum);

            DataSet dataset = new DataSet();
            DataTable[] tables = new DataTable[tableNum];//建立存储子表的DataTable数组
            for (int j = 0; j < tableNum; j++)
            {
                tables[j] = originalTab.Clone();//克隆原表数据结构到子表
                // Numbered names keep the sub-tables distinct, because a DataSet rejects two
                // tables with the same name.
                tables[j].TableName = originalTab.TableName + j;
            }
            for (int n = 0; n < tableNum; n++)
            {//外层循环分割的子表数
                // Batch n takes rows n*rowsNum up to (n+1)*rowsNum - 1; ImportRow copies each row
                // into the sub-table.
                for (int i = n * rowsNum; i < (n + 1) * rowsNum; i++)
                {//内层循环子表行数
                    if (i >= originalTab.Rows.Count) break;//防止空指针操作，避免原始表行数并非分割的子表行数整数倍，最后一个子表行数不足

                    tables[n].ImportRow(originalTab.Rows[i]);
                }
            }
            foreach (DataTable item in tables)
            {
                dataset.Tables.Add(item);
            }
            return dataset;
        }

        /**
         * 网络互联状态
         * @param ConnectUrl 测试接口
         * Date：2019-04-09
         * */
        private bool ConnectState(string ConnectUrl)
        {
            // Returns true only when a GET to the full configured address answers 200; error
            // statuses make GetResponse throw, and those, like connection failures, return false.
            try
            {
                HttpWebRequest objHttpWebRequest = (HttpWebRequest)WebRequest.Create(ConnectUrl);
                objHttpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko";
                objHttpWebRequest.Method = "GET";
                HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
                if (objHttpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    objHttpWebResponse.Close();
                    return true;
                }
                else
                {
                    objHttpWebResponse.Close();
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /**
         * 延时队列执行
         * Date：2019-09-18
         * */
        void timer_Tick(object sender, EventArgs e)
        {
            // Errors in a tick are ignored; the next tick tries again.
            try
            {
                //完成的线程数量
                int tempNumberList = 0;
                // Counts tables with no running thread: no entry, a null entry, or a thread that
                // is finished or unstarted. Tables filtered out of thread creation count here too.
                foreach (string tableName in tableNameList.Keys)
                {
                    if (!threadList.ContainsKey(tableName) || (threadList.ContainsKey(tableName) && threadList[tableName] == null) || (threadList.ContainsKey(tableName) && threadList[tableName] != null &&
                        (!((Thread)threadList[tableName]).IsAlive || ((Thread)threadList[tableName]).ThreadState == ThreadState.Unstarted)))
                    {
                        tempNumberList++;
                    }
                }

                // Free slots equal _QueueMax minus running tables. Example: 10 tables with 7 idle
                // leave 3 running, so a limit of 6 allows 3 starts this tick; a negative result
                // becomes 0.
                int resultNumberList = _QueueMax - (tableNameList.Count - tempNumberList);
                resultNumberList = resultNumberList <= 0 ? 0 : resultNumberList;
                for (int i = 0; i < resultNumberList; i++)
                {
                    if (listQueue != null && listQueue.Count > 0)
                    {
                        // Each dequeue uses a slot even when the entry is dropped because its
                        // thread has already started.
                        QueueInfo info = listQueue.Dequeue();
                        // Starts whatever thread is stored for the name now, which may be a newer
                        // object than the one present when the table was queued.
                        if (info != null && !string.IsNullOrEmpty(info.threadName) && threadList.ContainsKey(info.threadName) && threadList[info.threadName] != null && (((Thread)threadList[info.threadName]).ThreadState & ThreadState.Unstarted) != 0)
                        {
                            ((Thread)threadList[info.threadName]).Start();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Entry point for a pass: returns true only after OpenThreadPoolMain has run, and false
        /// when configuration is incomplete, tableNameList is null, the table sets fail validation
        /// or the server cannot be reached.
        /// </summary>
        public bool onState(OracleHelper oracleConn)
        {
            if (!string.IsNullOrWhiteSpace(_IpAddress) &&
                        !string.IsNullOrWhiteSpace(_InterfaceNameUpload) &&
                        !string.IsNullOrWhiteSpace(_InterfaceNameDownload) &&
                        !string.IsNullOrWhiteSpace(_JsonString) &&
                        _MaxDataQuantity > 0)
            {
                // The helper is static, shared by all instances and worker threads; it is replaced
                // by oracleConn only when none is set or its ConnTest fails, so a different
                // connection passed while the current one works is ignored.
                if (oracleHelper == null || !oracleHelper.ConnTest())
                {
                    oracleHelper = oracleConn;
                }

                try
                {
                    // Without table sets nothing starts and the method falls through to return
                    // false.
                    if (tableNameList != null)
                    {
                        foreach (string key in tableNameList.Keys)
                        {
                            if ("TOP".Equals(tableNameList[key]))
                            {
                                // Validation compares counts only: allDataSql with tableDatas, and
                                // createDateName with stateNames; it does not check that each
                                // table key is present.
                                if (!(allDataSql != null && createDateName != null && tableDatas != null && stateNames != null &&
                                allDataSql.Count == tableDatas.Count && createDateName.Count == stateNames.Count))
                                {
                                    return false;
                                }
                            }

                            if ("DOWN".Equals(tableNameList[key]))
                            {
                                // Download tables need only the SELECT text and settings sets,
                                // with matching counts.
                                if (!(allDataSql != null && tableDatas != null &&
                                allDataSql.Count == tableDatas.Count))
                                {
                                    return false;
                                }
                            }
                        }

                        Ping pingSender = new Ping();
                        PingOptions options = new PingOptions();
                        options.DontFragment = true;
                        // An empty payload with a 1000 ms timeout and DontFragment set.
                        string data = "";
                        byte[] buffer = Encoding.ASCII.GetBytes(data);
                        int timeout = 1000;
                        try
                        {
                            PingReply reply = pingSender.Send(_IpAddress.Split(':')[1].Replace("//",""), timeout, buffer, options);
                            // Either probe is enough; the HTTP GET runs only when the ping does
                            // not succeed.
                            if (reply.Status == IPStatus.Success || ConnectState(_IpAddress))
                            {
                                OpenThreadPoolMain();
                                return true;
                            }
                        }
                        catch
                        {
                            if (ConnectState(_IpAddress))
                            {
                                OpenThreadPoolMain();
                                return true;
                            }
                        }
                        finally
                        {
                            // Disposes the Ping on every path, including the returns above.
                            pingSender.Dispose();
                        }
                    }
                }
                catch { }
            }
            return false;
        }
    }
}
