/*
 * Pushes frames built from the shared TcpData to one connected client, about once a second. Every
 * 30th tick, the first included, a full frame is sent: getdata025 when zufen is 5, otherwise
 * getdata023. The other ticks send getdata06. When ispudata is set, a full frame is also sent at
 * once and the tick count restarts. Frames are built and written while holding the lock on the
 * shared TcpData. Any exception closes the writer and the client, which ends the thread.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.IO;

namespace ModbusLib
{
    class TCPClientHandle
    {
        private bool isconnect { get; set; }
        private TcpClient client;
        BinaryWriter ws;
        public TCPClientHandle(TcpClient c)
        {
            client = c;
            ws = new BinaryWriter(client.GetStream());
        }
        public void senddata()
        {
            try
            {
                // times starts at 0, so the first tick sends a full frame.
                UInt16 times = 0;
                while (client.Connected)
                {
                    // Other code that locks the same TcpData object waits until these frames are
                    // written.
                    lock (Globaldata.tcpGlobaldata)
                    {
                        if (times % 30 == 0)
                        {
                            if (Globaldata.tcpGlobaldata.zufen == 5)
                                ws.Write(Globaldata.tcpGlobaldata.getdata025(), 0, Globaldata.tcpGlobaldata.getdata025().Length);
                            else
                                ws.Write(Globaldata.tcpGlobaldata.getdata023(), 0, Globaldata.tcpGlobaldata.getdata023().Length);
                        }
                        else
                        {
                            // getdata06 clears the warnings it sends, so the frame is built once.
                            byte[] frame = Globaldata.tcpGlobaldata.getdata06();
                            ws.Write(frame, 0, frame.Length);
                        }
                        if (Globaldata.tcpGlobaldata.ispudata)
                        {
                            if (Globaldata.tcpGlobaldata.zufen == 5)
                                ws.Write(Globaldata.tcpGlobaldata.getdata025(), 0, Globaldata.tcpGlobaldata.getdata025().Length);
                            else
                                ws.Write(Globaldata.tcpGlobaldata.getdata023(), 0, Globaldata.tcpGlobaldata.getdata023().Length);
                            // After the reset, the increment below makes times 1, so the next
                            // periodic full frame goes out when times reaches 30 again.
                            times = 0;
                            Globaldata.tcpGlobaldata.ispudata = false;
                        }

                    }
                    // The flush runs outside the lock, so a slow client does not hold up other
                    // users of the lock.
                    ws.Flush();
                    System.Threading.Thread.Sleep(1000);
                    times++;
                }
            }
            catch (Exception ex)
            {
                ws.Close();
                client.Close();
                Trace.WriteLine(ex);
                Console.WriteLine(ex.Message);
            }
        }
    }
}
