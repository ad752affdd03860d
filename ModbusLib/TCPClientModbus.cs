/*
 * Serves one Modbus TCP client on the thread that calls readdata. Each read of at least 12 bytes
 * is answered through TcpProtocol from a 250-byte register image, in which only register 0 is set
 * (to Globaldata.ValueState) and the rest are zero. The loop ends on a read error, a zero-byte
 * read or a lost connection, and then the writer and client are closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Net.Sockets;
using System.IO;

namespace ModbusLib
{
    class TCPClientModbus
    {
        private bool isconnect { get; set; }
        private TcpClient client;
        private BinaryWriter ws;
        private BinaryReader rs;
        private byte[] rbuffer;
        modbus recdata;
        private UInt16 time = 0;
        public TCPClientModbus(TcpClient c)
        {
            client = c;
            ws = new BinaryWriter(client.GetStream());
            rs = new BinaryReader(client.GetStream());
            // senddata is given this whole buffer, so the protocol sees the buffer's size rather
            // than the bytes read; only its first 12 bytes are parsed.
            rbuffer = new byte[client.ReceiveBufferSize];
            recdata = new TcpProtocol();
        }
        public void readdata()
        {
            try
            {
                int dataLen = 0;
                while (client.Connected)
                {
                    try
                    {
                        dataLen = rs.Read(rbuffer, 0, rbuffer.Length);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    
                    // A zero-byte read means the peer has closed the connection.
                    if(dataLen==0)
                    {
                        break;
                    }
                    // Reads shorter than 12 bytes (MBAP header, function, start and count) get no
                    // reply.
                    if (dataLen >= 12)
                    {
                        senddata(rbuffer);                   
                    }
                }
                // The connection is done: the client and its streams are closed.
                ws.Close();
                client.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                Console.WriteLine(ex.Message);
            }

        }
        public void senddata(byte[] request)
        {
            try
            {
                // 250 bytes hold 125 registers, the most one TcpProtocol read reply can carry.
                byte[] Data = new byte[250];
                byte[] bvaluescan=BitConverter.GetBytes(Globaldata.ValueState);
                // Reversed into big-endian order: a ValueState of 0x0102 becomes 01 02, so
                // register 0 reads 0x0102 on a little-endian host.
                Array.Reverse(bvaluescan);
                bvaluescan.CopyTo(Data, 0);
                ws.Write(recdata.GetReceive(request, Data));
                ws.Flush();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Formats the first len bytes as hex, each followed by a dash: 0x0A, 0xFF gives "0A-FF-".
        /// </summary>
        private string byteToHexStr(byte[] bytes,int len)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < len; i++)
                {
                    returnStr += bytes[i].ToString("X2") + "-";
                }
            }
            return returnStr;
        }
    }
}
