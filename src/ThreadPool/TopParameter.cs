using System;
using System.Collections.Generic;
namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 上传参数 
    /// </summary>
    public class TopParameter
    {
        /// <summary>
        /// 待上传的数据表名称（映射的数据表）
        /// </summary>
        public string LocalTableName { get; set; }

        /// <summary>
        /// 待上传数据的主键(比如本地表是id,那么这里就会是id)
        /// </summary>
        public Dictionary<string, DataCheckHelper.ValueType> FieldKeyList { get; set; }

        /// <summary>
        /// 智能过滤条件
        /// </summary>
        public string FilterDataTableSql { get; set; }


        /// <summary>
        /// 用于json字符串
        /// </summary>
        public TopParameter() { }

        /// <summary>
        /// 带参
        /// </summary>
        /// <param name="_LocalTableName">表名</param>
        /// <param name="_FieldKeyList">待上传数据的主键(比如本地表是id,那么这里就会是id)</param>
        /// <param name="_FilterDataTableSql">智能过滤条件</param>
        public TopParameter(string _LocalTableName, Dictionary<String, DataCheckHelper.ValueType> _FieldKeyList, String _FilterDataTableSql = null)
        {
            // Values are stored as given. FilterDataTableSql stays null when omitted.
            this.LocalTableName = _LocalTableName;
            // The keys are the local primary key columns. For example, a local table keyed by id
            // would hold id here.
            this.FieldKeyList = _FieldKeyList;
            this.FilterDataTableSql = _FilterDataTableSql;
        }
    }
}
