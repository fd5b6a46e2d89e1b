/*
 * Converts between DataTable and a JSON array of row objects using Json.NET. JsonToDataSet reads
 * the array twice. The first pass adds every property name as a column, with a type chosen from
 * that property's values in all rows. The second pass builds one row per object, converting each
 * value to its column's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Transmission.SDK
{
    /// <summary>
    /// JSON与DataTable转换
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// DataTable转JSON数组：每行一个对象，列名对应值
        /// </summary>
        /// <param name="dataTable">数据表</param>
        /// <returns>JSON字符串</returns>
        public static string DataTableToJsonSerializer(DataTable dataTable)
        {
            return JsonConvert.SerializeObject(dataTable);
        }

        /// <summary>
        /// JSON数组转DataSet：Tables[0]为数组中的行
        /// </summary>
        /// <param name="jsonString">JSON数组字符串</param>
        /// <returns>DataSet</returns>
        public static DataSet JsonToDataSet(string jsonString)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(jsonString));
            // Reads fractional numbers as decimal rather than double, so 2.50 keeps its exact
            // value before reaching a decimal column.
            reader.FloatParseHandling = FloatParseHandling.Decimal;
            // Throws if the text is not a JSON array. In the loops below, a non-object element
            // throws InvalidCastException.
            JArray rows = JArray.Load(reader);

            DataTable dataTable = new DataTable();
            foreach (JObject row in rows)
            {
                foreach (JProperty property in row.Properties())
                {
                    // A column is added the first time its name appears in any row, so column
                    // order follows first appearance.
                    if (!dataTable.Columns.Contains(property.Name))
                    {
                        dataTable.Columns.Add(property.Name, ColumnType(rows, property.Name));
                    }
                }
            }
            foreach (JObject row in rows)
            {
                DataRow dataRow = dataTable.NewRow();
                foreach (JProperty property in row.Properties())
                {
                    // JSON nulls are skipped and missing properties are never visited. Both leave
                    // DBNull in the row.
                    if (property.Value.Type != JTokenType.Null)
                    {
                        // In a column that fell back to string, a value such as 3 is converted to
                        // "3".
                        dataRow[property.Name] = property.Value.ToObject(dataTable.Columns[property.Name].DataType);
                    }
                }
                dataTable.Rows.Add(dataRow);
            }

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(dataTable);
            return dataSet;
        }

        /// <summary>
        /// 列类型取自所有行：全为数字时为decimal，全为时间时为DateTime，否则为string
        /// </summary>
        private static Type ColumnType(JArray rows, string name)
        {
            // A property missing from a row is treated as null. Nulls are dropped, so a column
            // with no non-null values has an empty list and becomes string.
            List<JTokenType> types = rows.Select(row => row[name] == null ? JTokenType.Null : row[name].Type).Where(type => type != JTokenType.Null).ToList();
            // Integers and floats may mix: 1 and 2.5 give decimal.
            if (types.Count > 0 && types.All(type => type == JTokenType.Integer || type == JTokenType.Float))
            {
                return typeof(decimal);
            }
            // Date tokens appear only where the reader turned date-like strings into dates.
            if (types.Count > 0 && types.All(type => type == JTokenType.Date))
            {
                return typeof(DateTime);
            }
            return typeof(string);
        }
    }
}
