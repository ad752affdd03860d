/*
 * Holds the latest concentration, temperature, fan and warning values and turns them into byte
 * frames for the TCP push handler, which calls the builders on Globaldata.tcpGlobaldata while
 * holding a lock on it. getdata025 and getdata023 build the concentration frame with a timestamp
 * and six or three values, chosen by zufen, and getdata06 builds the temperature frame with a
 * variable warning list. Each builder writes its fields into a fresh array at fixed offsets, then
 * a CRC from CRC.CRC16 over everything from byte 2 on, then the trailer. Two builders change state
 * as they run: a null timestr is filled in once, and getdata06 empties warningcount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace ModbusLib
{
    /// <summary>
    /// Current readings and the three pushed frame layouts, each starting 7D 7B and ending with CRC
    /// and 7D 7D.
    /// </summary>
    public class TcpData
    {
        /// <summary>
        /// Read by TCPClientHandle, not here: 5 selects getdata025, and any other value, including
        /// the default 0, selects getdata023.
        /// </summary>
        public int zufen { get; set; }
        /// <summary>
        /// Copied as ASCII bytes from offset 4 of both concentration frames; once a builder fills
        /// it, it stays fixed, so later frames repeat the same timestamp until a caller sets a new
        /// one or resets it to null.
        /// </summary>
        public string timestr { get; set; }
        public byte ppmstate { get; set; }
        /// <summary>
        /// Sent as stored at byte 24. The default 3 matches the three values of getdata023, the
        /// frame sent while zufen keeps its default, but nothing here ties it to the number of
        /// floats actually written.
        /// </summary>
        public byte ppmcount { get; set; }
        /// <summary>
        /// Ppm4 to Ppm6 appear only in the frame from getdata025.
        /// </summary>
        public float Ppm1 { get; set; }
        public float Ppm2 { get; set; }
        public float Ppm3 { get; set; }
        public float Ppm4 { get; set; }
        public float Ppm5 { get; set; }
        public float Ppm6 { get; set; }

        /// <summary>
        /// mstate, rstate and rcount go to bytes 4, 5 and 6 of the temperature frame.
        /// </summary>
        public byte mstate { get; set; }
        public byte rstate { get; set; }
        public byte rcount { get; set; }
        /// <summary>
        /// Temperatures 1 to 13 are sent unscaled as big-endian float32 at bytes 7 to 58, four
        /// bytes each, unlike the concentrations, which are multiplied by 1000.
        /// </summary>
        public float temp1 { get; set; }
        public float temp2 { get; set; }
        public float temp3 { get; set; }
        public float temp4 { get; set; }
        public float temp5 { get; set; }
        public float temp6 { get; set; }
        public float temp7 { get; set; }
        public float temp8 { get; set; }
        public float temp9 { get; set; }
        public float temp10 { get; set; }
        public float temp11 { get; set; }
        public float temp12 { get; set; }
        public float temp13 { get; set; }
        /// <summary>
        /// Sent at byte 59, between the last temperature and runtime.
        /// </summary>
        public byte fstate { get; set; }//风机状态
        /// <summary>
        /// Sent unscaled as big-endian float32 at bytes 60 to 63.
        /// </summary>
        public float runtime { get; set; }//run time

        /// <summary>
        /// Each entry becomes one byte of the next temperature frame, and the list is emptied once
        /// that frame is built, so with several clients connected only the handler that builds the
        /// next temperature frame sends them.
        /// </summary>
        public List<byte> warningcount { get; set; }
        /// <summary>
        /// Set by a caller to ask for an extra concentration frame; TCPClientHandle sends it and
        /// sets this back to false.
        /// </summary>
        public bool ispudata { get; set; }
        public TcpData()
        {
            ispudata = false;
            timestr = null;
            ppmstate = 1;
            ppmcount = 3;
            Ppm1 = 0;
            Ppm2 = 0;
            Ppm3 = 0;
            Ppm4 = 0;
            Ppm5 = 0;
            Ppm6 = 0;

            mstate = 0;
            rstate = 0;
            rcount = 0;
            temp1 = 0;
            temp2 = 0;
            temp3 = 0;
            temp4 = 0;
            temp5 = 0;
            temp6 = 0;
            temp7 = 0;
            temp8 = 0;
            temp9 = 0;
            temp10 = 0;
            temp11 = 0;
            temp12 = 0;
            temp13 = 0;
            fstate = 0;
            runtime = 0;
            // Starting with an empty list lets getdata06 read Count with no null check; zero
            // warnings give a 69-byte frame.
            warningcount = new List<byte>();
        }
        public byte[] getdata025()
        {
            try
            {
                byte[] data = null;
                if (timestr == null)
                {
                    // A timestamp is set once when none was given and kept for later frames.
                    timestr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                byte[] time = Encoding.ASCII.GetBytes(timestr);
                // Concentrations are scaled by 1000 and sent as big-endian float32.
                byte[] postppm1 = BitConverter.GetBytes(Ppm1 * 1000);
                byte[] postppm2 = BitConverter.GetBytes(Ppm2 * 1000);
                byte[] postppm3 = BitConverter.GetBytes(Ppm3 * 1000);
                byte[] postppm4 = BitConverter.GetBytes(Ppm4 * 1000);
                byte[] postppm5 = BitConverter.GetBytes(Ppm5 * 1000);
                byte[] postppm6 = BitConverter.GetBytes(Ppm6 * 1000);
                if (!IsBigEndian())
                {
                    // Example: a Ppm1 of 1.5 gives 1500f, which after the reverse goes out as 44
                    // BB 80 00.
                    Array.Reverse(postppm1);
                    Array.Reverse(postppm2);
                    Array.Reverse(postppm3);
                    Array.Reverse(postppm4);
                    Array.Reverse(postppm5);
                    Array.Reverse(postppm6);

                }

                // With the 19-byte timestamp: 4 header + 19 + 2 status + 24 floats + 4 trailer =
                // 53.
                data = new byte[time.Length + 22 + 12];
                // Bytes 2 and 3, 0x02 and 0x66, are the same in both concentration frames, so only
                // the frame length sets them apart here.
                data[0] = 0x7D;
                data[1] = 0x7B;
                data[2] = 0x02;
                data[3] = 0x66;
                time.CopyTo(data, 4);
                data[23] = ppmstate;
                data[24] = ppmcount;
                // The six floats fill bytes 25 to 48, leaving 49 and 50 for the CRC.
                postppm1.CopyTo(data, 25);
                postppm2.CopyTo(data, 25 + 4);
                postppm3.CopyTo(data, 25 + 4 + 4);
                postppm4.CopyTo(data, 25 + 4 + 4 + 4);
                postppm5.CopyTo(data, 25 + 4 + 4 + 4 + 4);
                postppm6.CopyTo(data, 25 + 4 + 4 + 4 + 4 + 4);
                // CRC covers bytes 2 up to length-3, so the header prefix is skipped.
                byte[] crc = BitConverter.GetBytes(CRC.CRC16(data, 2, data.Length - 2));
                // When the CRC is computed, the two CRC slots are still zero and lie inside the
                // covered range, so they enter the checksum as zeros. On a little-endian host
                // crc[0] is the low byte, which goes first, unlike the big-endian floats.
                data[data.Length - 4] = crc[0];
                data[data.Length - 3] = crc[1];
                data[data.Length - 2] = 0x7D;
                data[data.Length - 1] = 0x7D;

                return data;
            }
            catch (Exception ex)
            {
                // A null return reaches the write in TCPClientHandle, which then throws and closes
                // that client.
                Trace.WriteLine(ex);
                return null;
            }
            
        }
        /// <summary>
        /// Same layout as getdata025 cut to the first three values. It also fills a null timestr,
        /// so either builder can set the shared timestamp first.
        /// </summary>
        public byte[] getdata023()
        {
            try
            {
                byte[] data = null;
                if (timestr == null)
                {
                    timestr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                byte[] time = Encoding.ASCII.GetBytes(timestr);
                byte[] postppm1 = BitConverter.GetBytes(Ppm1 * 1000);
                byte[] postppm2 = BitConverter.GetBytes(Ppm2 * 1000);
                byte[] postppm3 = BitConverter.GetBytes(Ppm3 * 1000);
                if (!IsBigEndian())
                {
                    Array.Reverse(postppm1);
                    Array.Reverse(postppm2);
                    Array.Reverse(postppm3);
                }

                // With the 19-byte timestamp: 4 header + 19 + 2 status + 12 floats + 4 trailer =
                // 41; the offsets from 23 assume that timestamp length.
                data = new byte[time.Length + 22];
                data[0] = 0x7D;
                data[1] = 0x7B;
                data[2] = 0x02;
                data[3] = 0x66;
                time.CopyTo(data, 4);
                data[23] = ppmstate;
                data[24] = ppmcount;
                // Floats fill bytes 25 to 36, the CRC goes at 37 and 38, and 7D 7D at 39 and 40.
                postppm1.CopyTo(data, 25);
                postppm2.CopyTo(data, 25 + 4);
                postppm3.CopyTo(data, 25 + 4 + 4);
                byte[] crc = BitConverter.GetBytes(CRC.CRC16(data, 2, data.Length - 2));
                data[data.Length - 4] = crc[0];
                data[data.Length - 3] = crc[1];
                data[data.Length - 2] = 0x7D;
                data[data.Length - 1] = 0x7D;


                return data;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return null;
            }
        }
        /// <summary>
        /// Builds the temperature frame with no timestamp, so its offsets are fixed whatever
        /// timestr holds; only the warning list changes its length.
        /// </summary>
        public byte[] getdata06()
        {
            try
            {
                byte[] data = null;

                byte[] posttemp1 = BitConverter.GetBytes(temp1);
                byte[] posttemp2 = BitConverter.GetBytes(temp2);
                byte[] posttemp3 = BitConverter.GetBytes(temp3);
                byte[] posttemp4 = BitConverter.GetBytes(temp4);
                byte[] posttemp5 = BitConverter.GetBytes(temp5);
                byte[] posttemp6 = BitConverter.GetBytes(temp6);
                byte[] posttemp7 = BitConverter.GetBytes(temp7);
                byte[] posttemp8 = BitConverter.GetBytes(temp8);
                byte[] posttemp9 = BitConverter.GetBytes(temp9);
                byte[] posttemp10 = BitConverter.GetBytes(temp10);
                byte[] posttemp11 = BitConverter.GetBytes(temp11);
                byte[] posttemp12 = BitConverter.GetBytes(temp12);
                byte[] posttemp13 = BitConverter.GetBytes(temp13);
                byte[] postruntime = BitConverter.GetBytes(runtime);
                if (!IsBigEndian())
                {
                    Array.Reverse(posttemp1);
                    Array.Reverse(posttemp2);
                    Array.Reverse(posttemp3);
                    Array.Reverse(posttemp4);
                    Array.Reverse(posttemp5);
                    Array.Reverse(posttemp6);
                    Array.Reverse(posttemp7);
                    Array.Reverse(posttemp8);
                    Array.Reverse(posttemp9);
                    Array.Reverse(posttemp10);
                    Array.Reverse(posttemp11);
                    Array.Reverse(posttemp12);
                    Array.Reverse(posttemp13);
                    Array.Reverse(postruntime);

                }
                // 69 fixed bytes include 65 bytes of data and a 4-byte trailer, then one byte per
                // warning.
                data = new byte[69 + warningcount.Count];
                // Byte 2 is 0x08 here, against 0x02 in the concentration frames.
                data[0] = 0x7D;
                data[1] = 0x7B;
                data[2] = 0x08;
                data[3] = 0x66;
                data[4] = mstate;
                data[5] = rstate;
                data[6] = rcount;
                posttemp1.CopyTo(data, 7);
                posttemp2.CopyTo(data, 11);
                posttemp3.CopyTo(data, 15);
                posttemp4.CopyTo(data, 19);
                posttemp5.CopyTo(data, 23);
                posttemp6.CopyTo(data, 27);
                posttemp7.CopyTo(data, 31);
                posttemp8.CopyTo(data, 35);
                posttemp9.CopyTo(data, 39);
                posttemp10.CopyTo(data, 43);
                posttemp11.CopyTo(data, 47);
                posttemp12.CopyTo(data, 51);
                posttemp13.CopyTo(data, 55);
                data[59] = fstate;
                postruntime.CopyTo(data, 60);
                // Count is stored in one byte, so more than 255 warnings wrap.
                data[64] = (byte)warningcount.Count;
                // Example: warnings 3 and 7 give a 71-byte frame with count 2 at byte 64, the
                // codes at 65 and 66, the CRC at 67 and 68 and the trailer at 69 and 70.
                for (int i = 0; i < warningcount.Count; i++)
                {
                    data[65 + i] = warningcount[i];
                }
                byte[] crc = BitConverter.GetBytes(CRC.CRC16(data, 2, data.Length - 2));
                data[data.Length - 4] = crc[0];
                data[data.Length - 3] = crc[1];
                data[data.Length - 2] = 0x7D;
                data[data.Length - 1] = 0x7D;
                // Warnings are sent once and cleared after each temperature frame.
                warningcount.Clear();
                return data;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return null;
            }
        }
        /// <summary>
        /// Returns a new copy of a fixed frame in the 41-byte layout of getdata023, with two CRC
        /// bytes already in place before 7D 7D; nothing is computed from the current readings.
        /// </summary>
        public byte[] crctest()
        {
            byte[] nn ={
                            0x7D,0x7B,0x02,0x66,
                            (byte)'2',(byte)'0',(byte)'1',(byte)'7',
                            (byte)'-',(byte)'0',(byte)'2',(byte)'-',
                            (byte)'2',(byte)'8',(byte)' ',(byte)'0',
                            (byte)'9',(byte)':',(byte)'5',(byte)'3',
                            (byte)':',(byte)'3',(byte)'4',
		            0x01,0x03,   0x44,   0xdf,  0x75,   0x58,   0x44,   0x9f,   0x50,   0x24,    0x45,   0x3f,   0x62,   0xbe,   0x9c,   0x85,
                            0x7D,  0x7D   			       };
            return nn;
        }
        /// <summary>
        /// Reads the low byte of the integer value, which is the same on any byte order, so the
        /// result is always false and values are always reversed.
        /// </summary>
        private bool IsBigEndian()
        {
            int i = 0x01AA;
            return (i & 0xFF) == 0x01;
        }
    }
    
}
