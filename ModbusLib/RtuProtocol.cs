/*
 * Builds Modbus RTU replies, but only for 8-byte requests whose CRC checks out; a bad frame gives
 * null, so nothing is sent. Function 0x03 copies registers out of a byte array that holds two
 * bytes per register, and any other function gets an exception reply. An exception thrown while
 * building is traced, and whatever reply was built so far is returned.
 */
using System;
using System.Text;
using System.Diagnostics;

namespace ModbusLib
{
    class RtuProtocol : modbus
    {
        public byte[] GetReceive(byte[] request, byte[] data)
        {
            byte[] rec = null;
            try
            {
                if (CRC.CRC16_modbusReq(request))
                {
                    // Start address and count are big-endian in the frame, so each pair is swapped
                    // for BitConverter on a little-endian host; bytes 00 0A give 10.
                    byte[] Staddr = new byte[2] { request[3], request[2] };
                    int saddr = BitConverter.ToUInt16(Staddr, 0);
                    byte[] stNum = new byte[2] { request[5], request[4] };
                    int sNum = BitConverter.ToUInt16(stNum, 0);
                    switch(request[1])
                    {
                        case 0x03:

                            if (data.Length > 1 && data.Length < 250)
                            {
                                // With 4 data bytes (2 registers), start 1 and count 1 pass, since
                                // (1+1)*2 = 4, and copy bytes 2 and 3. Count 2 needs 6 bytes and
                                // gets exception code 2.
                                if (saddr > data.Length || (saddr + sNum) * 2 > data.Length)
                                {                                    
                                    Error(request[0], request[1], 0x02,ref rec);
                                    break;
                                }
                                else
                                {
                                    // The reply is address, function, byte count, register bytes,
                                    // then two CRC bytes; the byte count is cast to one byte.
                                    rec = new byte[sNum * 2 + 5];
                                    rec[0] = request[0];
                                    rec[1] = request[1];
                                    rec[2] = (byte)(sNum * 2);
                                    Buffer.BlockCopy(data, saddr * 2, rec, 3, sNum * 2);
                                    UInt32 crc = CRC.CRC16_modbus(rec,rec.Length-2);
                                    byte[] bcrc = BitConverter.GetBytes(crc);
                                    // GetBytes yields four bytes, low byte first; after the
                                    // reverse, bcrc[3] is the CRC's low byte and bcrc[2] its high
                                    // byte. For 0x1234: 34 12 00 00 becomes 00 00 12 34, so 0x34
                                    // is written and then 0x12.
                                    Array.Reverse(bcrc);
                                    rec[rec.Length-2] = bcrc[3];
                                    rec[rec.Length - 1] = bcrc[2];

                                }
                            }
                            else
                            {
                                Error(request[0], request[1], 0X03, ref rec);
                                break;
                            }                                                                                    
                            break;
                        default:
                            // Exception code 1 answers every function other than 0x03.
                            Error(request[0], request[1], 0x01, ref rec);  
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
        private void Error(byte add,byte req,byte err,ref byte[] errbyte )
        {
            try
            {
                errbyte = new byte[5];
                errbyte[0] = add;
                // Adding 0x80 to the function code marks the reply as an exception. The 5-byte
                // frame ends with the CRC, low byte first.
                errbyte[1] = (byte)(req + 0x80);
                errbyte[2] = err;
                byte[] crc = BitConverter.GetBytes(CRC.CRC16_modbus(errbyte, errbyte.Length - 2));
                errbyte[3] = crc[0];
                errbyte[4] = crc[1];
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}
