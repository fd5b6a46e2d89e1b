/*
 * Forces a full garbage collection and, on Windows NT-family systems, asks the OS to trim the
 * process working set. FlushMemory runs GarbageCollect first and then calls the kernel32 import
 * with -1 for both sizes.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Transmission.SDK.ThreadPool
{
    /// <summary>
    /// 内存管理
    /// </summary>
    public class MemoryManagement
    {
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// 垃圾回收，彻底释放内存
        /// </summary>
        public static void GarbageCollect()
        {

            GC.Collect();
            // Waiting for finalizers and then collecting again also frees objects that were kept
            // alive only until their finalizer ran.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// 回收系统进程
        /// </summary>
        public static void FlushMemory()
        {
            GarbageCollect();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
    }
}
