/*
 * Runs a Modbus TCP server. A foreground thread blocks in AcceptTcpClient and starts a
 * TCPClientModbus reader thread for each client. If starting on the given address fails, it
 * listens instead on the host's first IPv4 address on port 502, the standard Modbus TCP port,
 * ignoring the requested port. Stop stops the listener, which makes the blocked accept throw and
 * so ends the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Linq;

namespace ModbusLib
{
    public class TcpSlave
    {
        private TcpListener server = null;
        public bool isrun { get; private set; }
        public void tcpStart(string addr, int intport)
        {
            try
            {
                if (isrun == false)
                {
                    IPAddress localAddr = IPAddress.Parse(addr);

                    server = new TcpListener(localAddr, intport);
                    server.Start();
                    // 开始侦听新的连接
                    // isrun is set before the thread starts, since Accept loops only while it is true.
                    isrun = true;
                    Thread t = new Thread(Accept);
                    // Unlike the accept thread in TcpService, this thread is not a background
                    // thread.
                    t.Start();
                    // 开个新线程等待连接
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                // The fallback always uses port 502, and an exception here leaves tcpStart.
                string getIp=Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(a => a.AddressFamily.ToString().Equals("InterNetwork")).ToString();
                IPAddress localAddr = IPAddress.Parse(getIp);
                server = new TcpListener(localAddr, 502);
                server.Start();
                // 开始侦听新的连接
                isrun = true;
                Thread t = new Thread(Accept);
                t.Start();
                // 开个新线程等待连接
            }
        }
        public void Accept()
        {
            try
            {
                while (isrun)
                {
                    // 请求到达，接受
                    TcpClient c = server.AcceptTcpClient();
                    // Logs each client's remote endpoint to the console.
                    Console.WriteLine(String.Format("客户端：{0}", c.Client.RemoteEndPoint.ToString()));
                    TCPClientModbus newClient = new TCPClientModbus(c);
                    Thread t = new Thread(newClient.readdata);
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);//监听到此结束
            }

        }
        public void Stop()
        {
            if (isrun)
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw; the catch in
                // Accept ends the loop whatever isrun holds.
                server.Stop();
                isrun = false;
            }
        }
        /// <summary>
        /// Hex without separators: 0x0A, 0xFF gives "0AFF", and null gives an empty string.
        /// </summary>
        public static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
    }
}
