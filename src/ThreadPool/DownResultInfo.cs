/*
 * Collects the counters and error text for one table's download run and formats them as one log
 * line. Callers set the counts, Elapsed and the two error properties. The error setters pass text
 * through JsonRemoveSymbols and cap it at 1400 characters. toResultString reuses one private
 * StringBuilder across calls and works out the failed count by subtraction. The Temp counters,
 * CreateDate and RecordDate are only stored and are not used in this class.
 */
using System;
using System.Text;



namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 下发数据返回值
    /// </summary>
    public class DownResultInfo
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
        /// 下发数据总条数
        /// </summary>
        public int TotalNumber { get; set; }

        /// <summary>
        /// 更新成功
        /// </summary>
        public int UpNumber { get; set; }

        /// <summary>
        /// 添加成功
        /// </summary>
        public int AddNumber { get; set; }

        /// <summary>
        /// 相同数据
        /// </summary>
        public int IdenticalNumber { get;  set; }

        /// <summary>
        /// 过滤数据
        /// </summary>
        public int FilterNumber { get;  set; }
        /// <summary>
        /// 过滤字段
        /// </summary>
        public int FilterFieldNumber { get; set; }


        /// <summary>
        /// Created on the first toResultString call and cleared on each later call, so every log
        /// line from this instance is built in the same buffer.
        /// </summary>
        private StringBuilder stringBuilder = null;


        /// <summary>
        /// 更新成功临时计算结果
        /// </summary>
        public int UpNumberTemp { get; set; }

        /// <summary>
        /// 添加成功临时计算结果
        /// </summary>
        public int AddNumberTemp { get; set; }


        /// <summary>
        /// 标识是从成功后开始，还是从失败后开始。
        /// 从失败后开始肯定有重复数据需要去重。
        /// true 从成功后开始 false  从失败后开始
        /// 默认是从成功后开始
        /// </summary>
        public bool StartToEnd { get; set; }


        /// <summary>
        /// Both backing fields stay null until their setter runs. After any set they hold a string,
        /// which is empty for null or whitespace input.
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
                // Null, empty or whitespace input becomes "" without calling JsonRemoveSymbols, so
                // the getter returns null only if the property was never set.
                error = String.IsNullOrWhiteSpace(value) ? "" : this.JsonRemoveSymbols(value);
                // Keeps at most the first 1400 characters after stripping. For example, a
                // 1500-character message drops its last 100 characters, while a 1400-character one
                // takes Substring(0, 1400) and stays whole.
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
                // Same rule as Error: blank input becomes "", anything else has the JSON-affecting
                // characters dropped before the 1400-character cap.
                interfaceError = String.IsNullOrWhiteSpace(value) ? "" : this.JsonRemoveSymbols(value);
                interfaceError = interfaceError.Length<1400? interfaceError : interfaceError.Substring(0,1400);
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
        public DownResultInfo(String tableName)
        {
            this.TableName = tableName;
        }

        /// <summary>
        /// 输出日志格式
        /// </summary>
        /// <returns></returns>
        public string toResultString()
        {
            // Clearing on reuse stops text from the previous call from being prepended to the new
            // line.
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder();
            }
            else
            {
                stringBuilder.Clear();
            }
            // A new instance has StartToEnd false, so it is formatted. Once StartToEnd is set
            // true, the cleared builder yields an empty string.
            if (!this.StartToEnd)
            {
                // Reads the backing fields directly. Both null (never set) and "" (set blank)
                // print " 无".
                string errorText = String.IsNullOrWhiteSpace(this.interfaceError) ? " 无" : this.interfaceError;
                string errorLocalText = String.IsNullOrWhiteSpace(this.error) ? " 无" : this.error;

                stringBuilder.Append(this.TableName);
                stringBuilder.Append(" 耗时:").Append(this.Elapsed);
                stringBuilder.Append(" 下发数据总条数:").Append(this.TotalNumber);
                stringBuilder.Append(" 更新成功:").Append(this.UpNumber);
                stringBuilder.Append(" 添加成功:").Append(this.AddNumber);
                stringBuilder.Append(" 相同数据:").Append(this.IdenticalNumber);
                stringBuilder.Append(" 智能过滤(整行数据):").Append(this.FilterNumber);
                stringBuilder.Append(" 智能过滤(指定字段):").Append(this.FilterFieldNumber);
                // The failed count is derived rather than stored. For example, Total 100, Up 30,
                // Add 50, Identical 10 and Filter 5 gives 5. FilterFieldNumber is not subtracted,
                // and the result is negative when the other counts add up to more than the total.
                stringBuilder.Append(" 失败条数:").Append(this.TotalNumber - this.UpNumber - this.AddNumber - this.IdenticalNumber - this.FilterNumber);
                stringBuilder.Append(" DownThreads");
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
            // Drops, rather than escapes, the double quote, backslash, slash, backspace, form
            // feed, newline, carriage return and tab, and copies every other character. For
            // example, "a/b\n" becomes "ab". The setters call this only with non-blank input. If
            // anything throws, the fixed message is returned in place of the input.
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
