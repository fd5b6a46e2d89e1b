/*
 * Turns the public properties of objects of type T into Oracle INSERT and UPDATE statements by
 * reflection, then hands them to OracleHelper to run. Each method walks typeof(T).GetProperties()
 * and sorts every property by type into a string, numeric/boolean or date branch, and a
 * bind-parameter method adds a byte-array branch. For each property it appends a column name and
 * either a SQL literal or a ":Name" placeholder to comma-separated strings, and it skips
 * properties of any other type. The single-object insert runs one statement through ExcuteSql. The
 * list methods collect one statement per item and pass the whole batch to an ExecuteSqlTran
 * overload, so the batch commits or rolls back as one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OracleClient;

namespace Transmission.SDK
{
    /// <summary>
    /// Every member is static and nothing is stored between calls; T only supplies the property
    /// list read by reflection, and the objects passed in supply the values.
    /// </summary>
    public class OperationDataHelper<T>
    {

        /// <summary>
        /// ORACLE 根据对象 插入数据库 仅插入一条数据
        /// 不支持对象类型为布尔类型
        /// </summary>
        /// <param name="oracleHelper"></param>
        /// <param name="t"></param>
        /// <param name="tableName"></param>
        /// <param name="primaryKey"></param>
        /// <param name="nextval"></param>
        public static void InsertTableData(OracleHelper oracleHelper, T t, string tableName, string primaryKey, string nextval)
        {
            // Every check runs before any reflection or database work, so a missing argument fails
            // without touching the table. All three strings are required because the generated
            // statement always names the key column and uses nextval, as raw SQL text, for its
            // value.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exception("表名不可为空！");
            }
            if (string.IsNullOrEmpty(primaryKey))
            {
                throw new Exception("表名主键名不可为空！");
            }
            if (string.IsNullOrEmpty(nextval))
            {
                throw new Exception("序列不可为空！");
            }
            try
            {
                // GetProperties promises no particular order, but column and columnValue are
                // appended in the same iteration, so each name stays paired with its value.
                System.Reflection.PropertyInfo[] pds = typeof(T).GetProperties();

                string column = string.Empty;
                string columnValue = string.Empty;
                foreach (System.Reflection.PropertyInfo pd in pds)
                {
                    // The comparison ignores case and skips three names: the key column, the key
                    // name plus "_Encrypt", and KEYID. With primaryKey "Id", the properties "ID",
                    // "Id_Encrypt" and "KeyId" never reach the column list, and the key gets its
                    // value from nextval instead.
                    if (pd.Name.ToUpper() != primaryKey.ToUpper() && pd.Name.ToUpper() != (primaryKey + "_Encrypt").ToUpper() && pd.Name.ToUpper() != "KEYID")
                    {
                        object value = pd.GetValue(t, null);
                        // IsType compares full type names along the base-type chain. A string
                        // property matches either test on its first step.
                        if (IsType(pd.PropertyType, "System.String") || pd.PropertyType == typeof(string))
                        {//字符型
                            // A null or empty string adds no column at all, so the database
                            // decides that column's value.
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                // Doubling single quotes keeps the literal intact: the value it's
                                // becomes 'it''s'.
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + "'" + value.ToString().Replace("'", "''") + "'";
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.Int16]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int32]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int64]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Double]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Decimal]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Boolean]") ||
                                pd.PropertyType == typeof(Int16) ||
                                pd.PropertyType == typeof(int) ||
                                pd.PropertyType == typeof(Int64) ||
                                pd.PropertyType == typeof(double) ||
                                pd.PropertyType == typeof(decimal) ||
                                pd.PropertyType == typeof(bool))
                        {
                            // A non-nullable value type boxes to a non-null object, so it is
                            // always written. A Nullable with no value boxes to null and is left
                            // out.
                            if (value != null)
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                // InvariantCulture keeps '.' as the decimal separator, so 3.5 is
                                // written as 3.5 and not as "3,5", which would split into two
                                // values in the comma list. A bool is written as True or False.
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.DateTime]") ||
                                pd.PropertyType == typeof(DateTime))
                        {//时间型
                            if (value != null)
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                // The .NET format string and the Oracle TO_DATE mask describe the
                                // same layout, year/month/day hour:minute:second on a 24-hour
                                // clock, so the text round-trips exactly to the second.
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + string.Format(System.Globalization.CultureInfo.InvariantCulture, "TO_DATE('{0:yyyy/MM/dd HH:mm:ss}','YYYY/MM/DD HH24:MI:SS')", value);
                            }
                            else
                            {
                                // Only this method fills a null date: it uses DateTime.Now, taken
                                // while the statement is being built. The list insert leaves a
                                // null date out instead.
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + string.Format(System.Globalization.CultureInfo.InvariantCulture, "TO_DATE('{0:yyyy/MM/dd HH:mm:ss}','YYYY/MM/DD HH24:MI:SS')", DateTime.Now);
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        //根据主键新增时，不需要获取主键的值
                    }

                }
                // The key column and nextval always come first, and the leading comma is added
                // only when other columns exist. With table ORDERS, key ID, nextval S.NEXTVAL,
                // NAME="a" and QTY=2, this builds INSERT INTO ORDERS(ID,NAME,QTY)
                // VALUES(S.NEXTVAL,'a',2). With no eligible properties it builds INSERT INTO
                // ORDERS(ID) VALUES(S.NEXTVAL).
                string sqlValue = string.Format("INSERT INTO {0}({1}{2}) VALUES({3}{4})", tableName, primaryKey, (string.IsNullOrEmpty(column) ? "" : ",") + column, nextval, (string.IsNullOrEmpty(columnValue) ? "" : ",") + columnValue);
                // ExcuteSql opens its own connection and runs the statement without an explicit
                // transaction.
                oracleHelper.ExcuteSql(sqlValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// ORACLE 根据对象 插入数据库 根据主键修改数据库 理论上 使用返回的结果集来处理逻辑
        /// 不支持对象类型为布尔类型
        /// </summary>
        /// <param name="listData"></param>
        /// <param name="tableName"></param>
        /// <param name="whereName"></param>
        public static void UpdateTableData(OracleHelper oracleHelper, List<T> listData, string tableName, string[] whereName)
        {
            // listData and whereName must be non-null, but either may be empty.
            if (listData == null)
            {
                throw new Exception("数据集合不可为空！");
            }
            if (whereName == null)
            {
                throw new Exception("修改条件名不可为空！");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exception("表名不可为空！");
            }
            try
            {
                // There is one slot per item, and index tracks the next slot to fill, so the array
                // order matches the list order.
                string[] sqlArray = new string[listData.Count];
                int index = 0;
                foreach (T t in listData)
                {
                    #region 处理类
                    // Each item builds its own SET list and WHERE list from scratch.
                    System.Reflection.PropertyInfo[] pds = typeof(T).GetProperties();
                    string column = string.Empty;
                    string where = string.Empty;
                    foreach (System.Reflection.PropertyInfo pd in pds)
                    {
                        // This check skips any property whose name merely contains _ENCRYPT, as
                        // well as KEYID. Because WHERE conditions are gathered inside this same
                        // loop, a skipped property can never act as a condition either.
                        if (pd.Name.ToUpper().Contains("_Encrypt".ToUpper()) || pd.Name.ToUpper() == "KEYID")
                        {
                            continue;
                        }
                        object value = pd.GetValue(t, null);
                        if (IsType(pd.PropertyType, "System.String") || pd.PropertyType == typeof(string))
                        {//字符型
                            // A null or empty string joins neither SET nor WHERE, so it adds no
                            // condition even when its name is in whereName.
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                // Every written property goes into SET, the condition columns
                                // included. With whereName {"ID"}, ID=5 and NAME="x", the result
                                // is UPDATE T SET ID=5,NAME='x' WHERE ID=5, with columns in
                                // property order.
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name + "='" + value.ToString().Replace("'", "''") + "'";
                                // whereName entries are matched without regard to case. A name
                                // listed twice adds the same condition twice, joined by AND.
                                for (int i = 0; i < whereName.Length; i++)
                                {
                                    if (whereName[i].ToUpper().Equals(pd.Name.ToUpper()))
                                    {
                                        where += (string.IsNullOrEmpty(where) ? "" : " AND ") + pd.Name + "='" + value.ToString().Replace("'", "''") + "'";
                                    }
                                }
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.Int16]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int32]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int64]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Double]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Decimal]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Boolean]") ||
                                pd.PropertyType == typeof(Int16) ||
                                pd.PropertyType == typeof(int) ||
                                pd.PropertyType == typeof(Int64) ||
                                pd.PropertyType == typeof(double) ||
                                pd.PropertyType == typeof(decimal) ||
                                pd.PropertyType == typeof(bool))
                        {
                            if (value != null)
                            {
                                // This uses the same invariant formatting as the inserts, so
                                // decimals keep '.'. The SET part and the WHERE part render the
                                // value the same way.
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name + "=" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                                for (int i = 0; i < whereName.Length; i++)
                                {
                                    if (whereName[i].ToUpper().Equals(pd.Name.ToUpper()))
                                    {
                                        where += (string.IsNullOrEmpty(where) ? "" : " AND ") + pd.Name + "=" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.DateTime]") ||
                                pd.PropertyType == typeof(DateTime))
                        {//时间型
                            if (value != null)
                            {
                                // The SET part and the WHERE part use the same TO_DATE form, so a
                                // date used as a condition matches to the second.
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name + "=" + string.Format(System.Globalization.CultureInfo.InvariantCulture, "TO_DATE('{0:yyyy/MM/dd HH:mm:ss}','YYYY/MM/DD HH24:MI:SS')", value);
                                for (int i = 0; i < whereName.Length; i++)
                                {
                                    if (whereName[i].ToUpper().Equals(pd.Name.ToUpper()))
                                    {
                                        where += (string.IsNullOrEmpty(where) ? "" : " AND ") + pd.Name + "=" + string.Format(System.Globalization.CultureInfo.InvariantCulture, "TO_DATE('{0:yyyy/MM/dd HH:mm:ss}','YYYY/MM/DD HH24:MI:SS')", value);
                                    }
                                }
                            }
                        }
                        else
                        {

                        }
                    }
                    #endregion
                    // The slot starts as null, and appending a string to null yields just that
                    // string, so each slot ends up holding exactly one UPDATE.
                    sqlArray[index] += string.Format("UPDATE {0} SET {1} WHERE {2}", tableName, column, where);
                    index++;
                }
                // All updates run in one transaction through the string[] overload, so one failing
                // statement rolls back the whole batch. An empty list yields an empty array, and
                // the transaction then commits with no statements run.
                oracleHelper.ExecuteSqlTran(sqlArray);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// ORACLE 集合数据 插入数据库 可以指定是否含标识主键
        /// 不支持对象类型为布尔类型
        /// </summary>
        /// <param name="oracleHelper"></param>
        /// <param name="listData"></param>
        /// <param name="tableName"></param>
        /// <param name="isPrimaryKey"></param>
        /// <param name="primaryKey"></param>
        /// <param name="nextval"></param>
        public static void InsertTableData(OracleHelper oracleHelper, List<T> listData, string tableName, bool isPrimaryKey = false, string primaryKey = "", string nextval = "")
        {
            // The list must be non-null. The check for an empty list comes later, once no
            // statements have been built.
            if (listData == null)
            {
                throw new Exception("数据集合不可为空！");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exception("表名不可为空！");
            }
            // The key name and the sequence are required only when the key is generated; otherwise
            // both may be left at their empty defaults.
            if (isPrimaryKey)
            {
                if (string.IsNullOrEmpty(primaryKey))
                {
                    throw new Exception("表名主键名不可为空！");
                }
                if (string.IsNullOrEmpty(nextval))
                {
                    throw new Exception("序列不可为空！");
                }
            }
            try
            {
                List<string> sqlArray = new List<string>();
                string sqlValue = string.Empty;
                foreach (T t in listData)
                {
                    System.Reflection.PropertyInfo[] pds = typeof(T).GetProperties();

                    string column = string.Empty;
                    string columnValue = string.Empty;
                    foreach (System.Reflection.PropertyInfo pd in pds)
                    {
                        // The key column is skipped only when isPrimaryKey is set, and KEYID is
                        // always skipped. Names containing primaryKey + "_Encrypt" are always
                        // skipped too: with the default empty primaryKey, that test becomes
                        // "contains _ENCRYPT".
                        if (
                            ((isPrimaryKey && pd.Name.ToUpper() == primaryKey.ToUpper()) ||
                            pd.Name.ToUpper().Contains((primaryKey + "_Encrypt").ToUpper())) || 
                            pd.Name.ToUpper() == "KEYID")
                        {
                            //根据主键新增时，不需要获取主键的值
                            continue;
                        }
                        object value = pd.GetValue(t, null);
                        if (IsType(pd.PropertyType, "System.String") || pd.PropertyType == typeof(string))
                        {//字符型
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + "'" + value.ToString().Replace("'", "''") + "'";
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.Int16]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int32]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int64]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Double]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Decimal]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Boolean]") ||
                                pd.PropertyType == typeof(Int16) ||
                                pd.PropertyType == typeof(int) ||
                                pd.PropertyType == typeof(Int64) ||
                                pd.PropertyType == typeof(double) ||
                                pd.PropertyType == typeof(decimal) ||
                                pd.PropertyType == typeof(bool))
                        {
                            if (value != null)
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.DateTime]") ||
                                pd.PropertyType == typeof(DateTime))
                        {//时间型
                            // A null date is left out here, unlike in the single-object insert,
                            // which writes DateTime.Now in its place.
                            if (value != null)
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + string.Format(System.Globalization.CultureInfo.InvariantCulture, "TO_DATE('{0:yyyy/MM/dd HH:mm:ss}','YYYY/MM/DD HH24:MI:SS')", value);
                            }
                        }
                        else
                        {
                        }
                    }
                    // With a generated key, each statement gets the key column and nextval in
                    // front, as in the single insert. Without one, the statement lists only the
                    // gathered columns.
                    if (isPrimaryKey)
                    {
                        sqlArray.Add(string.Format("INSERT INTO {0}({1}{2}) VALUES({3}{4})", tableName, primaryKey, (string.IsNullOrEmpty(column) ? "" : ",") + column, nextval, (string.IsNullOrEmpty(columnValue) ? "" : ",") + columnValue));
                    }
                    else
                    {
                        // When every property is null or empty, column and columnValue are both
                        // empty, and the statement is built as INSERT INTO T() VALUES().
                        sqlArray.Add(string.Format("INSERT INTO {0}({1}) VALUES({2})", tableName, column, columnValue));
                    }
                }
                // sqlArray is created above and so is never null here. An empty input list reaches
                // the else branch and throws before any connection is opened.
                if (sqlArray != null && sqlArray.Count > 0)
                {
                    // The List<string> overload runs the statements in list order in one
                    // transaction, so a failure rolls back every earlier insert in the batch.
                    oracleHelper.ExecuteSqlTran(sqlArray);
                }
                else
                {
                    throw new Exception("SQL语句不可为空！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// ORACLE 集合数据(用蛋疼的OracleParameter) 插入数据库 
        /// 不支持对象类型为布尔类型
        /// </summary>
        /// <param name="oracleHelper"></param>
        /// <param name="listData"></param>
        /// <param name="tableName"></param>
        public static void InsertTableData_OracleParameter(OracleHelper oracleHelper, List<T> listData, string tableName)
        {
            if (listData == null)
            {
                throw new Exception("数据集合不可为空！");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exception("表名不可为空！");
            }
            try
            {
                // Each item becomes one OracleSQLInfo that pairs its SQL text with its own
                // parameter list. Parameter objects are therefore never shared between statements.
                List<OracleHelper.OracleSQLInfo> sqlInfoArray = new List<OracleHelper.OracleSQLInfo>();
                foreach (T t in listData)
                {
                    OracleHelper.OracleSQLInfo _oracleSQLInfo=new OracleHelper.OracleSQLInfo();
                    List<OracleParameter> _OracleParameterArray = new List<OracleParameter>();
                    // The table name is inserted directly, and {0} and {1} are filled in once the
                    // columns are known.
                    string InsertSql = "INSERT INTO " + tableName + " ({0}) VALUES ({1})";
                    System.Reflection.PropertyInfo[] pds = typeof(T).GetProperties();
                    string column = string.Empty;
                    string columnValue = string.Empty;
                    // No property is skipped by name here: key columns, KEYID and _Encrypt
                    // properties are all bound whenever they hold a value.
                    foreach (System.Reflection.PropertyInfo pd in pds)
                    {
                        // A bool or bool? property throws as soon as the loop reaches it, whatever
                        // its value, because that branch tests only the type. Nothing has been
                        // executed at that point, so the table is untouched.
                        object value = pd.GetValue(t, null);
                        if (IsType(pd.PropertyType, "System.String") || pd.PropertyType == typeof(string))
                        {//字符型
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                // The placeholder is ":" plus the property name, and
                                // GetOracleParameter is given the bare name. For a property NAME,
                                // the SQL holds :NAME and the parameter is named NAME.
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + ":" + pd.Name;
                                _OracleParameterArray.Add(GetOracleParameter(OracleType.VarChar, pd.Name, value));
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.Int16]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int32]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Int64]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Double]") ||
                                IsType(pd.PropertyType, "System.Nullable`1[System.Decimal]") ||
                                pd.PropertyType == typeof(Int16) ||
                                pd.PropertyType == typeof(int) ||
                                pd.PropertyType == typeof(Int64) ||
                                pd.PropertyType == typeof(double) ||
                                pd.PropertyType == typeof(decimal)
                            )
                        {
                            // A boxed number never prints as an empty string, so for numbers this
                            // test only filters out null.
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + ":" + pd.Name;
                                _OracleParameterArray.Add(GetOracleParameter(OracleType.Number, pd.Name, value));
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.Boolean]") ||
                                pd.PropertyType == typeof(bool))
                        {
                            //不支持
                            throw new Exception("ORACLE数据 不支持 Boolean，请使用Number 类型！");
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System.DateTime]") ||
                                pd.PropertyType == typeof(DateTime))
                        {//时间型
                            // As in the list insert, a null date is left out rather than filled
                            // in.
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + ":" + pd.Name;
                                _OracleParameterArray.Add(GetOracleParameter(OracleType.DateTime, pd.Name, value));
                            }
                        }
                        else if (IsType(pd.PropertyType, "System.Nullable`1[System..Byte[]]") ||
                                pd.PropertyType == typeof(Byte[]))
                        {//Blob
                            // A byte array's ToString is its type name, never empty, so any
                            // non-null array is bound as a Blob, a zero-length one included.
                            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                            {
                                column += (string.IsNullOrEmpty(column) ? "" : ",") + pd.Name;
                                columnValue += (string.IsNullOrEmpty(columnValue) ? "" : ",") + ":" + pd.Name;
                                _OracleParameterArray.Add(GetOracleParameter(OracleType.Blob, pd.Name, value));
                            }
                        }
                        else
                        {
                        }
                    }

                    // An item with no bindable value throws, and the whole call stops before
                    // anything runs, so no earlier item in the list is written either.
                    if (!string.IsNullOrEmpty(column) && !string.IsNullOrEmpty(columnValue))
                    {
                        _oracleSQLInfo.sqlString = string.Format(InsertSql, column, columnValue);
                        _oracleSQLInfo.sqlStringArray = _OracleParameterArray;
                        sqlInfoArray.Add(_oracleSQLInfo);
                    }
                    else
                    {
                        throw new Exception("不可存在所有值为空的SQL数据！");
                    }
                }
                // sqlInfoArray is always created above, so only an empty input list reaches the
                // throw.
                if (sqlInfoArray != null && sqlInfoArray.Count > 0)
                {
                    // The OracleSQLInfo overload clears the command's parameters before each
                    // statement and binds that statement's own list.
                    oracleHelper.ExecuteSqlTran(sqlInfoArray);
                }
                else
                {
                    throw new Exception("SQL语句集合不可为空！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 判断 属性类型是否为指定类型或继承自该类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static bool IsType(Type type, string typeName)
        {
            // The method walks up the base-type chain, comparing Type.ToString() against the name
            // at each step. An int? property prints as System.Nullable`1[System.Int32] and matches
            // on the first step. A derived class matches a base class's name a few steps up. The
            // walk stops at System.Object or at a type with no base, so interface names never
            // match.
            if (type.ToString() == typeName)
                return true;
            else if (type.ToString() == "System.Object" || type.BaseType == null)
                return false;
            else
                return IsType(type.BaseType, typeName);
        }
        /// <summary>
        /// 为ORACLE数据庫 获取数据库的参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static OracleParameter GetOracleParameter(OracleType type, string name, object value)
        {
            // The parameter carries the boxed value as it was read, and the ":" prefix appears
            // only in the SQL text, not in the parameter name.
            OracleParameter parameter = new OracleParameter(name, type);
            parameter.Value = value;
            return parameter;
        }
    }
}
