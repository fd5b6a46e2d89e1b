/*
 * Drives OperationDataHelper<T> against a real table. Objects go in through InsertTableData or its
 * parameter-bound variant, are read back through a SELECT ordered by SELL_ID, and are edited
 * through UpdateTableData, which is keyed by named columns. The constructor drops and recreates
 * T_SELLTEST, and xUnit builds a new instance for each test, so each test starts with an empty
 * table. Numeric columns read back as decimal, and null properties read back as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace Transmission.SDK.Tests
{
    public class OperationDataHelperTests
    {
        public class Sell
        {
            /// <summary>
            /// Nullable properties let a test leave a column unset, and each null value is stored
            /// as NULL.
            /// </summary>
            public int? SELL_ID { get; set; }
            public string NAME { get; set; }
            public decimal? PRICE { get; set; }
            public DateTime? CREATE_DATE { get; set; }
        }

        public class TaggedSell : Sell
        {
            /// <summary>
            /// An interface-typed property that the insert must leave out of the column list.
            /// </summary>
            public IList<string> TAGS { get; set; }
        }

        private readonly OracleHelper helper = Database.Helper();

        public OperationDataHelperTests()
        {
            helper.ExcuteSql("DROP TABLE IF EXISTS T_SELLTEST");
            helper.ExcuteSql("CREATE TABLE T_SELLTEST (SELL_ID NUMBER(10), NAME VARCHAR2(50), PRICE NUMBER(10,2), CREATE_DATE DATE)");
        }

        private DataTable Rows()
        {
            return helper.ExcuteSqlGetDataSet("SELECT * FROM T_SELLTEST ORDER BY SELL_ID").Tables[0];
        }

        [Fact]
        public void InsertsObjectsAndUpdatesThemByWhereName()
        {
            helper.ExcuteSql("DROP SEQUENCE IF EXISTS SEQ_SELLTEST");
            helper.ExcuteSql("CREATE SEQUENCE SEQ_SELLTEST START WITH 10");
            DateTime date = new DateTime(2026, 3, 4, 5, 6, 7);

            // SELL_ID is named as the column to fill from the sequence expression, so the object's
            // 99 is ignored. The row gets 10, the sequence's first value, and sorts after ids 1
            // and 2.
            OperationDataHelper<Sell>.InsertTableData(helper, new Sell { SELL_ID = 99, NAME = "O'Brien", PRICE = 2.5m, CREATE_DATE = date }, "T_SELLTEST", "SELL_ID", "SEQ_SELLTEST.NEXTVAL");
            OperationDataHelper<Sell>.InsertTableData(helper, new List<Sell> { new Sell { SELL_ID = 1, NAME = "a" }, new Sell { SELL_ID = 2, NAME = "b", PRICE = 1m } }, "T_SELLTEST");

            DataTable rows = Rows();
            Assert.Equal(new object[] { 1m, "a", DBNull.Value, DBNull.Value }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { 10m, "O'Brien", 2.5m, date }, rows.Rows[2].ItemArray);

            // Rows are matched on the listed where columns, so only the row with SELL_ID 2 changes
            // and row "a" stays as it was.
            OperationDataHelper<Sell>.UpdateTableData(helper, new List<Sell> { new Sell { SELL_ID = 2, NAME = "b2", PRICE = 3.75m, CREATE_DATE = date } }, "T_SELLTEST", new[] { "SELL_ID" });

            Assert.Equal(new object[] { 2m, "b2", 3.75m, date }, Rows().Rows[1].ItemArray);
            Assert.Equal("a", Rows().Rows[0]["NAME"]);
        }

        [Fact]
        public void InsertsObjectsWithOracleParameters()
        {
            DateTime date = new DateTime(2026, 3, 4, 5, 6, 7);

            OperationDataHelper<Sell>.InsertTableData_OracleParameter(helper, new List<Sell> { new Sell { SELL_ID = 1, NAME = "p", PRICE = 4.5m, CREATE_DATE = date }, new Sell { SELL_ID = 2 } }, "T_SELLTEST");

            Assert.Equal(new object[] { 1m, "p", 4.5m, date }, Rows().Rows[0].ItemArray);
            Assert.Equal(new object[] { 2m, DBNull.Value, DBNull.Value, DBNull.Value }, Rows().Rows[1].ItemArray);
        }

        [Fact]
        public void SkipsInterfaceTypedProperties()
        {
            OperationDataHelper<TaggedSell>.InsertTableData(helper, new List<TaggedSell> { new TaggedSell { SELL_ID = 1, NAME = "t", TAGS = new List<string> { "x" } } }, "T_SELLTEST");

            Assert.Equal(new object[] { 1m, "t", DBNull.Value, DBNull.Value }, Rows().Rows[0].ItemArray);
        }

        [Fact]
        public void BlankTableNameThrows()
        {
            // A blank table name must fail with this exact message before any row is written.
            Exception error = Assert.ThrowsAny<Exception>(() => OperationDataHelper<Sell>.InsertTableData(helper, new List<Sell> { new Sell() }, ""));
            Assert.Equal("表名不可为空！", error.Message);
            Assert.Empty(Rows().Rows);
        }
    }
}
