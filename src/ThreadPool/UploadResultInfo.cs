/*
 * Collects the counters and error text for one table's upload run and formats them as one log
 * line. Callers fill TotalNumber, SuccessNumber, FilterNumber, Elapsed and the two error
 * properties. The error setters pass text through JsonRemoveSymbols and cap it at 1400 characters.
 * toResultString reuses one private StringBuilder and computes the failed count.
 * SuccessNumberTemp, CreateDate and RecordDate are only stored and are not read here.
 */
using System;
using System.Text;





namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 上传数据返回值
    /// </summary>
    public class UploadResultInfo
    {
        /// <summary>
        /// 本地数据表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 时间间隔
        /// </summary>
        public TimeSpan Elapsed { get; set; }

        /// <summary>
        /// 上传总条数
        /// </summary>
        public int TotalNumber { get; set; }
        /// <summary>
        /// 成功条数
        /// </summary>
        public int SuccessNumber { get; set; }
        /// <summary>
        /// 智能过滤条数
        /// </summary>
        public int FilterNumber { get; set; }
        

        /// <summary>
        /// Created on the first toResultString call and cleared on each later one, so a single
        /// buffer serves every log line of this instance.
        /// </summary>
        private StringBuilder stringBuilder = null;

        /// <summary>
        /// 成功条数 临时计算结果
        /// </summary>
        public int SuccessNumberTemp { get; set; }

        /// <summary>
        /// 标识是从成功后开始，还是从失败后开始。
        /// 从失败后开始肯定有重复数据需要去重。
        /// true 从成功后开始 false  从失败后开始
        /// 默认是从成功后开始
        /// </summary>
        public bool StartToEnd { get; set; }


        /// <summary>
        /// Both error fields are null until set. After a set they are never null: blank input is
        /// stored as "".
        /// </summary>
        private string error = null;

        private string interfaceError = null;
        /// <summary>
        /// 本地异常
        /// </summary>
        public string Error
        {
            get
            {
                return error;
            }
            set
            {
                // Blank input skips JsonRemoveSymbols and becomes "". Other text loses its quotes,
                // slashes and control characters first.
                error = String.IsNullOrWhiteSpace(value) ? "" : this.JsonRemoveSymbols(value);
                // The cap applies after stripping, so a 2000-character message with 600 newlines
                // becomes exactly 1400 characters, not truncated at all.
                error = error.Length < 1400 ? error : error.Substring(0, 1400);
            }
        }

        /// <summary>
        /// 接口异常
        /// </summary>
        public string InterfaceError
        {
            get
            {
                return interfaceError;
            }
            set
            {
                // Same handling as Error: blank input becomes "", other text is stripped and then
                // cut to its first 1400 characters.
                interfaceError = String.IsNullOrWhiteSpace(value) ? "" : this.JsonRemoveSymbols(value);
                interfaceError = interfaceError.Length < 1400 ? interfaceError : interfaceError.Substring(0, 1400);
            }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 记录创建时间
        /// </summary>
        public DateTime RecordDate { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="tableName"></param>
        public UploadResultInfo(String tableName)
        {
            this.TableName = tableName;
        }




        /// <summary>
        /// 输出日志格式
        /// </summary>
        /// <returns></returns>
        public string toResultString()
        {
            // Clearing rather than reallocating keeps the earlier line's text out of the new one.
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder();
            }
            else
            {
                stringBuilder.Clear();
            }

            // StartToEnd is false unless set, so a fresh instance is formatted. When it is true,
            // the method returns the empty, just-cleared buffer.
            if (!this.StartToEnd)
            {
                // Reads the backing fields, so both a never-set null and a blank "" print " 无".
                string errorText = String.IsNullOrWhiteSpace(this.interfaceError) ? " 无" : this.interfaceError;
                string errorLocalText = String.IsNullOrWhiteSpace(this.error) ? " 无" : this.error;

                stringBuilder.Append(this.TableName);
                stringBuilder.Append(" 耗时:").Append(this.Elapsed);
                stringBuilder.Append(" 上传总条数:").Append(this.TotalNumber);
                stringBuilder.Append(" 成功条数:").Append(this.SuccessNumber);
                stringBuilder.Append(" 智能过滤(不改变状态):").Append(this.FilterNumber);
                // Failed is Total minus Success minus Filter. For example, 100 − 80 − 5 gives 15.
                // It is negative if Success plus Filter exceeds Total.
                stringBuilder.Append(" 失败条数:").Append(this.TotalNumber - this.SuccessNumber-this.FilterNumber);
                stringBuilder.Append(" TopThreads");
                stringBuilder.Append(" 接口发生错误信息:").Append(errorText);
                stringBuilder.Append(" 本地发生错误信息:").Append(errorLocalText);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 消除一个字符串中对Json格式有影响的文字，并返回一个安全的Json格式字符串。
        /// </summary>
        /// <param name="s">要进行处理的字符串。</param>
        /// <returns>清理后的字符串。</returns>
        private string JsonRemoveSymbols(string s)
        {
            // Removes each double quote, backslash, slash, backspace, form feed, newline, carriage
            // return and tab, and keeps every other character in order. For example, "x\"y\tz"
            // becomes "xyz". Any exception returns the fixed message instead of partial output.
            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    switch (c)
                    {
                        case '\"':
                            sb.Append(""); break;
                        case '\\':
                            sb.Append(""); break;
                        case '/':
                            sb.Append(""); break;
                        case '\b':
                            sb.Append(""); break;
                        case '\f':
                            sb.Append(""); break;
                        case '\n':
                            sb.Append(""); break;
                        case '\r':
                            sb.Append(""); break;
                        case '\t':
                            sb.Append(""); break;
                        default:
                            sb.Append(c); break;
                    }
                }
                return sb.ToString();
            }
            catch
            {
                return "消除json特殊符号出错！";
            }
        }

    }
}
