/*
 * Sends one form-encoded POST to the endpoint interfaceName under the interface address and
 * returns the raw response body as text. Parsing the reply is left to the caller. Network errors
 * and error statuses are not caught here.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Transmission.SDK
{
    /// <summary>
    /// 数据交换接口请求
    /// </summary>
    public static class HttpDataHelper
    {
        /// <summary>
        /// 以表单POST调用数据交换接口，返回接口的JSON结果(error,msg,rows)
        /// </summary>
        /// <param name="ipAddress">web接口地址</param>
        /// <param name="interfaceName">接口名称</param>
        /// <param name="tableName">数据表名称</param>
        /// <param name="codeEndaccount">结算单位编码</param>
        /// <param name="jsonString">数据</param>
        /// <param name="jsonParameter">参数</param>
        /// <returns>接口返回内容</returns>
        public static string InsertDataByJson(string ipAddress, string interfaceName, string tableName, string codeEndaccount, string jsonString, string jsonParameter)
        {
            string body = "TABLENAME=" + WebUtility.UrlEncode(tableName) +
                "&CODE_ENDACCOUNT=" + WebUtility.UrlEncode(codeEndaccount) +
                "&JSONSTRING=" + WebUtility.UrlEncode(jsonString) +
                "&JSONPARAMETER=" + WebUtility.UrlEncode(jsonParameter);
            byte[] data = Encoding.UTF8.GetBytes(body);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ipAddress + "/" + interfaceName);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
            // The length is the UTF-8 byte count, not the character count; a Chinese character
            // takes three bytes.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // GetResponse throws WebException for a failed connection or an error status. The
            // exception reaches the caller.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
