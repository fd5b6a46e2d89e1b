/*
 * Exercises OracleHelper end to end: plain and parameter-bound transactions through
 * ExecuteSqlTran, reads through ExcuteSqlGetDataSet and ExcuteSqlBackData, and DataTable saves
 * through both UpdateDataTable overloads. It also covers schema-table normalising, table listing
 * and connection checks. Each test starts from a freshly recreated T_HELPERTEST built by the
 * constructor. Names reads the NAME column ordered by id, so results can be compared as arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using Xunit;

namespace Transmission.SDK.Tests
{
    public class OracleHelperTests
    {
        private readonly OracleHelper helper = Database.Helper();

        public OracleHelperTests()
        {
            helper.ExcuteSql("DROP TABLE IF EXISTS T_HELPERTEST");
            helper.ExcuteSql("CREATE TABLE T_HELPERTEST (HELPERTEST_ID NUMBER(10), NAME VARCHAR2(50), PRICE NUMBER(10,2), CREATE_DATE DATE)");
        }

        private string[] Names()
        {
            return helper.ExcuteSqlGetDataSet("SELECT NAME FROM T_HELPERTEST ORDER BY HELPERTEST_ID").Tables[0]
                .Rows.Cast<DataRow>().Select(row => row["NAME"].ToString()).ToArray();
        }

        [Fact]
        public void ExecuteSqlTranCommitsAllOrRollsAllBack()
        {
            helper.ExecuteSqlTran(new List<string> { "INSERT INTO T_HELPERTEST (HELPERTEST_ID, NAME) VALUES (1, 'a')", "INSERT INTO T_HELPERTEST (HELPERTEST_ID, NAME) VALUES (2, 'b')" });
            Assert.Equal(new[] { "a", "b" }, Names());

            // The UPDATE succeeds and the INSERT then fails on a missing table. Because both run
            // in one transaction, the error names the missing table and the names read back
            // unchanged.
            Exception error = Assert.ThrowsAny<Exception>(() => helper.ExecuteSqlTran(new List<string> { "UPDATE T_HELPERTEST SET NAME = 'changed'", "INSERT INTO T_MISSING VALUES (1)" }));
            Assert.Contains("T_MISSING", error.Message);
            Assert.Equal(new[] { "a", "b" }, Names());
        }

        [Fact]
        public void ExecuteSqlTranBindsParameters()
        {
            OracleParameter name = new OracleParameter("NAME", OracleType.VarChar);
            // The apostrophe is bound as a parameter value, so it is stored as written with no
            // doubling.
            name.Value = "it's";
            OracleParameter date = new OracleParameter("CREATE_DATE", OracleType.DateTime);
            date.Value = new DateTime(2026, 3, 4, 5, 6, 7);
            OracleHelper.OracleSQLInfo info = new OracleHelper.OracleSQLInfo();
            info.sqlString = "INSERT INTO T_HELPERTEST (HELPERTEST_ID, NAME, CREATE_DATE) VALUES (1, :NAME, :CREATE_DATE)";
            info.sqlStringArray = new List<OracleParameter> { name, date };

            helper.ExecuteSqlTran(new List<OracleHelper.OracleSQLInfo> { info });

            // The second argument names the resulting DataTable, which is then looked up by that
            // name.
            DataRow row = helper.ExcuteSqlGetDataSet("SELECT * FROM T_HELPERTEST", "Rows").Tables["Rows"].Rows[0];
            Assert.Equal("it's", row["NAME"]);
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), row["CREATE_DATE"]);
            // COUNT comes back as a decimal, hence 1m rather than an int.
            Assert.Equal(1m, helper.ExcuteSqlBackData("SELECT COUNT(1) FROM T_HELPERTEST"));
        }

        [Fact]
        public void UpdateDataTableWritesEditedAndNewRows()
        {
            helper.ExcuteSql("ALTER TABLE T_HELPERTEST ADD PRIMARY KEY (HELPERTEST_ID)");
            helper.ExcuteSql("INSERT INTO T_HELPERTEST (HELPERTEST_ID, NAME, PRICE) VALUES (1, 'a', 1.5)");
            DataTable table = helper.ExcuteSqlGetDataSet("SELECT * FROM T_HELPERTEST").Tables[0];
            table.Rows[0]["NAME"] = "edited";
            // Values go in column order (id, name, price, date), with decimals for the NUMBER
            // columns.
            table.Rows.Add(2m, "new", 2.25m, DBNull.Value);

            // One call writes both pending changes: the edited NAME of row 1 and the whole added
            // row 2.
            helper.UpdateDataTable(table, "SELECT * FROM T_HELPERTEST");

            Assert.Equal(new[] { "edited", "new" }, Names());
            Assert.Equal(2.25m, helper.ExcuteSqlBackData("SELECT PRICE FROM T_HELPERTEST WHERE HELPERTEST_ID = 2"));
        }

        [Fact]
        public void UpdateDataTableSavesParentAndChildTablesFromQueries()
        {
            helper.ExcuteSql("DROP TABLE IF EXISTS T_HELPERCHILD");
            helper.ExcuteSql("CREATE TABLE T_HELPERCHILD (HELPERCHILD_ID NUMBER(10) PRIMARY KEY, HELPERTEST_ID NUMBER(10), NAME VARCHAR2(50))");
            helper.ExcuteSql("ALTER TABLE T_HELPERTEST ADD PRIMARY KEY (HELPERTEST_ID)");
            // The query array is ordered parent first, then child, matching the order of the two
            // tables passed with it.
            string[] sql = { "SELECT * FROM T_HELPERTEST", "SELECT * FROM T_HELPERCHILD" };
            DataTable parent = helper.ExcuteSqlGetDataSet(sql[0]).Tables[0];
            DataTable child = helper.ExcuteSqlGetDataSet(sql[1]).Tables[0];
            parent.Rows.Add(1m, "parent", DBNull.Value, DBNull.Value);
            child.Rows.Add(7m, 1m, "child");

            helper.UpdateDataTable(parent, child, sql, "HELPERTEST_ID");

            Assert.Equal(new[] { "parent" }, Names());
            Assert.Equal("child", helper.ExcuteSqlBackData("SELECT NAME FROM T_HELPERCHILD WHERE HELPERTEST_ID = 1"));
            // After the save the child row's change has been accepted, so it reads as Unchanged.
            Assert.Equal(DataRowState.Unchanged, child.Rows[0].RowState);
        }

        [Fact]
        public void SchemaFixMarksTableIdAsKeyWhereNoneIs()
        {
            // A hand-built schema table with the six string columns that the fix routine reads and
            // rewrites.
            DataTable columns = new DataTable();
            foreach (string name in new[] { "Column_Name", "Column_DataType", "Column_DefaultValue", "Column_IsNullable", "Column_IsKey", "Column_Comment" })
            {
                columns.Columns.Add(name);
            }
            // Type String, a padded default and N, N go in. After the fix the row reads as
            // Decimal, default "0" trimmed, not nullable and key, and its empty comment is
            // replaced by the column name.
            columns.Rows.Add("HELPERTEST_ID", "System.String", " 0 ", "N", "N", "");
            // Y and no become True and False, while the Double type, the empty default and the
            // existing comment stay as given.
            columns.Rows.Add("PRICE", "System.Double", "", "Y", "no", "价格");

            helper.DBTable_GetSchemaFixDataType(columns, "T_HELPERTEST");

            Assert.Equal(new object[] { "HELPERTEST_ID", "System.Decimal", "0", "False", "True", "HELPERTEST_ID" }, columns.Rows[0].ItemArray);
            Assert.Equal(new object[] { "PRICE", "System.Double", "", "True", "False", "价格" }, columns.Rows[1].ItemArray);
        }

        [Fact]
        public void TableListsAndConnectionTest()
        {
            // Both listing methods must show the test table in their TABLE_NAME column.
            Assert.Contains("T_HELPERTEST", helper.GetTableName_Old().Rows.Cast<DataRow>().Select(row => row["TABLE_NAME"].ToString()));
            Assert.Contains("T_HELPERTEST", helper.GetTableName().Rows.Cast<DataRow>().Select(row => row["TABLE_NAME"].ToString()));
            Assert.True(helper.ConnTest());
            // A wrong password makes ConnTest return false rather than throw.
            Assert.False(new OracleHelper("127.0.0.1", "3306", "TRANSMISSION", "transmission", "wrong").ConnTest());
        }
    }
}
