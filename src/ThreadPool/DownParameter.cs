/*
 * Holds the settings for one download (下发) job: a key-to-value-type map, a key-to-check-type map,
 * a second key-to-value-type map, optional field and table-filter arrays, and a delete-then-insert
 * flag. The class has no logic. It is filled either through the parameterless constructor and the
 * settable properties, or through the full constructor.
 */
using System;

using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading;

namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 下发参数
    /// </summary>
    public class DownParameter
    {
        /// <summary>
        /// 下发参数的键的类型集合
        /// </summary>
        public Dictionary<string, DataCheckHelper.ValueType> ParameterKeyList { get; set; }

        /// <summary>
        /// 下发参数的键的检验类型集合
        /// </summary>
        public Dictionary<string, DataCheckHelper.CheckType> ParameterCheckList { get; set; }

        /// <summary>
        /// 下发参数的键的类型集合
        /// </summary>
        public Dictionary<string, DataCheckHelper.ValueType> ParameterList { get; set; }


        /// <summary>
        /// 指定数据下发字段，他下面如果指定了字段那么只会对这里面的字段进行下发
        /// </summary>
        public String[] FilterFields { get; set; }

        /// <summary>
        /// 指定数据下发字段，表别名，i_table
        /// </summary>
        public String[] FilterDataTableSql { get; set; }

        /// <summary>
        /// 是否是删除后添加,true:删除数据后添加
        /// </summary>
        public bool IsDeleteInsert { get; set; }


        /// <summary>
        /// 用于json字符串
        /// </summary>
        public DownParameter()
        {

        }

        /// <summary>
        /// Stores the three dictionaries and two arrays by reference, so later changes to the
        /// caller's collections show through this object. Omitted optional arguments leave
        /// IsDeleteInsert false and both filter arrays null, and null filters are passed on
        /// unchanged.
        /// </summary>
        public DownParameter(Dictionary<string, DataCheckHelper.ValueType> _ParameterKeyList, Dictionary<string, DataCheckHelper.CheckType> ParameterCheckList, Dictionary<string, DataCheckHelper.ValueType> ParameterList, bool IsDeleteInsert = false, String[] FilterFields = null, String[] FilterDataTableSql = null)
        {
            this.ParameterKeyList = _ParameterKeyList;
            this.ParameterCheckList = ParameterCheckList;
            this.ParameterList = ParameterList;
            this.IsDeleteInsert = IsDeleteInsert;
            this.FilterFields = FilterFields;
            this.FilterDataTableSql = FilterDataTableSql;
        }

    }

}
