/*
 * Wraps System.Data.OracleClient around one stored connection string. Every database method
 * creates and disposes its own OracleConnection, so no connection stays open between calls, and
 * ConnStr is the only state the class holds. Oracle errors are caught and rethrown as a plain
 * Exception that carries only the message. The ExecuteSqlTran overloads run several statements on
 * one connection inside one transaction and commit only after all of them succeed. OracleSQLInfo
 * pairs a statement with its bind parameters for the parameterised overload.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.OracleClient;

namespace Transmission.SDK
{
    public class OracleHelper
    {
        #region 构造函数部分
        /// <summary>
        /// The connection string is read on every call. The parameterless constructor leaves it
        /// null, so ConnString must be set before any database method is used.
        /// </summary>
        private string ConnStr = null;

        public OracleHelper(string OracleConnStr)
        {
            ConnStr = OracleConnStr;
        }

        public OracleHelper()
        {
        }
        /// <summary>
        /// ORACLE数据库连接字符串
        /// </summary>
        /// <param name="Server">数据库服务器IP</param>
        /// <param name="Port">端口</param>
        /// <param name="Name">数据服务名称</param>
        /// <param name="UserName">数据(实例名称)库用户</param>
        /// <param name="UserPwd">数据(实例名称)库用户密码</param>
        public OracleHelper(string Server, string Port, string Name, string UserName, string UserPwd)
        {
            // The constructor builds a full descriptor for a TCP address, a dedicated server and a
            // service name, then appends the user and password. Each argument is inserted as
            // given, which is why the port is passed as text.
            ConnStr = "Data Source=(DESCRIPTION =" +
                               "(ADDRESS = (PROTOCOL = TCP)(HOST = " + Server + ")(PORT = " + Port + "))" +
                           "(CONNECT_DATA =" +
                           "(SERVER = DEDICATED)" +
                           "(SERVICE_NAME = " + Name + ")));" +
                           " User ID=" + UserName + ";" +
                           " PassWord=" + UserPwd;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnString
        {
            get { return ConnStr; }
            set { ConnStr = value; }
        }
        #endregion

        #region 数据库访问函数

        /// <summary>
        /// 根据实体 Oracle 系统表 获取该类型下 所有 存在数据 表名 
        /// </summary>
        /// <returns></returns>
        public DataTable GetTableName()
        {
            // The using block disposes the connection even when Open or GetSchema throws. The
            // catch keeps only the message text.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                try
                {
                    conn.Open();
                    // GetSchema("Tables") returns the provider's metadata rows for tables, not
                    // their data.
                    DataTable dt = conn.GetSchema("Tables");
                    conn.Close();
                    return dt;
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }
        /// <summary>
        /// 根据实体 Oracle 系统表 获取该类型下 所有 存在数据 视图名
        /// </summary>
        /// <returns></returns>
        public DataTable GetViewName()
        {
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                try
                {
                    conn.Open();
                    DataTable dt = conn.GetSchema("Views");
                    conn.Close();
                    return dt;
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }

        /// <summary>
        /// 根据实体 Oracle 系统表 获取该类型下 所有 存在数据 表名 
        /// </summary>
        /// <returns></returns>
        public DataTable GetTableName_Old()
        {
            // The query joins user_tables with user_tab_comments, so it lists only tables owned by
            // the connected user, each with its comment, ordered by name.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                DataSet ds = new DataSet();
                string commandText = "select a.TABLE_NAME,b.COMMENTS from user_tables a,user_tab_comments b WHERE a.TABLE_NAME=b.TABLE_NAME order by TABLE_NAME ";
                try
                {
                    conn.Open();
                    OracleDataAdapter da = new OracleDataAdapter(commandText, conn);
                    da.Fill(ds, "temp");
                }
                catch (OracleException e)
                {
                    throw new Exception(e.Message);
                }
                // Fill names the result "temp", and it is the only table in the DataSet, so index
                // 0 is that result.
                return ds.Tables[0];
            }
        }
        /// <summary>
        /// ORACLE连接 测试
        /// </summary>
        /// <returns></returns>
        public void TestConn()
        {
            // The only test is whether Open succeeds. The finally block closes the connection
            // whether or not Open threw.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        conn.Open();
                    }
                    catch (OracleException e)
                    {
                        throw new Exception(e.Message);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 测试ORACLECONN是否连接成功
        /// </summary>
        /// <returns></returns>
        public bool ConnTest()
        {
            // Any exception from TestConn becomes false, so a bad connection string and an
            // unreachable server look the same to the caller.
            try
            {
                TestConn();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 执行一条不返回结果的SqlString语句，返回对数据库操作所影响的条目数
        /// </summary>
        /// <param name="SQLString">多条SQL语句</param>
        public int ExcuteSql(string SQLString)
        {
            // The method returns the row count reported by ExecuteNonQuery. Only an
            // OracleException is rewrapped; other exceptions propagate unchanged.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                using (OracleCommand cmd = new OracleCommand(SQLString, conn))
                {
                    try
                    {
                        conn.Open();
                        int rows = cmd.ExecuteNonQuery();
                        conn.Close();
                        return rows;
                    }
                    catch (OracleException e)
                    {
                        throw new Exception(e.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 执行一条不返回结果的SqlString语句 并返回Table 返回这个 DataTable 指定名称的TableName
        /// </summary>
        /// <param name="SQLString">多条SQL语句</param>
        public DataSet ExcuteSqlGetDataSet(string SQLString, string TableName = "Template")
        {
            // Fill stores the result under TableName, "Template" by default, so the caller can
            // read ds.Tables[TableName]. Only an OracleException is rewrapped.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                DataSet ds = new DataSet();
                try
                {
                    conn.Open();
                    OracleDataAdapter da = new OracleDataAdapter(SQLString, conn);
                    da.Fill(ds, TableName);
                }
                catch (OracleException e)
                {
                    throw new Exception(e.Message);
                }
                return ds;
            }
        }
        /// <summary>
        /// 执行多条SqlString语句，实现Oracle多表数据库事务处理。
        /// </summary>
        /// <param name="SQLString">多条SQL语句</param>
        public void ExecuteSqlTran(string SQLString)
        {
            // The statement runs inside an explicit transaction. Any exception rolls it back
            // before rethrowing with only the message.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                conn.Open();
                using (OracleTransaction tran = conn.BeginTransaction())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Transaction = tran;
                    cmd.Connection = conn;
                    try
                    {
                        cmd.CommandText = SQLString;
                        cmd.ExecuteNonQuery();
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        tran.Rollback();
                        throw new Exception(e.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        tran.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 执行多条SqlString语句，实现Oracle多表数据库事务处理。
        /// </summary>
        /// <param name="SQLStringArray">多条SQL语句</param>
        public void ExecuteSqlTran(string[] SQLStringArray)
        {
            // The statements run in array order on one reused command. The first failure stops the
            // loop and rolls back every statement already run in the batch.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                conn.Open();
                using (OracleTransaction tran = conn.BeginTransaction())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Transaction = tran;
                    cmd.Connection = conn;
                    try
                    {
                        for (int i = 0; i < SQLStringArray.Length; i++)
                        {
                            cmd.CommandText = SQLStringArray[i];
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        tran.Rollback();
                        throw new Exception(e.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        tran.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// 执行多条SqlString语句，实现Oracle多表数据库事务处理。
        /// </summary>
        /// <param name="SQLStringArray">多条SQL语句</param>
        public void ExecuteSqlTran(List<string> SQLStringArray)
        {
            // This behaves like the array overload, taking the count from the list.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                conn.Open();
                using (OracleTransaction tran = conn.BeginTransaction())
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Transaction = tran;
                    cmd.Connection = conn;

                    try
                    {
                        for (int i = 0; i < SQLStringArray.Count; i++)
                        {
                            cmd.CommandText = SQLStringArray[i];
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();//提交
                    }
                    catch (Exception e)
                    {
                        tran.Rollback();//回滚
                        throw new Exception(e.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        tran.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// 傳入ORACLE執行實體sql語句 實現多表事物
        /// </summary>
        /// <param name="OracleSQLInfos"></param>
        public void ExecuteSqlTran(List<OracleSQLInfo> OracleSQLInfos)
        {
            // This overload catches only OracleException for rollback. Its finally block closes
            // the connection whether or not the batch committed.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                conn.Open();
                OracleCommand cmd = new OracleCommand();
                cmd.Connection = conn;
                OracleTransaction tran = conn.BeginTransaction();
                cmd.Transaction = tran;
                try
                {
                    foreach (OracleSQLInfo _OracleSQLInfo in OracleSQLInfos)
                    {
                        cmd.CommandText = _OracleSQLInfo.sqlString;
                        // The command is reused for every statement, so the previous statement's
                        // parameters must be removed before the next list is bound.
                        cmd.Parameters.Clear();
                        foreach (OracleParameter para in _OracleSQLInfo.sqlStringArray)
                        {
                            cmd.Parameters.Add(para);
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (OracleException e)
                {
                    tran.Rollback();
                    throw new Exception(e.Message);
                }
                finally
                {
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 根据SQLString语句更新 DataTable数据
        /// </summary>
        /// <param name="SqlStr">SQL数据更新语句</param>
        /// <param name="dt"></param>
        public void UpdateDataTable(DataTable dt, string SqlStr)
        {
            // OracleCommandBuilder derives INSERT, UPDATE and DELETE commands from the SELECT in
            // SqlStr. Update then applies each row's pending state in dt (added, modified or
            // deleted), and that SELECT must cover a primary key.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                conn.Open();
                try
                {
                    OracleDataAdapter adapter = new OracleDataAdapter(SqlStr, conn);
                    // Creating the builder attaches it to the adapter, so it is needed even though
                    // cb is never read again.
                    OracleCommandBuilder cb = new OracleCommandBuilder(adapter);
                    adapter.Update(dt);
                }
                catch (OracleException e)
                {
                    throw new Exception(e.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// 保存父子DataTable
        /// </summary>
        /// <param name="ParentTable"></param>
        /// <param name="ChildTable"></param>
        /// <param name="SqlStr"></param>
        /// <param name="mainName"></param>
        public void UpdateDataTable(DataTable ParentTable, DataTable ChildTable, string[] SqlStr, string mainName)
        {
            // SqlStr[0] is the parent SELECT and SqlStr[1] the child SELECT, and mainName must be
            // a column in both tables.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                DataSet ds = new DataSet();
                conn.Open();
                try
                {
                    OracleDataAdapter parent = new OracleDataAdapter(SqlStr[0], conn);
                    OracleCommandBuilder pbuild = new OracleCommandBuilder(parent);
                    OracleDataAdapter child = new OracleDataAdapter(SqlStr[1], conn);
                    OracleCommandBuilder cbuild = new OracleCommandBuilder(child);
                    //表可能已属于其它DataSet或同名，保存其副本
                    DataTable parentTable = ParentTable.Copy();
                    DataTable childTable = ChildTable.Copy();
                    parentTable.TableName = "Parent";
                    childTable.TableName = "Child";
                    // Working on copies with fixed names avoids a clash with a DataSet that the
                    // caller's tables may already belong to, and leaves the caller's tables
                    // unchanged until both saves succeed.
                    ds.Tables.Add(parentTable);
                    ds.Tables.Add(childTable);
                    // By default the relation also adds constraints, so child rows whose mainName
                    // value is missing from the parent copy make this line throw before anything
                    // is saved.
                    ds.Relations.Add(new DataRelation("ParentChild", ds.Tables[0].Columns[mainName], ds.Tables[1].Columns[mainName]));
                    // The parent is saved before the child, so new parent rows exist before child
                    // rows that refer to them are written.
                    parent.Update(ds.Tables[0]);
                    child.Update(ds.Tables[1]);
                    // The copies were the ones saved, so the originals are marked unchanged here
                    // to match the database. This happens only after both updates succeed.
                    ParentTable.AcceptChanges();
                    ChildTable.AcceptChanges();
                }
                catch (OracleException e)
                {
                    throw new Exception(e.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// ORACLE 执行* 统计语句的执行语句
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        public object ExcuteSqlBackData(string SQLString)
        {
            // ExecuteScalar returns the first column of the first row, or null when the query
            // returns no rows.
            using (OracleConnection conn = new OracleConnection(ConnStr))
            {
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        cmd.Connection = GetConn(conn);
                        cmd.CommandText = SQLString;
                        object obj= cmd.ExecuteScalar();
                        CloseConn(conn);
                        return obj;
                    }
                    catch (OracleException e)
                    {
                        throw new Exception(e.Message);
                    }
                }
            }
        }
        /// <summary>
        /// ORACLE 获取连接
        /// </summary>
        /// <param name="oleConn"></param>
        /// <returns></returns>
        public OracleConnection GetConn(OracleConnection oleConn)
        {
            // The connection is opened only when it is fully closed; in any other state it is
            // returned as it is.
            if (oleConn.State == ConnectionState.Closed)
            {
                oleConn.Open();
            }
            return oleConn;
        }

        /// <summary>
        /// ORACLE 关闭连接
        /// </summary>
        /// <param name="oleConn"></param>
        public void CloseConn(OracleConnection oleConn)
        {
            // The connection is closed only when it is Open, so a call on an already closed
            // connection does nothing.
            if (oleConn.State == ConnectionState.Open)
            {
                oleConn.Close();
            }
        }
        #endregion

        #region 优化过的 数据库访问函数
        /// <summary>
        /// 对ORACLE 优化过的DataTable 其他不支持需要进行DataType修正
        /// </summary>
        public void DBTable_GetSchemaFixDataType(DataTable dataTable,string tableName)
        {
            // The condition 1=2 returns no rows but the full column list with .NET types, which
            // provides the real type for each column. dataTable must hold the Column_Name,
            // Column_DataType, Column_IsKey, Column_IsNullable, Column_DefaultValue and
            // Column_Comment columns.
            DataTable dt_DataType = this.ExcuteSqlGetDataSet("Select * from "+tableName+" where 1=2", "temp").Tables[0];

            bool isKey = false;
            foreach (DataRow dr in dataTable.Rows)
            {
                // Spaces and double quotes are stripped from the stored default text.
                dr["Column_DefaultValue"] = dr["Column_DefaultValue"].ToString().Replace(" ", "").Replace("\"", "");
                // The replacement chain runs after lower-casing: "YES" becomes "True", "N" becomes
                // "False", "no" becomes "False", and "true" becomes "True". Its results contain no
                // lower-case n, y, false or true, so later steps do not alter earlier results for
                // these inputs.
                dr["Column_IsNullable"] = dr["Column_IsNullable"].ToString().ToLower().Replace("no", "False").Replace("yes", "True").Replace("n", "False").Replace("y", "True").Replace("false", "False").Replace("true", "True");
                dr["Column_IsKey"] = dr["Column_IsKey"].ToString().ToLower().Replace("no", "False").Replace("yes", "True").Replace("n", "False").Replace("y", "True").Replace("false", "False").Replace("true", "True");
                // A column with no comment uses its own name as the comment.
                if (string.IsNullOrEmpty(dr["Column_Comment"].ToString()))
                {
                    dr["Column_Comment"] = dr["Column_Name"];
                }
                foreach (DataColumn dc in dt_DataType.Columns)
                {
                    // Column names are compared without regard to case. A column already typed
                    // System.Double keeps that type; any other matched column takes the type the
                    // query reported.
                    if (dr["Column_Name"].ToString().ToLower() == dc.ColumnName.ToLower())
                    {
                        if (dr["Column_DataType"].ToString() != "System.Double")
                        {
                            dr["Column_DataType"] = dc.DataType.ToString();
                            break;
                        }
                        break;
                    }
                }
                // isKey becomes true once any row is marked as a key.
                if (dr["Column_IsKey"].ToString() == "True")
                {
                    isKey = true;
                }

            }
            //如果不存在主键
            if (!isKey)
            {
                // When no key is marked, the key is guessed from the table name: the text after
                // the first underscore plus "_ID". "T_ORDER" gives ORDER_ID, "ORDERS" gives
                // ORDERS_ID, and "A_B_C" gives B_C_ID. The match is case-sensitive, and only the
                // first matching row is marked.
                string principalKey = string.Empty;
                if (tableName.IndexOf("_") >= 0)
                {
                    principalKey = tableName.Substring(tableName.IndexOf("_") + 1);
                }
                else
                {
                    principalKey = tableName;
                }
                principalKey += "_ID";
                foreach (DataRow dr in dataTable.Rows)
                {
                    if (dr["Column_Name"].ToString() == principalKey)
                    {
                        dr["Column_IsKey"] = "True";
                        break;
                    }
                }
            }
            // AcceptChanges makes the edited values the rows' original values, so a later adapter
            // Update sees no pending changes in these rows.
            dataTable.AcceptChanges();
        }
        #endregion

        /// <summary>
        /// 用于存储 ORACLE SQl语句 及参数
        /// </summary>
        public class OracleSQLInfo
        {
            /// <summary>
            /// This holds the statement text, with ":Name" placeholders that match the names of the
            /// parameters in sqlStringArray.
            /// </summary>
            public string sqlString;
            /// <summary>
            /// This holds the parameters bound to sqlString; ExecuteSqlTran adds each one to the
            /// command before running that statement.
            /// </summary>
            public List<OracleParameter> sqlStringArray;
        }

    }
}
