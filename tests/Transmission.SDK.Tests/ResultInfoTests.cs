/*
 * Checks the report strings and error-text cleanup of UploadResultInfo and DownResultInfo. Counts
 * set on an instance drive toResultString, which yields an empty string while StartToEnd is true
 * and a timed summary otherwise.
 */
using System;
using Transmission.SDK.ThreadPool;
using Xunit;

namespace Transmission.SDK.Tests
{
    public class ResultInfoTests
    {
        [Fact]
        public void ResultStringsCountAndDeriveTheFailures()
        {
            UploadResultInfo upload = new UploadResultInfo("HIGHWAY_STORAGE.T_SELLDATA");
            upload.TotalNumber = 50;
            upload.SuccessNumber = 40;
            upload.FilterNumber = 3;
            upload.StartToEnd = true;
            Assert.Equal("", upload.toResultString());
            upload.StartToEnd = false;
            // Failures are derived as 50 total minus 40 succeeded minus 3 filtered, giving 7, and
            // empty errors print the fixed placeholder.
            string uploadText = upload.toResultString();
            Assert.StartsWith("HIGHWAY_STORAGE.T_SELLDATA 耗时:", uploadText);
            Assert.Contains("上传总条数:50 成功条数:40 智能过滤(不改变状态):3 失败条数:7 TopThreads 接口发生错误信息: 无 本地发生错误信息: 无", uploadText);

            DownResultInfo down = new DownResultInfo("HIGHWAY_STORAGE.T_COMMODITY");
            down.TotalNumber = 100;
            down.UpNumber = 60;
            down.AddNumber = 20;
            down.IdenticalNumber = 10;
            down.FilterNumber = 5;
            down.FilterFieldNumber = 4;
            down.Error = "local";
            down.StartToEnd = true;
            Assert.Equal("", down.toResultString());
            down.StartToEnd = false;
            // The failure count is 100 minus 60 minus 20 minus 10 minus 5, giving 5; the
            // FilterFieldNumber of 4 is not subtracted.
            Assert.Contains("下发数据总条数:100 更新成功:60 添加成功:20 相同数据:10 智能过滤(整行数据):5 智能过滤(指定字段):4 失败条数:5 DownThreads 接口发生错误信息: 无 本地发生错误信息:local", down.toResultString());
        }

        [Fact]
        public void ErrorsDropJsonSymbolsAndStopAt1400Characters()
        {
            UploadResultInfo upload = new UploadResultInfo("T");
            DownResultInfo down = new DownResultInfo("T");

            // The setters strip quotes, backslashes, slashes and the \b \f \n \r \t control
            // characters, leaving only the letters.
            upload.Error = "a\"b\\c/d\be\ff\ng\rh\ti";
            down.InterfaceError = "a\"b\\c/d\be\ff\ng\rh\ti";
            Assert.Equal("abcdefghi", upload.Error);
            Assert.Equal("abcdefghi", down.InterfaceError);

            // Longer text is cut to 1400 characters, while 1399 characters are kept whole.
            upload.InterfaceError = new string('x', 1500);
            down.Error = new string('x', 1399);
            Assert.Equal(1400, upload.InterfaceError.Length);
            Assert.Equal(1399, down.Error.Length);

            // Whitespace-only and null input both read back as empty strings.
            upload.Error = " \t";
            down.InterfaceError = null;
            Assert.Equal("", upload.Error);
            Assert.Equal("", down.InterfaceError);
        }
    }
}
