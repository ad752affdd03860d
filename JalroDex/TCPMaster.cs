/*
 * Provides a Modbus TCP client over the native LibModbus library. The constructor obtains one
 * handle, and the finalizer closes it. Each public method encodes its IP string as a zero-ended
 * UTF-16 byte array, shifts the 1-based start address to 0-based, and passes these with that
 * handle to the matching native function. The handle is the only state the calls share, and no
 * method checks it before use, so calls made after a failed init still reach native code with a
 * handle of 0. Return codes come straight from the native functions; only ReadHoldingReg turns an
 * exception into a value.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace JalroDex
{
    /// <summary>
    /// Modbus TCP master; each call takes the target IP and port, and the slave address is always
    /// 1.
    /// </summary>
    public class TCPMaster
    {
        //导入非托管功能
        [DllImport("LibModbus.dll", CharSet=CharSet.Unicode)]
        private static extern UInt32 fnLibModbus();

        #region "JalroDex"
        //LibModbus的读线圈功能函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadCoilStatus(UInt32 handle,
                                                   byte slaveaddress, UInt16 address, UInt16 num,
                                                   [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] dest,
                                                   byte[] Ip,
                                                   UInt16 wTcpPort);

        //LibModbus的读离散量输入的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadInputStatus(UInt32 handle,
                                                    byte slaveaddress, UInt16 address, UInt16 num,
                                                    [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] dest,
                                                    byte[] Ip,
                                                    UInt16 wTcpPort);

        //LibModbus的读保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadHoldingReg(UInt32 handle,
                                                   byte slaveaddress, UInt16 address, UInt16 num,
                                                   [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                   byte[] Ip,
                                                   UInt16 wTcpPort);

        //LibModbus的读输入寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadInputReg(UInt32 handle,
                                                 byte slaveaddress, UInt16 address, UInt16 num,
                                                 [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                 byte[] Ip,
                                                 UInt16 wTcpPort);

        //LibModbus的写单个线圈的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteSingleCoil(UInt32 handle, byte slaveaddress, UInt16 address, UInt16 state,
                                                    byte[] Ip,
                                                    UInt16 wTcpPort);

        //LibModbus的写单个保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteHoldingReg(UInt32 handle, byte slaveaddress, UInt16 address, UInt16 state,
                                                    byte[] Ip,
                                                    UInt16 wTcpPort);

        //LibModbus的写多个线圈的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteMultipleCoils(UInt32 handle,
                                                       byte slaveaddress, UInt16 address, UInt16 num,
                                                       [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] src,
                                                       byte[] Ip,
                                                       UInt16 wTcpPort);

        //LibModbus的写多个保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteMultipleRegs(UInt32 handle,
                                                      byte slaveaddress, UInt16 address, UInt16 num,
                                                      [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] src,
                                                      byte[] Ip,
                                                      UInt16 wTcpPort);

        //LibModbus的返回端点编号功能函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReportSlaveID(UInt32 handle, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] src,
                                                  byte[] Ip,
                                                  UInt16 wTcpPort);

        //屏蔽写保持寄存器
        [DllImport("LibModbus.dll")]
        private static extern int fnMaskWriteReg(UInt32 handle, byte slaveaddress, UInt16 address, UInt16 amask, UInt16 omask,
                                                 byte[] Ip,
                                                 UInt16 wTcpPort);
        //同时读写多个寄存器
        [DllImport("LibModbus.dll")]
        private static extern int fnReadWriteMultipleRegs(UInt32 handle,
                                                          byte slaveaddress, UInt16 waddress, UInt16 wnum,
                                                          UInt16 raddress, UInt16 rnum,
                                                          [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                          byte[] Ip,
                                                          UInt16 wTcpPort);

        //关闭Modbus功能函数
        [DllImport("LibModbus.dll")]
        private static extern void fnLibModbusClose(uint handle);
        #endregion
            
        /// <summary>
        /// Set once in the constructor and read by every public method and by the finalizer;
        /// nothing reassigns it, so one object keeps one native handle for its whole lifetime.
        /// </summary>
        private UInt32 hModbusHandle;

        /// <summary>
        /// Takes no connection parameters; the target IP and port are supplied on each call, so
        /// different calls on the same instance may name different targets.
        /// </summary>
        public TCPMaster()
        {
            try
            {
                // If the native init throws, the handle stays 0 and the error is only printed.
                hModbusHandle = fnLibModbus();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// The native handle is released only from the finalizer; there is no explicit close
        /// method.
        /// </summary>
        ~TCPMaster()
        {
            // The close runs during garbage collection on the finalizer thread, at a time the
            // caller does not control, and a handle of 0 left by a failed init is passed to it as
            // well.
            try
            {
                fnLibModbusClose(hModbusHandle);
            }
            catch (Exception e)
            {
                // Exceptions must not escape a finalizer, so they are caught here and only their
                // message is printed.
                Console.WriteLine(e.Message);
            }
        }

        //---------------以下是公共成员-------------------//

        //功能：读线圈，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要读的线圈起始地址
        //[input]num：要读的线圈个数
        //[input]指向存储返回数据数组的指针
        public int ReadCoilStatus(UInt16 addr, UInt16 num, String ip,UInt16 wport, ref Byte[] buf)
        {
            // flag is whatever the native read returns; this wrapper does not interpret the code.
            int flag = 0;  
            // A null ip still produces a valid array, because null + "\0" yields a one-character
            // string, so the native side receives only the 2-byte terminator.
            byte[] addrs;
            // The IP string is sent as UTF-16 bytes ending in a zero character, as the native side
            // reads it up to that zero.
            addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // Address goes from 1-based to 0-based; addr 1 is sent as 0.
            flag = fnReadCoilStatus(hModbusHandle, 1, (UInt16)(addr - 1), num, buf, addrs, wport);
            // The coils are written into buf in place; the array itself is never replaced here, so
            // the ref only passes the caller's reference through.
            return flag;
        }

        //功能：读离散量输入，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要读的线圈起始地址
        //[input]指向存储返回数据数组的指针
        public int ReadInputStatus(UInt16 addr, UInt16 num,String ip,UInt16 wport, ref Char[] buf)
        {
            // Same flow as ReadCoilStatus, except that discrete inputs are read into a char array
            // instead of a byte array.
            int state = 0;
            // Encoding.Unicode is UTF-16 little-endian with two bytes per character, so a
            // 9-character IP string plus the terminator gives 20 bytes.
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // buf is a char array marshaled In, Out, so the values written by the native read are
            // copied back into it after the call; the method never allocates it, so the caller
            // must create it beforehand.
            state = fnReadInputStatus(hModbusHandle, 1, (UInt16)(addr - 1), num, buf, addrs, wport);
            return state;
        }

        //功能：读保持寄存器，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要读的寄存器起始地址
        //[input]num：要读的寄存器数量
        //[input]指向存储返回数据数组的指针
        public int ReadHoldingReg(UInt16 addr, UInt16 num, String ip,UInt16 wport, ref UInt16[] buf)
        {
            // Starting at -1 is what gives the empty catch its effect: if the native call throws,
            // state is never assigned and the -1 is returned.
            int state = -1;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // Only this method catches exceptions, returning -1; the others let them propagate.
            try
            {
                // addr is a ushort, so addr - 1 is computed as an int and then cast back. For
                // example, addr 1 becomes 0 and addr 100 becomes 99, while addr 0 wraps to 65535
                // in the default unchecked context.
                state = fnReadHoldingReg(hModbusHandle, 1, (UInt16)(addr - 1), num, buf, addrs, wport);
            }
            catch
            { }
            
            return state;
        }

        //功能：读输入寄存器，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要读的寄存器起始地址
        //[input]num：要读的寄存器数量
        //[input/output]指向存储返回数据数组的指针
        public int ReadInputReg(UInt16 addr, UInt16 num, String ip, UInt16 wport, ref UInt16[] buf)
        {
            int state = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // Reads 16-bit input registers into buf with the same address shift as ReadHoldingReg,
            // but without its try/catch.
            state = fnReadInputReg(hModbusHandle, 1, (UInt16)(addr - 1), num, buf, addrs, wport);
            return state;
        }

        //功能：写单个线圈，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要写的线圈起始地址
        //[input]state：写入线圈的数据
        public int WriteSingleCoil(UInt16 addr, UInt16 state,String ip,UInt16 wport)
        {
            int flag = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // state is passed through as given; this wrapper does not map it to on or off values,
            // so the caller supplies whatever encoding the native function expects.
            flag = fnWriteSingleCoil(hModbusHandle, 1, (UInt16)(addr - 1), state, addrs, wport);
            return flag;
        }

        //功能：写单个保持寄存器，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要读的寄存器起始地址
        //[input]state：状态值
        public int WriteHoldingReg(UInt16 addr, UInt16 state, String ip, UInt16 wport)
        {
            int flag = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // Writes one 16-bit value at the shifted address; for example, addr 40 is sent to the
            // native call as 39.
            flag = fnWriteHoldingReg(hModbusHandle, 1, (UInt16)(addr - 1), state, addrs, wport);

            return flag;
        }

        //功能：写多个保持寄存器，每次在一个设备进行操作  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要写的寄存器起始地址
        //[input]num：要写的寄存器数量
        //[input]指向要写数据数组的指针
        public int WriteMultipleRegs(UInt16 addr, UInt16 num, String ip, UInt16 wport,ref UInt16[] buf)
        {
            int flag = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // num tells the native side how many values to take from buf; it is not compared with
            // buf.Length here.
            flag = fnWriteMultipleRegs(hModbusHandle, 1, (UInt16)(addr - 1), num, buf, addrs, wport);
            return flag;
        }

        //功能：返回端点编号
        //[input]ip：网络寻址公进行IP地址
        //[input/output]指向存储返回数据数组的指针
        public int ReportSlaveID(UInt16 addr, UInt16 num, String ip, UInt16 wport, ref Char[] buf)
        {
            int state = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // The reply is written into buf, a char array marshaled In, Out as in ReadInputStatus,
            // so its contents are copied back after the call.
            state = fnReportSlaveID(hModbusHandle, buf, addrs, wport);
            return state;
        }

        //功能：屏蔽写端点功能  
        //[input]ip：网络寻址公进行IP地址
        //[input]addr：要写的寄存器起始地址
        //[input]amask：And屏蔽值
        //[input]omask：Or屏蔽值
        public int MaskWriteReg(UInt16 addr, UInt16 amask, UInt16 omask, String ip, UInt16 wport)
        {
            int flag = 0;
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // amask and omask are passed through unchanged, and the Modbus mask write computes
            // (current AND amask) OR (omask AND NOT amask). For example, a current value of 0x00FF
            // with amask 0x000F and omask 0x0030 gives 0x000F OR 0x0030 = 0x003F.
            flag = fnMaskWriteReg(hModbusHandle, 1, (UInt16)(addr - 1), amask, omask, addrs, wport);
            
            return flag;
        }

        //功能：同时读写多个端点  
        //[input]ip：网络寻址公进行IP地址
        //[input]waddr：要写的端点起始地址
        //[input]wnum：要写的端点数量
        //[input]raddr：要读的端点起始地址
        //[input]rnum：要读的端点数量
        //[input/output]指向存储返回数据的数组的指针
        public int ReadWriteMultipleRegs(UInt16 waddr, UInt16 wnum, UInt16 raddr, UInt16 rnum,String ip, UInt16 wport,ref UInt16[] buf)
        {
            int flag = 0;
            // The two start addresses are shifted separately, so waddr 10 and raddr 20 are sent as
            // 9 and 19; wnum and rnum pass through unchanged.
            byte[] addrs = Encoding.Unicode.GetBytes(ip + "\0");
            // buf receives the read values.
            flag = fnReadWriteMultipleRegs(hModbusHandle, 1, (UInt16)(waddr - 1), wnum, (UInt16)(raddr - 1), rnum, buf, addrs, wport);
            return flag;
        }

    }
}
