/*
 * Turns field values into SQL literals and decides whether a downloaded value matches the local
 * one. IsArrayType picks the literal form from a column's ValueType. IsCheckValue first settles
 * blank values and then compares by the column's CheckType. Neither method keeps state, so they
 * can be called from any thread.
 */
using System;
using System.Globalization;

namespace Transmission.SDK
{
    /// <summary>
    /// 数据类型及数据校验
    /// </summary>
    public static class DataCheckHelper
    {
        /// <summary>
        /// 字段值类型：决定值写成SQL文字的方式
        /// </summary>
        public enum ValueType
        {
            String,
            Number,
            DateTime
        }

        /// <summary>
        /// 字段校验类型：决定下发值与本地值的比较方式
        /// </summary>
        public enum CheckType
        {
            String,
            Number,
            DateTime
        }

        /// <summary>
        /// 把字段值写成SQL文字，同一文字用于ORACLE语句及DataTable.Select条件
        /// </summary>
        /// <param name="valueType">字段值类型</param>
        /// <param name="value">字段值</param>
        /// <returns>SQL文字</returns>
        public static string IsArrayType(ValueType valueType, string value)
        {
            switch (valueType)
            {
                case ValueType.Number:
                    // The number text is passed through verbatim and unchecked, so "12.5" becomes
                    // 12.5. An empty or whitespace value becomes NULL.
                    return string.IsNullOrWhiteSpace(value) ? "NULL" : value;
                case ValueType.DateTime:
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return "NULL";
                    }
                    // DateTime.Parse reads the text in the current culture and throws
                    // FormatException if it cannot. The value is rewritten in a fixed invariant
                    // format whose Oracle mask matches it, so the server reads it the same way
                    // whatever the client's locale.
                    return "TO_DATE('" + DateTime.Parse(value).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "','YYYY/MM/DD HH24:MI:SS')";
                default:
                    // Single quotes are doubled, so it's becomes 'it''s', and null becomes ''.
                    // Unlike the other cases, blank text stays a quoted string, not NULL.
                    return "'" + (value == null ? "" : value.Replace("'", "''")) + "'";
            }
        }

        /// <summary>
        /// 下发值与本地值是否相同：空值彼此相同，数字按数值、时间按时间、文字按文字比较
        /// </summary>
        /// <param name="checkType">字段校验类型</param>
        /// <param name="localValue">本地值</param>
        /// <param name="centerValue">下发值</param>
        /// <returns>true:相同</returns>
        public static bool IsCheckValue(CheckType checkType, object localValue, object centerValue)
        {
            string localText = localValue == null || localValue == DBNull.Value ? "" : localValue.ToString();
            string centerText = centerValue == null || centerValue == DBNull.Value ? "" : centerValue.ToString();
            if (string.IsNullOrWhiteSpace(localText) || string.IsNullOrWhiteSpace(centerText))
            {
                // Blank here means null, DBNull or whitespace text. Two blanks are equal; a blank
                // against any value is not.
                return string.IsNullOrWhiteSpace(localText) && string.IsNullOrWhiteSpace(centerText);
            }
            switch (checkType)
            {
                case CheckType.Number:
                    // Converts the original objects, not their text, so a decimal 2.50 equals the
                    // string "2.5". Text that is not a number throws FormatException.
                    return Convert.ToDecimal(localValue) == Convert.ToDecimal(centerValue);
                case CheckType.DateTime:
                    return Convert.ToDateTime(localValue) == Convert.ToDateTime(centerValue);
                default:
                    // Exact, case-sensitive ordinal comparison of the ToString forms.
                    return localText == centerText;
            }
        }
    }
}
