/*
 * Routes System.Diagnostics.Trace output into text and CSV files under FilePath. Each WriteLine
 * overload stamps the message with the current time, queues it to the thread pool and briefly
 * sleeps the calling thread. The queued handler picks a subfolder and file name by category,
 * creates the folder and passes the line to one of two appenders. Both appenders share one static
 * lock, roll a file over to a timestamped name once it passes a size limit, and print IO errors to
 * the console. Write(object, string) flattens exceptions and other objects into text and reuses
 * WriteLine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace LogOperate
{
    /// <summary>
    /// 重写写入日志类
    /// </summary> 
    public class LogTraceListener : TraceListener
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// The pool threads that write the log files take turns, so an append or a rollover never
        /// meets another one on the same file.
        /// </summary>
        private static readonly object lockFile = new object();

        /// <summary>
        /// The root is used as given; each handler appends a backslash and a fixed subfolder, so a
        /// root of C:\logs sends error lines to C:\logs\ErrLog\ErrLog.txt.
        /// </summary>
        public LogTraceListener(string filePath)
        {
            FilePath = filePath;
        }

        private void WriteLogToFile(string filepath, string filename, string errMsg)
        {
            lock (lockFile)
            {
                try
                {
                    string filepathname = string.Format("{0}\\{1}.txt", filepath, filename);
                    if (File.Exists(filepathname))
                    {
                        FileInfo fileinfo = new FileInfo(filepathname);
                        // 100k
                        if (fileinfo.Length > 1024 * 100)
                        {
                            // Once the file exceeds 102,400 bytes it is renamed with a
                            // second-resolution suffix such as ErrLog_yyyyMMddHHmmss.txt, and the
                            // append below starts a new, empty file under the old name.
                            Directory.Move(filepathname, string.Format("{0}\\{1}_{2}.txt", filepath, filename, DateTime.Now.ToString("yyyyMMddHHmmss")));
                            File.Delete(filepathname);
                            // The one-second sleep runs while the lock is held, so every other
                            // queued write waits for it.
                            Thread.Sleep(1000);
                        }
                    }
                    // Any IO failure, such as a locked file or a rename collision, is only printed
                    // to the console below, so that log line is lost and never retried.
                    File.AppendAllText(filepathname, errMsg + "\r\n");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Same rollover and append as WriteLogToFile, but with a .csv extension and a
        /// 1,024,000-byte limit; it takes the same lock, so text and CSV writes also wait on each
        /// other.
        /// </summary>
        private void WriteCSVToFile(string filepath, string filename, string errMsg)
        {
            lock (lockFile)
            {
                try
                {
                    string filepathname = string.Format("{0}\\{1}.csv", filepath, filename);
                    if (File.Exists(filepathname))
                    {
                        FileInfo fileinfo = new FileInfo(filepathname);
                        // 1000k
                        if (fileinfo.Length > 1024 * 1000)
                        {
                            Directory.Move(filepathname, string.Format("{0}\\{1}_{2}.csv", filepath, filename, DateTime.Now.ToString("yyyyMMddHHmmss")));
                            File.Delete(filepathname);
                            Thread.Sleep(1000);
                        }
                    }
                    File.AppendAllText(filepathname, errMsg + "\r\n");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message + e.StackTrace);
                }
            }
        }


        /// <summary>
        /// Thread-pool callback: the already timestamped string arrives as the work item's object
        /// state.
        /// </summary>
        private void WriteErrLog(object msg)
        {
            if (msg == null)
                return;

            string filename = "ErrLog";
            string filepath = string.Format("{0}\\ErrLog", FilePath);
            CreateFloder(filepath);

            string errMsg = msg.ToString();

            WriteLogToFile(filepath, filename, errMsg);
        }

        private void WriteOperLog(object msg)
        {
            if (msg == null)
                return;

            string filename = "OperLog";
            string filepath = string.Format("{0}\\OperLog", FilePath);
            CreateFloder(filepath);
            string errMsg = msg.ToString();

            WriteLogToFile(filepath, filename, errMsg);
        }

        /// <summary>
        /// The data and dataZB handlers send lines to the CSV appender in the Ramdata and RamdataZB
        /// folders. Their prefix is the time of day followed by a comma, so the time becomes the
        /// first column of each row.
        /// </summary>
        private void WriteDataLog(object msg)
        {
            if (msg == null)
                return;

            string filename = "Data";
            string filepath = string.Format("{0}\\Ramdata", FilePath);
            CreateFloder(filepath);
            string errMsg = msg.ToString();

            WriteCSVToFile(filepath, filename, errMsg);
        }

        private void WriteDataZBLog(object msg)
        {
            if (msg == null)
                return;

            string filename = "DataZB";
            string filepath = string.Format("{0}\\RamdataZB", FilePath);
            CreateFloder(filepath);
            string errMsg = msg.ToString();

            WriteCSVToFile(filepath, filename, errMsg);
        }


        /// <summary>
        /// Debug lines go to Debugdata\Debug.txt through the text appender.
        /// </summary>
        private void WriteDebugLog(object msg)
        {
            if (msg == null)
                return;

            string filename = "Debug";
            string filepath = string.Format("{0}\\Debugdata", FilePath);
            CreateFloder(filepath);
            string errMsg = msg.ToString();

            WriteLogToFile(filepath, filename, errMsg);

        }



        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool CreateFloder(string path)
        {
            if (Directory.Exists(path) == false)
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message + e.StackTrace);
                }
            }
            
            // Returns true whether or not the folder was created; if creation failed, the later
            // append throws and its own catch prints that too.
            return true;
        }

        /// <summary>
        /// No separator is placed between the timestamp and the message, yet the line still goes to
        /// ErrLog on its own because the appender adds CRLF.
        /// </summary>
        public override void Write(string message)
        {
            //日志

            string msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + message;

            //异步的方式添加日志
            ThreadPool.QueueUserWorkItem(WriteErrLog, msg);
            // Writes run on thread-pool threads with no ordering; they take turns on the files.
            // The short sleep spaces queued items out but does not guarantee order.
            Thread.Sleep(5);
        }

        /// <summary>
        /// Wraps the time in 【】 brackets and sends the line to ErrLog; this is also where unknown
        /// categories and Write(object, string) end up.
        /// </summary>
        public override void WriteLine(string message)
        {
            //日志
            string msg = string.Format("【{0}】{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message);

            //异步的方式添加日志
            ThreadPool.QueueUserWorkItem(WriteErrLog, msg);
            Thread.Sleep(10);
        }

        /// <summary>
        /// 将制定的信息（但自动添加行尾终止符）写入侦听器
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="category">操作日志为“sys”，数据日志为“data”</param>
        public override void WriteLine(string message, string category)
        {
            // Matching is exact and case-sensitive; a null or unrecognized category falls to
            // default.
            switch (category)
            {
                case "sys":
                    //日志
                    string msg = string.Format("【{0}】,{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), message);

                    //异步的方式添加日志
                    ThreadPool.QueueUserWorkItem(WriteOperLog, msg);
                    Thread.Sleep(10);
                    break;
                // Data lines carry only the time of day with four fractional digits and no date.
                case "data":
                    //日志
                    string dataMsg = string.Format("{0},{1}", DateTime.Now.ToString("HH:mm:ss.ffff"), message);

                    //异步的方式添加日志
                    ThreadPool.QueueUserWorkItem(WriteDataLog, dataMsg);
                    Thread.Sleep(3);
                    break;
                case "dataZB":
                    //日志
                    string dataZBMsg = string.Format("{0},{1}", DateTime.Now.ToString("HH:mm:ss.ffff"), message);

                    //异步的方式添加日志
                    ThreadPool.QueueUserWorkItem(WriteDataZBLog, dataZBMsg);
                    Thread.Sleep(3);
                    break;
                case "debug":
                    //日志
                    string debug = string.Format("【{0}】,{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), message);

                    //异步的方式添加日志
                    ThreadPool.QueueUserWorkItem(WriteDebugLog, debug);
                    Thread.Sleep(5);
                    break;

                // The category name is dropped here and the line is written to ErrLog.
                default:
                    WriteLine(message);
                    break;
            }


        }

        /// <summary>
        /// Example: Write(new Exception("boom"), "io") builds "io:boom", then a newline and the
        /// stack trace, which WriteLine timestamps into ErrLog. A null object with category "io"
        /// yields just "io:".
        /// </summary>
        public override void Write(object o, string category)
        {
            string log = string.Empty;

            if (!string.IsNullOrEmpty(category))
            {
                log = category + ":";
            }
            if (o is Exception ex)
            {
                log = log + (ex.Message + Environment.NewLine);

                log += ex.StackTrace;
            }
            else if (o != null)
            {
                log += o.ToString();
            }
            WriteLine(log);
        }
    }
}
