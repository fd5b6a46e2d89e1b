namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 队列对象
    /// </summary>
    public class QueueInfo
    {
        /// <summary>
        /// 线程名称，用来标记是哪个线程发生了错误。
        /// </summary>
        public string threadName { get; set; }
    }
}
