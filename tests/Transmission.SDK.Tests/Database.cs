using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Transmission.SDK.Tests
{
    /// <summary>
    /// The Oracle stand-in that stubs/start-db.sh lays out, and statements with parameters on it.
    /// </summary>
    public static class Database
    {
        public static OracleHelper Helper()
        {
            return new OracleHelper("127.0.0.1", "3306", "TRANSMISSION", "transmission", "transmission");
        }

        /// <summary>
        /// Runs sql with its :P0, :P1 ... placeholders bound to values, in order.
        /// </summary>
        public static void Execute(string sql, params object[] values)
        {
            List<OracleParameter> parameters = new List<OracleParameter>();
            for (int i = 0; i < values.Length; i++)
            {
                OracleParameter parameter = new OracleParameter("P" + i, OracleType.VarChar);
                parameter.Value = values[i] ?? DBNull.Value;
                parameters.Add(parameter);
            }
            OracleHelper.OracleSQLInfo info = new OracleHelper.OracleSQLInfo();
            info.sqlString = sql;
            info.sqlStringArray = parameters;
            Helper().ExecuteSqlTran(new List<OracleHelper.OracleSQLInfo> { info });
        }
    }
}
