/*
 * Pins two static helpers by example: IsArrayType turning a value type and raw text into an SQL
 * literal, and IsCheckValue deciding whether two values are equal under a given check type. Each
 * case stands alone, with no database or shared state involved.
 */
using System;
using Xunit;

namespace Transmission.SDK.Tests
{
    public class DataCheckHelperTests
    {
        [Fact]
        public void IsArrayTypeWritesSqlLiterals()
        {
            // Strings are quoted with each embedded single quote doubled, and an empty string
            // stays a quoted empty literal rather than becoming NULL.
            Assert.Equal("'O''Brien'", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, "O'Brien"));
            Assert.Equal("''", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.String, ""));
            Assert.Equal("12.5", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.Number, "12.5"));
            // Unlike strings, empty numeric text and whitespace-only date text both become NULL.
            Assert.Equal("NULL", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.Number, ""));
            Assert.Equal("NULL", DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, " "));
            // Date text is parsed and rewritten as a TO_DATE call with a fixed year-first format
            // mask.
            Assert.Equal("TO_DATE('2026/03/04 05:06:07','YYYY/MM/DD HH24:MI:SS')",
                DataCheckHelper.IsArrayType(DataCheckHelper.ValueType.DateTime, new DateTime(2026, 3, 4, 5, 6, 7).ToString()));
        }

        [Fact]
        public void IsCheckValueComparesByCheckType()
        {
            // Null and DBNull count as equal, and under Number an empty string also matches
            // DBNull.
            Assert.True(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.String, DBNull.Value, null));
            Assert.True(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.Number, "", DBNull.Value));
            Assert.False(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.String, "a", DBNull.Value));
            // Number compares by value, so 2.5 and the text "2.50" match, while String compares
            // text, so "2.5" and "2.50" differ.
            Assert.True(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.Number, 2.5m, "2.50"));
            Assert.False(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.Number, 2.5m, 2.51m));
            DateTime date = new DateTime(2026, 3, 4, 5, 6, 7);
            Assert.True(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.DateTime, date, date.ToString()));
            Assert.False(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.DateTime, date, date.AddSeconds(1)));
            Assert.True(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.String, "2.50", "2.50"));
            Assert.False(DataCheckHelper.IsCheckValue(DataCheckHelper.CheckType.String, "2.5", "2.50"));
        }
    }
}
