/*
 * Computes the Modbus CRC-16 (start value 0xFFFF, reflected polynomial 0xA001, shifted one bit at
 * a time) over part of a byte array, and uses it to check 8-byte RTU requests. The result always
 * fits in 16 bits, though it is typed UInt32.
 */
using System;

namespace ModbusLib
{
    public class CRC
    {
        public static UInt32 CRC16_modbus(byte[] data,int length)
        {
            UInt32 reg_crc = 0xffff;

            for (int i = 0; i < length; i++)
            {
                reg_crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((reg_crc & 0x01) == 1)
                        reg_crc = reg_crc >> 1 ^ 0xA001;
                    else
                        reg_crc >>= 1;
                }
            }

            return reg_crc;
        }
        /// <summary>
        /// Unlike CRC16_modbus, the range runs from index s up to but not including index length,
        /// so length is an end index and not a count.
        /// </summary>
        public static UInt32 CRC16(byte[] data, int s,int length)
        {
            UInt32 reg_crc = 0xFFFF;

            for (int i = s; i < length; i++)
            {
                reg_crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((reg_crc & 0x01) == 1)
                        reg_crc = reg_crc >> 1 ^ 0xA001;
                    else
                        reg_crc >>= 1;
                }
            }

            return reg_crc;
        }
        /// <summary>
        /// CRC of bytes start to end inclusive, low byte first, as the FID frames carry it.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data, int start, int end)
        {
            // end + 1 turns the inclusive end into CRC16's exclusive one; start 2 and end 5 cover
            // bytes 2 to 5.
            UInt32 crc = CRC16(data, start, end + 1);
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
        public static bool CRC16_modbusReq(byte[] data)
        {
            bool rtb = false;
            if (data.Length==8)
            {
                // Only 8-byte frames are checked, and any other length gives false. On a
                // little-endian host, the last two bytes are read low byte first, the order the
                // CRC is sent in.
                UInt32 tcrc = BitConverter.ToUInt16(data, 6);
                byte[] newb = new byte[data.Length - 2];
                Buffer.BlockCopy(data, 0, newb, 0, newb.Length);
                if (tcrc == CRC16_modbus(newb, newb.Length))
                    rtb = true;
            }
            return rtb;
       }
    }
}
