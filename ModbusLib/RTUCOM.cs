using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;

namespace ModbusLib
{
    /// <summary>
    /// Modbus RTU slave on a serial port, polled by a background read loop.
    /// </summary>
    class RtuCom
    {        
        private string comname;
        SerialPort serialPort = new SerialPort();
        public RtuCom(string com,int baudrate,int timeout)
        {
            comname = com;
            serialPort.PortName = com;//串口号
            serialPort.BaudRate = baudrate;//波特率的设置
            serialPort.Parity = Parity.None;//奇偶校验设置
            serialPort.StopBits = StopBits.One;//停止位的设置
            serialPort.ReadTimeout = timeout;
            serialPort.WriteTimeout=200;
        }
        /// <summary>
        /// Opens the port and starts the read loop; called again from that loop after a failure.
        /// </summary>
        public void receivData()
        {            
            serialPort.Open();
            Thread tRead=new Thread(new ThreadStart(AsyRdata));
            tRead.Start();
        }
        void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try{
            Thread.Sleep(20);
            byte[] buff = new byte[serialPort.ReadBufferSize];
            int n=serialPort.Read(buff, 0, buff.Length);
            Console.WriteLine(BitConverter.ToString(buff));
            }
            catch(Exception ex){
                Console.WriteLine(ex.Message);
            }
        }
        private void AsyRdata()
        {
            try
            {
                modbus rtuProtocol = new RtuProtocol();
                // Serial requests are answered from these fixed 4 bytes, that is 2 registers.
                byte[] defdata = { 0x01, 0x00, 0xFF, 0xFF };
                while (serialPort.IsOpen)
                {
                    // The pause lets a whole request arrive before one Read takes it; only the
                    // first 8 bytes are handled, and a read of fewer is dropped.
                    Thread.Sleep(900);
                    byte[] buff = new byte[serialPort.ReadBufferSize];
                    int rd = serialPort.Read(buff, 0, buff.Length);
                    byte[] req = new byte[8];
                    if (rd >= 8)
                    {
                      Buffer.BlockCopy(buff, 0, req, 0, req.Length);
                        byte[] reqrev = rtuProtocol.GetReceive(req, defdata);
                        if (reqrev != null)
                            serialPort.Write(reqrev, 0, reqrev.Length);
                    }
                    Console.WriteLine(BitConverter.ToString(req));
                }
            }
            catch (Exception ex)
            {
                // On any error the port is closed and reopened after 5 s on a new thread, so this
                // thread ends; while the port cannot be opened, the open is tried every 5 s.
                serialPort.Close();
                Trace.WriteLine(ex);
                while (true)
                {
                    Thread.Sleep(5000);
                    try
                    {
                        receivData();
                        break;
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e);
                    }
                }
            }
        }
    }
}
