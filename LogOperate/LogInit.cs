/*
 * Keeps one lazily created LogInit reachable through Instance. Calling Init replaces every
 * registered Trace listener with a single LogTraceListener rooted at path, or at the current
 * working directory when path is null or empty.
 */
using System;
using System.Diagnostics;

namespace LogOperate
{
    /// <summary>
    /// 记录器初始化类
    /// </summary>
    public class LogInit
    {
        private static LogInit _instance = null;

        /// <summary>
        /// 获取日志记录初始化实例 
        /// </summary>
        public static LogInit Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogInit();
                }
                return _instance;
            }
        }

        public string path { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            if (string.IsNullOrEmpty(path))
            {
                //初始化日志
                Trace.Listeners.Clear();
                Trace.Listeners.Add(new LogTraceListener(Environment.CurrentDirectory));
            }
            else
            {
                // Clearing first means repeated Init calls leave exactly one listener, so each
                // Trace message is written once.
                Trace.Listeners.Clear();
                Trace.Listeners.Add(new LogTraceListener(path));
            }
        }
    }
}
