/*
 * Drives an FID sampler over one serial port. Start loads port settings from COMFID.config, opens
 * the port and starts a poll thread. That thread first sends a fixed series of setup frames, then
 * on every pass asks for sampled points and sends a control frame. After each frame it calls
 * DataDeal, which reads one reply into a shared buffer, strips the 7D 82 escapes and, for a point
 * reply, turns each 4-byte float into an (X, value) pair queued under lockqueue. Callers take
 * points with GetPoint or GetPoints, or WriteDataToFile drains them to a text file; closing the
 * port, as Stop does, is what ends the poll loop and the reply wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Xml;
using System.Threading;
using ModbusLib;

namespace TelveZa
{

    /// <summary>
    /// FID采样机串口
    /// </summary>
    public class FIDSerialPort
    {
        #region 属性
        /// <summary>
        /// Filled on the first read of Instance; ReadConfig and SaveConfig work on that instance's
        /// port, not on whichever object they are called on (except ReadConfig's default branch,
        /// which sets this.Port).
        /// </summary>
        private static FIDSerialPort _instance;

        /// <summary>
        /// 各组成分采样点队列
        /// </summary>
        private Queue<double[]> queuepoint = new Queue<double[]>();

        private string FileName;
        /// <summary>
        /// 日志文件目录
        /// </summary>
        public string LogPath { get; private set; }
        /// <summary>
        /// 采样数据存放目录
        /// </summary>
        public string PointPath { get; private set; }
        /// <summary>
        /// 采样数据存储文件名
        /// </summary>
        public string PointFileName { get; private set; }

        /// <summary>
        /// Creates the shared instance on the first read and returns the same object afterwards;
        /// the constructor is still public, so other instances can be made beside it.
        /// </summary>
        public static FIDSerialPort Instance
        {
            get
            {
                if (_instance == null)
                {

                    _instance = new FIDSerialPort();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 上位机最大缓存点数
        /// </summary>
        public int MaxPointNum { get; private set; }
        /// <summary>
        /// 采集卡最大队列
        /// </summary>
        public int PointNum { get; private set; }
        /// <summary>
        /// 上位机采集起始地址
        /// </summary>
        public int AddrStart { get; private set; }
        /// <summary>
        /// 上位机采集结束地址
        /// </summary>
        public int AddrEnd { get; private set; }
        /// <summary>
        /// FID色谱分析数据采集时间
        /// </summary>
        public double X { get; private set; }
        /// <summary>
        /// Receive buffer reused by every DataDeal call; each call writes from offset 0, so a reply
        /// longer than 1024 bytes ends that read with a log entry instead of being parsed.
        /// </summary>
        private byte[] buff = new byte[1024];

        /// <summary>
        /// Guards queuepoint, which DataDeal fills on the poll thread while GetPoint, GetPoints and
        /// WriteDataToFile dequeue from it; each point goes to only one of these readers.
        /// </summary>
        private object lockqueue = new object();

        /// <summary>
        /// Two bytes copied from a 3F AA reply whose byte 10 is 05 and echoed into bytes 13 and 14
        /// of the GetCommand3f664/3f665 frames; they stay 0xFF until such a reply arrives.
        /// </summary>
        private byte value3f661 = 0XFF;
        private byte value3f662 = 0XFF;

        #endregion

        #region 公有方法

        /// <summary>
        /// Only prepares state: the port is created closed with default settings, and FileName
        /// points at COMFID.config in the application base directory, which ReadConfig and
        /// SaveConfig both use.
        /// </summary>
        public FIDSerialPort()
        {
            Checked = false;
            Port = new SerialPort();
            FileName = string.Format("{0}COMFID.config", AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// 如果使用用串口
        /// </summary>
        public bool Checked { get; set; }

        public SerialPort Port { get; private set; }

        /// <summary>
        /// 添加转义字符
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private byte[] AddEscapeCh(byte[] cmd)
        {
            // Escapes each 0x7D inside the frame by inserting 0x82 right after it, so a 7D in the
            // body is always followed by 82, which DataDeal removes again after receiving.
            if (cmd == null)
            {
                return null;
            }
            byte[] cmdc = cmd;
            // Scans indices 2 to Length-3, leaving the two start and two end bytes alone; Length
            // is read on each pass and cmd is swapped for the longer copy, so later 0x7D bytes are
            // still found. Example: a 20-byte frame with 0x7D at index 10 becomes 21 bytes with
            // 0x82 at 11, and the scan then moves past that 0x82. With no 0x7D the input array
            // itself is returned.
            for (int i = 2; i < cmd.Length - 2; i++)
            {
                if (cmd[i] == 0x7D)
                {

                    cmdc = new byte[cmd.Length + 1];
                    Buffer.BlockCopy(cmd, 0, cmdc, 0, i + 1);
                    cmdc[i + 1] = 0x82;
                    Buffer.BlockCopy(cmd, i + 1, cmdc, i + 2, cmd.Length - i - 1);
                    cmd = cmdc;
                }
            }
            return cmdc;
        }

        /// <summary>
        /// 返回5155协议数据包
        /// </summary>
        /// <returns></returns>
        private byte[] GetCommand5155()
        {
            // Builds the point request: header, fixed bytes 2 to 9, AddrStart as 16 bits in bytes
            // 10-11 and MaxPointNum as 32 bits in bytes 12-15, each reversed from BitConverter
            // order so that on a little-endian machine the high byte goes first. Right after
            // Start, AddrStart -1 goes out as FF FF and MaxPointNum 72000 as 00 01 19 40. The two
            // CRC bytes follow in 16-17, then 7D 7D, and the whole frame is escaped.
            byte[] cmd = new byte[20];
            cmd[0] = 0x7D;
            cmd[1] = 0x7B;
            cmd[2] = 0x01;
            cmd[3] = 0xF5;
            cmd[4] = 0x01;
            cmd[5] = 0xF3;
            cmd[6] = 0x51;
            cmd[7] = 0x55;
            cmd[8] = 0x00;
            cmd[9] = 0x06;
            byte[] value = BitConverter.GetBytes((short)AddrStart);
            Array.Reverse(value);
            Buffer.BlockCopy(value, 0, cmd, 10, 2);
            value = BitConverter.GetBytes(MaxPointNum);
            Array.Reverse(value);
            Buffer.BlockCopy(value, 0, cmd, 12, 4);
            byte[] crc = CRC.CalculateCrc(cmd, 2, 15);
            cmd[16] = crc[0];
            cmd[17] = crc[1];
            cmd[18] = 0x7D;
            cmd[19] = 0x7D;
            return AddEscapeCh(cmd);
        }

        /// <summary>
        /// 返回五组FID采样系数数据包
        /// </summary>
        /// <returns></returns>
        private byte[] GetCommand3f664()
        {
            // Same layout as GetCommand3f665 except byte 10, which is 04 here and 05 there. Byte
            // 14 is value3f662 plus 2 cast back to a byte, so it wraps: the initial 0xFF is sent
            // as 0x01, a stored 0x10 as 0x12. The CRC bytes go to 15 and 16 and the frame is
            // escaped before it is returned.
            byte[] cmd = new byte[19];
            cmd[0] = 0x7D;
            cmd[1] = 0x7B;
            cmd[2] = 0x01;
            cmd[3] = 0xF5;
            cmd[4] = 0x01;
            cmd[5] = 0xF3;
            cmd[6] = 0x3F;        //写命令码 写命令码 向客户机发送指令包
            cmd[7] = 0x66;        //指令码       写最近10个FID采集点
            cmd[8] = 0x00;      //数据包序号高位
            cmd[9] = 0x05;      //数据包序号低位
            cmd[10] = 0x04;      //采样系数序号
            cmd[11] = 0x00;
            cmd[12] = 0x01;      //FID序号
            cmd[13] = value3f661;
            cmd[14] = (byte)(value3f662 + 2);
            byte[] crc = CRC.CalculateCrc(cmd, 2, 14);
            cmd[15] = crc[0];
            cmd[16] = crc[1];
            cmd[17] = 0x7D;
            cmd[18] = 0x7D;
            return AddEscapeCh(cmd);
        }

        /// <summary>
        /// 返回五组FID采样系数数据包
        /// </summary>
        /// <returns></returns>
        private byte[] GetCommand3f665()
        {
            // Reads value3f661 and value3f662 at build time like GetCommand3f664, so the bytes
            // sent depend on which replies DataDeal has parsed before this call.
            byte[] cmd = new byte[19];
            cmd[0] = 0x7D;
            cmd[1] = 0x7B;
            cmd[2] = 0x01;
            cmd[3] = 0xF5;
            cmd[4] = 0x01;
            cmd[5] = 0xF3;
            cmd[6] = 0x3F;        //写命令码 写命令码 向客户机发送指令包
            cmd[7] = 0x66;        //指令码       写最近10个FID采集点
            cmd[8] = 0x00;      //数据包序号高位
            cmd[9] = 0x05;      //数据包序号低位
            cmd[10] = 0x05;      //采样系数序号
            cmd[11] = 0x00;
            cmd[12] = 0x01;      //FID序号
            cmd[13] = value3f661;
            cmd[14] = (byte)(value3f662 + 2);
            byte[] crc = CRC.CalculateCrc(cmd, 2, 14);
            cmd[15] = crc[0];
            cmd[16] = crc[1];
            cmd[17] = 0x7D;
            cmd[18] = 0x7D;
            return AddEscapeCh(cmd);
        }

        /// <summary>
        /// 写色质分析混合气体瓶流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd3166()
        {
            //【M3.6】发送令牌环 d 026d
            string str = "7d 7b 01 f5 01 f3 31 66 00 4d 00 00 00 00 06 3d 4c cc cd 00 00 00 00 00 00 00 11 3f 33 33 33 00 00 00 01 00 00 00 11 3d 4c cc cd 00 00 00 00 00 00 00 11 3e 4c cc cd 01 01 00 00 01 00 01 22 3d cc cc cd 00 00 00 00 01 00 00 22 3f 80 00 00 00 00 00 00 01 00 00 11 2f b9 7d 7d";
            // The fixed frames in these methods are written as space-separated hex; swapping
            // spaces for '-' lets HexStringToBytes split them. They are not passed through
            // AddEscapeCh, so the string itself must already hold any escape bytes.
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气1流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32661()
        {
            //【6.1】有氢火焰载气1 text
            string str = "7d 7b 01 f5 01 f3 32 66 00 0f 00 01 01 42 a0 00 00 00 00 00 00 3f c0 00 00 94 59 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气2流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32662()
        {
            //【6.2】有氢火焰载气2   1c 03 02 01 43 34 00 00 00 00 00 00 3f 80 00 00 01 43 48 00 00 00 00 00 00 3f 8c cc cd c8 c6
            string str = "7d 7b 01 f5 01 f3 32 66 00 1c 03 02 01 43 34 00 00 00 00 00 00 3f 80 00 00 01 43 48 00 00 00 00 00 00 3f 8c cc cd c8 c6 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气3流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32663()
        {
            //【6.3】无氢火焰载气1 1c 06 02 01 42 a0 00 00 00 00 00 00 3f 80 00 00 01 42 a0 00 00 00 00 00 00 3f 8c cc cd cd f1
            string str = "7d 7b 01 f5 01 f3 32 66 00 1c 06 02 01 42 a0 00 00 00 00 00 00 3f 80 00 00 01 42 a0 00 00 00 00 00 00 3f 8c cc cd cd f1 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气4流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32664()
        {
            //【6.4】可变ATT载气text
            string str = "7d 7b 01 f5 01 f3 32 66 00 0f 05 01 01 43 96 00 00 00 00 00 00 40 06 66 66 1f 72 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气5流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32665()
        {
            // 【6.5】手动调零流量text
            string str = "7d 7b 01 f5 01 f3 32 66 00 0f 04 01 01 41 c8 00 00 00 00 00 00 40 06 66 66 12 5c 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气6流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32666()
        {
            //【6.6】真空计气路text
            string str = "7d 7b 01 f5 01 f3 32 66 00 0f 02 01 01 42 a0 00 00 00 00 00 00 40 06 66 66 44 3b 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写载气7流量设定数据包
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd32667()
        {
            //【6.7】辅助气text
            string str = "7d 7b 01 f5 01 f3 32 66 00 0f 01 01 01 43 2f 00 00 00 00 00 00 40 06 66 66 63 2f 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写FID碰机命令
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd33661()
        {
            //【eM6.1】
            string str = "7d 7b 01 f5 01 f3 33 66 00 01 00 d7 04 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 写FID撞机命令
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd33662()
        {
            //【eM6.2】
            string str = "7d 7b 01 f5 01 f3 33 66 00 01 01 16 c4 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }
        /// <summary>
        /// Fixed frame sent by both CommStart and CommConv right after Getcmd33662, with its reply
        /// read before the next frame.
        /// </summary>
        private byte[] Getcmd3f551()
        {
            //【M5.1】65	FID叠加次数
            string str = "7d 7b 01 f5 01 f3 3f 55 00 01 04 c9 82 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }

        /// <summary>
        /// 读取第三版FID参数
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd3f552()
        {
            string str = "7d 7b 01 f5 01 f3 3f 55 00 01 05 08 42 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }
        /// <summary>
        /// 获取采集时的采集控制命令
        /// </summary>
        /// <returns></returns>
        private byte[] Getcmd5055()
        {
            string str = "7d 7b 01 f5 01 f3 50 55 00 00 20 1c 7d 7d";
            str = str.Replace(' ', '-');
            return HexStringToBytes(str);
        }
        #endregion

        /// <summary>
        /// 打开端口
        /// </summary>
        public void Start()
        {
            // Order matters: settings are read, an open port is closed and the earlier poll thread
            // joined, then the port is opened and sampling state reset before the new thread
            // starts, because that thread reads AddrStart, MaxPointNum and X straight away. If
            // Open throws, the error is logged and no thread is started.
            Thread thr;
            try
            {
                ReadConfig();    //从配置文件读取串口设置
                if (Port.IsOpen)
                {
                    Port.Close();
                }
                // The poll thread of an earlier Start sees the closed port and ends before the
                // port is opened again, so only one thread polls.
                if (pollThread != null)
                {
                    pollThread.Join();
                }
            }
            catch (Exception ex)
            {
                AddLogError(ex);
            }
            try
            {
                Port.Open();    //打开串口
                // A new queue drops any points left from the previous run.
                queuepoint = new Queue<double[]>();
            }
            catch (Exception err)
            {
                AddLogError(err);
                return;
            }
            // These values feed the first point request: AddrStart -1 and MaxPointNum 72000, while
            // PointNum 0 keeps the poll loop from treating the device as full until a reply says
            // so. X restarts at 0, and an empty PointFileName makes WriteDataToFile choose a new
            // time-stamped name.
            MaxPointNum = 72000;
            AddrStart = -1;
            AddrEnd = -1;
            PointNum = 0;
            X = 0.0f;
            PointFileName = string.Empty;
            thr = new Thread(SendAndRecv);
            thr.Start();
            pollThread = thr;
        }

        /// <summary>
        /// The thread the last Start began polling on.
        /// </summary>
        private Thread pollThread;

        /// <summary>
        /// Only closes the port; the poll thread sees IsOpen false at its next check or inside
        /// DataDeal and returns, and the next Start joins it before reopening.
        /// </summary>
        public void Stop()
        {
            try
            {
                Port.Close();
            }
            catch (Exception ex)
            {
                AddLogError(ex);
            }
        }

        /// <summary>
        /// 获取采样数据
        /// </summary>
        /// <returns></returns>
        public double[] GetPoint()
        {
            // Returns the oldest queued point, or null when the queue is empty; point[0] is X and
            // point[1] the sampled value.
            double[] point = null;
            lock (lockqueue)
            {
                if (queuepoint.Count > 0)
                {
                    point = queuepoint.Dequeue();
                }
            }
            return point;
        }

        /// <summary>
        /// Returns a list holding at most one point, the oldest, and an empty list when nothing is
        /// queued.
        /// </summary>
        public List<double[]> GetPoints()
        {
            List<double[]> list = new List<double[]>();
            lock (lockqueue)
            {
                if (queuepoint.Count > 0)
                {
                    list.Add(queuepoint.Dequeue());
                }
            }
            return list;
        }
        /// <summary>
        /// 把以'-'分隔的十六进制字符串转换为字节形式的数据
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public byte[] HexStringToBytes(string str)
        {
            // Null or empty input gives null. Each '-'-separated part becomes one byte, so "7d-7b"
            // gives 7D 7B; an empty part, as in "7d--7b", gives 0, and a part that is not hex
            // makes Int32.Parse throw.
            byte[] bytes = null;
            if (string.IsNullOrEmpty(str))
            {
                return bytes;
            }
            string[] arr = str.Split('-');
            if (arr != null)
            {
                bytes = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    bytes[i] = HexStringToByte(arr[i]);
                }

            }
            return bytes;
        }

        /// <summary>
        /// 十六进制字符串转为字节形式的数据
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public byte HexStringToByte(string str)
        {
            // Parses as hex and keeps only the low byte, so "ff" gives 255 and "1ff" also gives
            // 255.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int i = Int32.Parse(str, System.Globalization.NumberStyles.HexNumber);
            return (byte)i;
        }

        #region 私有方法

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="msg"></param>
        private void AddLogError(string msg)
        {
            // The message is stamped with the current time here, on the caller's thread, and
            // written later on a thread-pool thread by WriteErrorToFile; the caller then sleeps 5
            // ms.
            string tmpMsg = string.Format("【{0}】{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), msg);
            ThreadPool.QueueUserWorkItem(WriteErrorToFile, tmpMsg);
            Thread.Sleep(5);
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="ex"></param>
        private void AddLogError(Exception ex)
        {
            // The message is followed directly by the stack trace with no separator between them.
            AddLogError(ex.Message + ex.StackTrace);
        }

        /// <summary>
        /// 将错误信息写入文件
        /// </summary>
        /// <param name="o"></param>
        private void WriteErrorToFile(object o)
        {
            // Runs on thread-pool threads; every exception, including file access errors, is
            // swallowed, so a failed write loses that message.
            try
            {

                string errMsg = o as string;
                if (string.IsNullOrEmpty(errMsg))
                {
                    return;
                }

                // LogPath is set once, to Logs\ComErr\ under the application directory, and its
                // folder is created on first use.
                if (string.IsNullOrEmpty(LogPath))
                {
                    LogPath = AppDomain.CurrentDomain.BaseDirectory + "Logs\\ComErr\\";
                    if (!Directory.Exists(LogPath))
                    {
                        Directory.CreateDirectory(LogPath);
                    }
                }
                string fileName = LogPath + "ErrLog.txt";
                if (File.Exists(fileName))
                {
                    FileInfo fi = new FileInfo(fileName);
                    // 日志文件大小超过100KB时变更文件名保存，防止文件过大不易阅读
                    if (fi.Length > 102400)
                    {
                        // Moves the full log aside as ErrLog_ plus a yyyyMMddHHmmss stamp; for
                        // example a 102401-byte file is renamed and the append below starts a
                        // fresh ErrLog.txt.
                        Directory.Move(fileName,
                            string.Format("{0}\\ErrLog_{1}.txt", LogPath, DateTime.Now.ToString("yyyyMMddHHmmss")));
                        File.Delete(fileName);
                        Thread.Sleep(1000);
                    }
                }
                // Appends one CRLF-terminated line, creating the file if it is missing.
                File.AppendAllText(fileName, errMsg + "\r\n");
            }
            catch
            {
            }

        }

        /// <summary>
        /// 数据写入文件
        /// </summary>
        private void WriteDataToFile()
        {

            // Loops until the port closes, so it blocks its caller for the whole run. PointPath is
            // set once to Logs\ComData\, and the file name falls back to the current yyyyMMddHHmm
            // when PointFileName is empty.
            try
            {
                if (string.IsNullOrEmpty(PointPath))
                {
                    PointPath = AppDomain.CurrentDomain.BaseDirectory + "Logs\\ComData\\";
                    if (!Directory.Exists(PointPath))
                    {
                        Directory.CreateDirectory(PointPath);
                    }
                }
                if (string.IsNullOrEmpty(PointFileName))
                {
                    PointFileName = DateTime.Now.ToString("yyyyMMddHHmm");
                }
                string file;
                double[] point = null;
                while (true)
                {
                    if (Port.IsOpen == false)
                        break;
                    point = null;
                    lock (lockqueue)
                    {
                        if (queuepoint.Count > 0)
                        {
                            point = queuepoint.Dequeue();
                        }
                    }
                    if (point != null)
                    {
                        // The path is rebuilt for each point, so once SendAndRecv sets a new
                        // PointFileName the following points go to the new file. Each line is X
                        // and the value with six decimals, tab-separated, e.g.
                        // "0.000833\t1.250000".
                        file = string.Format("{0}\\{1}.txt", PointPath, PointFileName);
                        File.AppendAllText(file, string.Format("{0:0.000000}\t{1:0.000000}\r\n", point[0], point[1]));
                    }
                    else
                    {
                        // An empty queue makes the loop wait a second before checking the port and
                        // queue again.
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogError(ex);
            }
        }

        /// <summary>
        /// 上电联机，通信准备初始化
        /// </summary>
        private void CommStart()
        {
            // Sends fourteen frames in a fixed order, waiting 400 ms before each and reading its
            // reply with DataDeal before the next goes out. The last two frames are built only
            // now, after the earlier replies have been parsed, so they carry any value3f661 and
            // value3f662 stored from a matching reply. An exception stops the sequence where it
            // happened and is logged; SendAndRecv then starts polling anyway.
            byte[] cmd = null;
            try
            {
                Thread.Sleep(400);
                cmd = Getcmd3166();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32661();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32662();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32663();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32664();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32665();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32666();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd32667();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd33661();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd33662();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd3f551();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = Getcmd3f552();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = GetCommand3f664();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
                Thread.Sleep(400);
                cmd = GetCommand3f665();
                Port.Write(cmd, 0, cmd.Length);
                DataDeal();
            }
            catch (Exception ex)
            {
                AddLogError(ex);
            }
        }
        /// <summary>
        /// 改动窗口时重新加载和配置参数
        /// </summary>
        private void CommConv()
        {
            // Resends the last five frames of CommStart with the same order and timing. It has no
            // catch of its own, so an exception reaches SendAndRecv's catch with dtstart still
            // set.
            byte[] cmd = null;
            Thread.Sleep(400);
            cmd = Getcmd33662();
            Port.Write(cmd, 0, cmd.Length);
            DataDeal();
            Thread.Sleep(400);
            cmd = Getcmd3f551();
            Port.Write(cmd, 0, cmd.Length);
            DataDeal();
            Thread.Sleep(400);
            cmd = Getcmd3f552();
            Port.Write(cmd, 0, cmd.Length);
            DataDeal();
            Thread.Sleep(400);
            cmd = GetCommand3f664();
            Port.Write(cmd, 0, cmd.Length);
            DataDeal();
            Thread.Sleep(400);
            cmd = GetCommand3f665();
            Port.Write(cmd, 0, cmd.Length);
            DataDeal();
        }

        /// <summary>
        /// 向串口发送数据，接收并处理其返回的数据
        /// </summary>
        private void SendAndRecv()
        {
            // Runs on the thread Start creates. After CommStart, each pass waits 400 ms, sends the
            // point request and parses its reply, which moves AddrStart on, then waits 100 ms and
            // sends the control frame. Exceptions are logged and the loop continues; only a closed
            // port ends it.
            byte[] cmd = null;
            CommStart();
            while (true)
            {
                try
                {
                    if (Port.IsOpen == false)   //假如串口关闭，则终止向串口发送数据
                    {
                        return;
                    }
                    Thread.Sleep(400);//5155
                    cmd = GetCommand5155();
                    Port.Write(cmd, 0, cmd.Length);
                    DataDeal();
                    // When PointNum equals MaxPointNum a timer starts; if that still holds more
                    // than 10 s later, CommConv runs, a new PointFileName is taken and X returns
                    // to 0. A pass where PointNum differs clears the timer. For example, with
                    // 72000 reported at t=0 and on every pass after, the reset runs on the first
                    // pass past t=10 s.
                    if (PointNum == MaxPointNum)
                    {
                        if (dtstart == null)
                        {
                            dtstart = DateTime.Now;
                        }
                        else
                        {
                            if ((DateTime.Now - dtstart.Value).TotalSeconds > 10)
                            {
                                CommConv();//上位机重设参数
                                dtstart = null;
                                PointFileName = DateTime.Now.ToString("yyyyMMddHHmm");
                                X = 0.0f;
                            }
                        }

                    }
                    else
                    {
                        dtstart = null;
                    }
                    Thread.Sleep(100);
                    cmd = Getcmd5055();
                    Port.Write(cmd, 0, cmd.Length);
                    DataDeal();
                }
                catch (Exception ex)
                {
                    AddLogError(ex);
                }
            }
        }
        /// <summary>
        /// Time at which PointNum was first seen equal to MaxPointNum, or null while it is not.
        /// </summary>
        DateTime? dtstart = null;
        /// <summary>
        /// How long DataDeal waits for a whole reply frame.
        /// </summary>
        private const int ReplyTimeout = 2000;
        /// <summary>
        /// Reads one reply frame into buff and parses it. It returns only when the buffer starts
        /// with 7D 7B and ends with 7D 7D, when the port closes, when the 1024-byte buffer fills,
        /// or, unparsed, when no whole frame has come within ReplyTimeout ms. Bytes are appended
        /// from offset 0 on each call. Bytes left over after a frame are not kept, so two replies
        /// that arrive together are parsed as one buffer.
        /// </summary>
        public void DataDeal()
        {
            int bytes = 0;
            int i = 0;
            DateTime until = DateTime.Now.AddMilliseconds(ReplyTimeout);

            try
            {
                while (true)
                {
                    if (Port.IsOpen == false) //假如串口关闭，协议解析线程也即将关闭
                    {
                        return;
                    }
                    if (DateTime.Now > until)
                    {
                        AddLogError("采样机应答超时");
                        return;
                    }
                    while (Port.BytesToRead > 0)
                    {
                        // Reads at most 8 bytes at a time and never past the end of buff; count
                        // reaches 0 only when 1024 bytes have arrived without a complete frame.
                        int count = Math.Min(8, buff.Length - bytes);
                        if (count <= 0)
                        {
                            AddLogError("接收数据超出缓冲区长度");
                            return;
                        }
                        i = Port.Read(buff, bytes, count);
                        bytes += i;

                    }
                    if (bytes > 2)
                    {
                        if (buff[0] == 0x7D && buff[1] == 0x7B && buff[bytes - 2] == 0x7D && buff[bytes - 1] == 0x7D)
                        {
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AddLogError(ex);
                return;
            }
            //去掉转义字符
            i = bytes;
            // Removes escapes from the end backwards: each 82 that follows a 7D is dropped by
            // shifting the rest of the received bytes one place left, and i counts what remains.
            // Example: 7D 7B … 7D 82 05 … 7D 7D becomes 7D 7B … 7D 05 … 7D 7D, and length excludes
            // the dropped byte.
            for (int j = i - 1; j > 0; j--)
            {
                if (buff[j - 1] == 0x7d && buff[j] == 0x82)
                {
                    Buffer.BlockCopy(buff, j + 1, buff, j, i - j - 1);
                    i--;
                }
            }
            int length = i;

            // Bytes 6 and 7 select the reply type: 51 AA carries points and 3F AA parameters; any
            // other reply is read and discarded.
            if (buff[6] == 0x51 && buff[7] == 0xAA)
            {
                // Multi-byte fields are big-endian on the wire: addrstart from bytes 10-11,
                // PointNum from 12-15 and addrend from 16-17, each copied into tmp in reverse for
                // BitConverter on a little-endian machine.
                byte[] tmp = new byte[2];
                tmp[0] = buff[11];
                tmp[1] = buff[10];
                int addrstart = BitConverter.ToInt16(tmp, 0);
                tmp[0] = buff[17];
                tmp[1] = buff[16];
                int addrend = BitConverter.ToInt16(tmp, 0);
                tmp = new byte[4];
                tmp[0] = buff[15];
                tmp[1] = buff[14];
                tmp[2] = buff[13];
                tmp[3] = buff[12];

                // PointNum is changed only by point replies and drives the full-buffer check in
                // SendAndRecv.
                PointNum = BitConverter.ToInt32(tmp, 0);

                // Number of points in the reply, with the address range wrapping at 3600:
                // addrstart 10 and addrend 29 give 20, while addrstart 3590 and addrend 9 give
                // -3580 + 3600 = 20.
                i = addrend - addrstart + 1;
                if (i < 0)
                {
                    i += 3600;
                }
                // Samples start at byte 20, four bytes each; the loop stops early when a sample
                // would run past the unescaped length, so a short frame yields fewer points than
                // the range says.
                for (int j = 0, k = 20; j < i; j++)
                {
                    if (k + 3 >= length)
                    {
                        break;
                    }
                    // Each sample is a float sent as two 16-bit words, low word first, each word
                    // high byte first; this order rebuilds little-endian bytes for
                    // BitConverter.ToSingle.
                    tmp[0] = buff[k + 1];
                    tmp[1] = buff[k];
                    tmp[2] = buff[k + 3];
                    tmp[3] = buff[k + 2];
                    double[] point = new double[2];
                    point[0] = X;
                    point[1] = BitConverter.ToSingle(tmp, 0);
                    lock (lockqueue)
                    {
                        queuepoint.Enqueue(point);
                    }
                    k += 4;
                    // X advances by 0.000833333, about 1/1200, per point, so 1200 points add about
                    // 1 and a full 72000 points about 60.
                    X = X + 0.000833333f;
                }
                // The next point request starts right after the last address reported, even if
                // fewer points were read from the frame.
                AddrStart = addrend + 1;
            }
            else if (buff[6] == 0x3F && buff[7] == 0xAA)
            {
                // Only a 3F AA reply with 05 in byte 10 updates the two bytes that the 3F 66
                // frames send back.
                if (buff[10] == 0x05)
                {
                    this.value3f661 = buff[13];
                    this.value3f662 = buff[14];
                }
            }
        }

        #endregion

        #region 配置文件

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void SaveConfig()
        {
            // Writes CysaLix/VOCAnalyzer/FIDCOM with seven child elements taken from Instance,
            // replacing FileName; enum values are written as their names so ReadConfig's
            // Enum.Parse can read them back.
            XmlDocument doc = new XmlDocument();//创建dom文档
            XmlElement xe1 = doc.CreateElement("CysaLix");//创建根元素并写入dom文档
            doc.AppendChild(xe1);

            xe1 = doc.CreateElement("VOCAnalyzer");
            doc.ChildNodes[0].AppendChild(xe1);

            xe1 = doc.CreateElement("FIDCOM");
            doc.ChildNodes[0].ChildNodes[0].AppendChild(xe1);

            XmlElement xe2 = doc.CreateElement("Checked");
            xe2.InnerText = FIDSerialPort.Instance.Checked.ToString();
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("PortName");
            xe2.InnerText = FIDSerialPort.Instance.Port.PortName;
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("BaudRate");
            xe2.InnerText = FIDSerialPort.Instance.Port.BaudRate.ToString();
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("Parity");
            xe2.InnerText = FIDSerialPort.Instance.Port.Parity.ToString();
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("DataBits");
            xe2.InnerText = FIDSerialPort.Instance.Port.DataBits.ToString();
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("StopBits");
            xe2.InnerText = FIDSerialPort.Instance.Port.StopBits.ToString();
            xe1.AppendChild(xe2);

            xe2 = doc.CreateElement("Handshake");
            xe2.InnerText = FIDSerialPort.Instance.Port.Handshake.ToString();
            xe1.AppendChild(xe2);

            doc.Save(FileName);
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        public void ReadConfig()
        {
            // Reads the file SaveConfig writes and sets Instance's port from the element names it
            // knows, ignoring others; a parse error stops reading, is traced, and leaves values
            // set before it in place. With no file, defaults go on this object's port: COM1,
            // 115200 baud, 8 data bits, no parity, one stop bit, no handshake.
            if (File.Exists(FileName))
            {
                XmlReader reader = null;
                try
                {
                    XmlDocument doc = new XmlDocument();  //创建doc实例
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Comment nodes would fail the XmlElement cast in the loop below, so they are
                    // kept out of the loaded document.
                    settings.IgnoreComments = true;        //忽略文档里面的注释
                    reader = XmlReader.Create(FileName, settings);
                    doc.Load(reader);         //加载Xml文档

                    // When a node along this path is missing, SelectSingleNode returns null and
                    // the next call throws, which the catch below handles.
                    XmlNode root = doc.SelectSingleNode("CysaLix");
                    root = root.SelectSingleNode("VOCAnalyzer");
                    root = root.SelectSingleNode("FIDCOM");
                    XmlNodeList nodelist = root.ChildNodes;

                    XmlElement xe;
                    foreach (XmlNode node in nodelist)
                    {
                        xe = (XmlElement)node;//将子节点类型转换为XmlElement类型
                        if (xe.Name == "Checked")     //如果该节点的Name属性为Checked
                        {
                            FIDSerialPort.Instance.Checked = Boolean.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "PortName")
                            FIDSerialPort.Instance.Port.PortName = xe.InnerText;
                        else if (xe.Name == "BaudRate")
                            FIDSerialPort.Instance.Port.BaudRate = Int32.Parse(xe.InnerText);
                        else if (xe.Name == "Parity")
                            FIDSerialPort.Instance.Port.Parity = (Parity)Enum.Parse(typeof(Parity), xe.InnerText);
                        else if (xe.Name == "DataBits")
                            FIDSerialPort.Instance.Port.DataBits = Int32.Parse(xe.InnerText);
                        else if (xe.Name == "StopBits")
                            FIDSerialPort.Instance.Port.StopBits = (StopBits)Enum.Parse(typeof(StopBits), xe.InnerText);
                        else if (xe.Name == "Handshake")
                            FIDSerialPort.Instance.Port.Handshake = (Handshake)Enum.Parse(typeof(Handshake), xe.InnerText);

                    }
                    reader.Close();

                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    // An exception skips the Close above, for example a port name set while the
                    // port is open, so the reader is closed here.
                    if (reader != null)
                        reader.Close();
                }

            }
            else
            {
                this.Port.PortName = "COM1";
                this.Port.BaudRate = 115200;
                this.Port.DataBits = 8;
                this.Port.Parity = System.IO.Ports.Parity.None;
                this.Port.StopBits = System.IO.Ports.StopBits.One;
                this.Port.Handshake = System.IO.Ports.Handshake.None;
            }
        }

        #endregion
    }

    /// <summary>
    /// Serializable holder with one settable string, FTime, and an empty constructor.
    /// </summary>
    [Serializable]
    public class FileTime
    {
        public string FTime { get; set; }

        public FileTime()
        {

        }
    }

}
