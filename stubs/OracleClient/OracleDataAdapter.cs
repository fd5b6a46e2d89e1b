// Stand-in for Oracle's client (System.Data.OracleClient) and server: the members that
// Transmission.SDK calls, handed on to MariaDB in sql_mode ORACLE through MySqlConnector.
using MySqlConnector;

namespace System.Data.OracleClient
{
    public sealed class OracleDataAdapter
    {
        internal readonly MySqlDataAdapter Inner;

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
        {
            Inner = new MySqlDataAdapter(selectCommandText, selectConnection.Inner);
        }

        /// <summary>
        /// Fills the table srcTable of dataSet, with integer columns as System.Decimal.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = new DataTable(srcTable);
            int rows;
            try
            {
                rows = Inner.Fill(table);
            }
            catch (MySqlException e)
            {
                throw new OracleException(e);
            }
            DataTable result = table.Clone();
            foreach (DataColumn column in result.Columns)
            {
                if (OracleConnection.IsInteger(column.DataType))
                {
                    column.DataType = typeof(decimal);
                }
            }
            foreach (DataRow row in table.Rows)
            {
                result.Rows.Add(row.ItemArray);
            }
            result.AcceptChanges();
            if (dataSet.Tables.Contains(srcTable))
            {
                dataSet.Tables[srcTable].Merge(result);
            }
            else
            {
                dataSet.Tables.Add(result);
            }
            return rows;
        }

        public int Update(DataTable dataTable)
        {
            try
            {
                return Inner.Update(dataTable);
            }
            catch (MySqlException e)
            {
                throw new OracleException(e);
            }
        }
    }

    public sealed class OracleCommandBuilder
    {
        private readonly MySqlCommandBuilder inner;

        public OracleCommandBuilder(OracleDataAdapter adapter)
        {
            inner = new MySqlCommandBuilder(adapter.Inner);
        }
    }
}
