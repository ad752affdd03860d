/*
 * Builds Modbus TCP replies to register reads. Functions 0x03 and 0x04 copy registers out of a
 * byte array that holds two bytes per register, and echo the request's header with a new length.
 * Any other function gets exception code 1. Requests shorter than 12 bytes give null. No CRC is
 * added, since TCP frames carry none.
 */
using System;
using System.Text;
using System.Diagnostics;

namespace ModbusLib
{  
    class TcpProtocol : modbus
    {
        public byte[] GetReceive(byte[] request, byte[] data)
        {
            byte[] rec = null;
            try
            {
                if (request.Length >= 12)
                {
                    // Offsets: bytes 0 to 6 are the MBAP header (transaction, protocol, length,
                    // unit), byte 7 is the function, 8 and 9 the start address, and 10 and 11 the
                    // count, all big-endian.
                    byte[] Staddr = new byte[2] { request[9], request[8] };
                    int saddr = BitConverter.ToUInt16(Staddr, 0);
                    byte[] stNum = new byte[2] { request[11], request[10] };
                    int sNum = BitConverter.ToUInt16(stNum, 0);
                    switch (request[7])
                    {
                        case 0x03:
                        case 0x04:
                            // The register array must hold from 1 to 250 bytes; otherwise
                            // exception code 3 is sent.
                            if (data.Length >0 && data.Length <= 250)
                            {
                                // With 250 data bytes, start 0 and count 125 give exactly 250 and
                                // pass; the reply is then 259 bytes long.
                                if (saddr > data.Length || (saddr + sNum) * 2 > data.Length)
                                {
                                    Error(request, 0x02, ref rec);
                                    break;
                                }
                                else
                                {
                                    // 9 header bytes: the 7 MBAP bytes, the function code and the
                                    // byte count.
                                    rec = new byte[sNum * 2 + 9];
                                    for (int i = 0; i < 8; i++)
                                    {
                                        rec[i] = request[i];
                                    }
                                    // The MBAP length counts the unit id, function, byte count and
                                    // data, so it is sNum*2 + 3. Count 2 gives 7, written
                                    // big-endian as 00 07.
                                    short datalong = (short)(sNum * 2 + 3);
                                    byte[] bytelong = BitConverter.GetBytes(datalong);
                                    Array.Reverse(bytelong);
                                    rec[4] = bytelong[0];
                                    rec[5] = bytelong[1];
                                    rec[8] = (byte)(sNum * 2);
                                    Buffer.BlockCopy(data, saddr * 2, rec, 9, sNum * 2);
                                }
                            }
                            else
                            {
                                Error(request, 0X03, ref rec);
                                break;
                            }                            
                            break;
                        default:
                            Error(request, 0x01, ref rec);                            
                            break;
                    }
                    
                }
                else
                    return null;

                return rec;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return rec;
            }
        }
        //exception reply
        private void Error(byte[] request, byte err, ref byte[] errbyte)
        {
            try
            {
                // The TCP exception reply is the request's MBAP header with a length of 3, then
                // the function code plus 0x80 and the exception code.
                errbyte = new byte[9];
                // Copies transaction id, protocol id and unit id; the length bytes are overwritten
                // just below.
                Buffer.BlockCopy(request, 0, errbyte, 0, 7);
                errbyte[4] = 0;
                errbyte[5] = 3;
                errbyte[7] = (byte)(request[7] + 0x80);
                errbyte[8] = err;
     
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}
