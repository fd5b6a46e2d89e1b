namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 配置文件过读取接口
    /// </summary>
    public interface IConfigInterface
    {
        /// <summary>
        /// 本地数据表名称
        /// </summary>
        /// <returns>TableName</returns>
        System.Collections.Hashtable onTableNameList();

        /// <summary>
        /// 对应本地数据表名称的Sql
        /// </summary>
        /// <returns>Sql</returns>
        System.Collections.Hashtable onAllDataSql();

        /// <summary>
        /// 对应本地数据表名称更新时间字段名称
        /// </summary>
        /// <returns>CreateDate</returns>
        System.Collections.Hashtable onCreateDateName();

        /// <summary>
        /// 对应本地数据表名称的表字段
        /// </summary>
        /// <returns></returns>
        System.Collections.Hashtable onTableDatas();

        /// <summary>
        /// 用于下发数据状态判断的字段名称
        /// </summary>
        /// <returns></returns>
        System.Collections.Hashtable onStateNames();

        /// <summary>
        /// 每次重试的时间间隔
        /// </summary>
        /// <returns></returns>
        System.Collections.Hashtable onTimeList();

        /// <summary>
        /// 每次重试的上传条数
        /// </summary>
        /// <returns></returns>
        System.Collections.Hashtable onMaxDataQuantityList();
    }
}
