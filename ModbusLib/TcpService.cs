/*
 * Runs a TCP listener that gives each accepted client its own background thread, which pushes
 * TcpData frames through TCPClientHandle. tcpStart remembers the address and port. If opening on
 * the given address fails, it retries on the host's first IPv4 address with the same port. Accept
 * polls for clients; on an error it stops the listener, waits, and reopens it with the remembered
 * address on a new thread. Stop clears isrun before stopping the listener, so that Accept ends
 * instead of restarting.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Linq;

namespace ModbusLib
{
    public class TcpService
    {
        private TcpListener server = null;
        public bool isrun { get; private set; }
        /// <summary>
        /// Kept so the restart in Accept can reopen on the same endpoint.
        /// </summary>
        private string serverIP { get; set; }
        private int serverport { get; set; }
        public void tcpStart(string addr, int intport)
        {
            try
            {
                serverIP = addr;
                serverport = intport;
                open(addr, intport);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                // Fallback: the first host address whose family is InterNetwork (IPv4). An
                // exception from this second open leaves tcpStart.
                serverIP = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(a => a.AddressFamily.ToString().Equals("InterNetwork")).ToString();
                open(serverIP, serverport);
            }
        }
        private void open(string add,int port)
        {
                try
                {
                    // open does nothing while the service is already running.
                    if (isrun == false)
                    {
                        IPAddress localAddr = IPAddress.Parse(add);

                        server = new TcpListener(localAddr, port);
                        server.Start();// 开始侦听新的连接
                        // isrun is set before the thread starts, since Accept loops only while it is true.
                        isrun = true;
                        Thread t = new Thread(Accept);
                        t.IsBackground = true;
                        t.Start();// 开个新线程等待连接
                        
                         Trace.WriteLine("服务器开始启动：" + localAddr.ToString() + ":" + port.ToString(), "sys");
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    // Rethrown, so tcpStart's catch can try the fallback address.
                    throw ex;
                }
        }
        /// <summary>
        /// Takes the listener as its object argument, polls it every 100 ms, and on any exception
        /// only traces it and ends.
        /// </summary>
        private void AcceptCallback(object o)
        {
            TcpListener server = o as TcpListener;
            try
            {
                while (isrun)
                {
                    Thread.Sleep(100);
                    // Checking Pending first keeps AcceptTcpClient from blocking, so the loop
                    // keeps seeing isrun change.
                    if (!server.Pending())
                    {
                        continue;
                    }
                    else
                    {
                        TcpClient c = server.AcceptTcpClient();// 请求到达，接受
                        TCPClientHandle newClient = new TCPClientHandle(c);
                        Thread t = new Thread(newClient.senddata);
                        t.IsBackground = true;
                        t.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);//监听到此结束
            }
        }
        /// <summary>
        /// Polls Pending every 300 ms so a stopped listener ends the loop; on failure it stops the
        /// listener, waits 2 s and reopens it on a new accept thread.
        /// </summary>
        public void Accept()
        {
            while (isrun)
            {
                try
                {
                    Thread.Sleep(300);
                    if (!server.Pending())
                    {
                        continue;
                    }
                    TcpClient c = server.AcceptTcpClient();
                    // A failure while setting up one client only skips that client; the accept
                    // loop goes on.
                    try
                    {
                        TCPClientHandle newClient = new TCPClientHandle(c);
                        if (newClient != null)
                        {
                            Thread t = new Thread(newClient.senddata);
                            t.IsBackground = true;
                            t.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // Stop clears isrun first: the stopped listener's exception ends the loop
                    if (!isrun) break;
                    Trace.WriteLine(ex);
                    isrun = false;
                    server.Stop();
                    Trace.WriteLine("服务器重启：", "sys");
                    Thread.Sleep(2000);
                    // open starts a new accept thread, so this one ends; a failed open has
                    // already been traced by open and leaves the service stopped.
                    try
                    {
                        open(serverIP, serverport);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
            }
        }
        public void Stop()
        {
            if (isrun)
            {
                isrun = false;
                server.Stop();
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
