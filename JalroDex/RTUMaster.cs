/*
 * Wraps the native LibModbus library as a Modbus master on a serial port. The constructor only
 * stores the port, baud rate, parity and timeout. ModbusOpen passes these settings to
 * fnLibModbus485, which fills hModbusHandle, and each request method forwards to the matching
 * native function with that handle. All requests share the handle and skip the native call while
 * it is zero, so ModbusOpen must succeed before any request, and ModbusClose ends the session.
 * Each request shifts the caller's address from one-based to zero-based, and reports a managed
 * exception thrown during the call as -1.
 */
using System;
using System.Runtime.InteropServices;


namespace JalroDex
{
    /// <summary>
    /// One instance holds at most one native handle at a time. The public openflag field records
    /// whether that handle came from a successful open.
    /// </summary>
    public class RTUMaster
    {
        //导入非托管功能
        [DllImport("LibModbus.dll", CharSet = CharSet.Unicode)]
        private static extern int fnLibModbus485(byte ucPort, int ulBaudRate, ushort parity, int timeout, ref UInt32 handle);//外部调用的C++函数

        //Modbus功能函数
        #region "JalroDex"
        //LibModbus的读线圈功能函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadCoilStatus(uint handle,
                                                   byte slaveaddress, UInt16 address, UInt16 num,
                                                   [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] dest,
                                                   [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                    UInt16 wTcpPort);

        //LibModbus的读离散量输入的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadInputStatus(uint handle,
                                                    byte slaveaddress, UInt16 address, UInt16 num,
                                                    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] dest,
                                                    [MarshalAs(UnmanagedType.LPTStr)]string ipp,
                                                     UInt16 wTcpPort);

        //LibModbus的读保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadHoldingReg(uint handle,
                                                   byte slaveaddress, UInt16 address, UInt16 num,
                                                   [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                   [MarshalAs(UnmanagedType.LPTStr)]string ipp,
                                                  UInt16 wTcpPort);

        //LibModbus的读输入寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReadInputReg(uint handle,
                                                 byte slaveaddress, UInt16 address, UInt16 num,
                                                 [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                 [MarshalAs(UnmanagedType.LPTStr)]string ipp,
                                                 UInt16 wTcpPort);

        //LibModbus的写单个线圈的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteSingleCoil(uint handle, byte slaveaddress, UInt16 address, UInt16 state,
                                                    [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                     UInt16 wTcpPort);

        //LibModbus的写单个保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteHoldingReg(uint handle, byte slaveaddress, UInt16 address, UInt16 state,
                                                    [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                     UInt16 wTcpPort);

        //LibModbus的写多个线圈的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteMultipleCoils(uint handle,
                                                       byte slaveaddress, UInt16 address, UInt16 num,
                                                       [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] src,
                                                       [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                        UInt16 wTcpPort);

        //LibModbus的写多个保持寄存器的函数
        [DllImport("LibModbus.dll")]
        private static extern int fnWriteMultipleRegs(uint handle,
                                                      byte slaveaddress, UInt16 address, UInt16 num,
                                                      [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] src,
                                                      [MarshalAs(UnmanagedType.LPTStr)]string ipp,
                                                       UInt16 wTcpPort);

        //LibModbus的返回端点编号功能函数
        [DllImport("LibModbus.dll")]
        private static extern int fnReportSlaveID(uint handle, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] src,
                                                  [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                   UInt16 wTcpPort);

        //屏蔽写保持寄存器
        [DllImport("LibModbus.dll")]
        private static extern int fnMaskWriteReg(uint handle, byte slaveaddress, UInt16 address, UInt16 amask, UInt16 omask,
                                                 [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                 UInt16 wTcpPort);
        //同时读写多个寄存器
        [DllImport("LibModbus.dll")]
        private static extern int fnReadWriteMultipleRegs(uint handle,
                                                          byte slaveaddress, UInt16 waddress, UInt16 wnum,
                                                          UInt16 raddress, UInt16 rnum,
                                                          [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] UInt16[] dest,
                                                          [MarshalAs(UnmanagedType.LPTStr)]string ip,
                                                          UInt16 wTcpPort);

        //关闭Modbus功能函数
        [DllImport("LibModbus.dll")]
        private static extern void fnLibModbusClose(uint handle);
        #endregion

        private byte Port = 1;
        private int BaudRate = 9600;
        private int timeout = 2000;
        /// <summary>
        /// ip and wport are passed to every native request, and no code here assigns either of them
        /// after initialization.
        /// </summary>
        private String ip = "";
        private UInt16 parity = 2;
        private UInt16 wport = 502;
        /// <summary>
        /// Written by fnLibModbus485 through ref. Zero means not open, and every request method
        /// tests for zero before calling into the library.
        /// </summary>
        private UInt32 hModbusHandle;
        public bool openflag=false;
        /// <summary>
        /// Stores the settings without opening the port, so ModbusOpen() must be called afterwards
        /// to use them.
        /// </summary>
        public RTUMaster(byte uPort, int uBaudRate, UInt16 Parity, int utimeout)
        {
            Port = uPort;
            BaudRate = uBaudRate;
            timeout = utimeout;
            parity = Parity;
        }

        //功能：ModbusRTU初始化
        public int ModbusOpen(byte uPort, int uBaudRate, UInt16 Parity, int utimeout)
        {
            int flag = 0;
            try
            {
                Port = uPort;
                BaudRate = uBaudRate;
                timeout = utimeout;
                parity = Parity;
                // A port already open on this object is closed first, so its handle is released.
                if (openflag)
                    ModbusClose();
                // A return of 0 counts as success, as the openflag assignment below shows.
                flag = fnLibModbus485(Port, BaudRate, parity, timeout, ref hModbusHandle);
                // openflag is set only when the open succeeded, so a later parameterless
                // ModbusOpen retries a failed one.
                openflag = flag == 0;
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception that carries only the message, so callers do not
                // see the original exception type or stack trace.
                throw new Exception(e.Message);
            }
            return flag;
        }
        /// <summary>
        /// Opens with the settings already stored. When openflag is true it returns 0 and leaves
        /// the existing handle in place.
        /// </summary>
        public int ModbusOpen()
        {
            int flag = 0;
            try
            {
                if (openflag == false)
                {
                    flag = fnLibModbus485(Port, BaudRate, parity, timeout, ref hModbusHandle);
                    openflag = flag == 0;
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return flag;
        }
        //功能：关闭ModbusRTU
        public void ModbusClose()
        {
            try
            {
                // Called even when the handle is already zero. If it throws, openflag keeps its
                // value and the message is only written to the console.
                fnLibModbusClose(hModbusHandle);
                openflag = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            // Cleared whether or not the close succeeded, so every request method skips the native
            // call until the port is opened again.
            hModbusHandle = 0;
        }
        /// <summary>
        /// Only resets the port settings and never calls fnLibModbusClose, so the native handle is
        /// released only by ModbusClose.
        /// </summary>
        ~RTUMaster()
        {
            Port = 1;
            BaudRate = 9600;
            timeout = 2000;
        }
        //功能：读线圈，每次在一个设备进行操作
        //slaveaddress：设备地址
        //addr：要读的线圈起始地址
        //num：要读的线圈个数
        //指向存储返回数据数组的指针
        public int ReadCoilStatus(byte slaveaddress, UInt16 addr, UInt16 num, ref byte[] buf)
        {
            // buf must already be allocated by the caller. The method hands it to the library
            // unchanged and never allocates or resizes it.
            int flag = 0;
            try
            {
                // With no open handle the native call is skipped and the initial 0 is returned.
                // The address goes out zero-based: addr 1 is sent as 0 and addr 100 as 99, while
                // addr 0 wraps to 65535 because the subtraction runs in the default unchecked
                // context.
                if (hModbusHandle != 0)
                    flag = fnReadCoilStatus(hModbusHandle, slaveaddress, (UInt16)(addr - 1), num, buf, ip, wport);
            }
            catch
            {
                // -1 stands for a managed exception during the call, such as a missing
                // LibModbus.dll or entry point. Codes returned by the native function pass through
                // unchanged.
                flag = -1;
            }
            return flag;

        }

        //功能：读离散量输入，每次在一个设备进行操作
        //[input]slaveaddress：设备地址
        //[input]addr：要读的寄存器起始地址
        //[input]num：要读的数量
        //[input]指向存储返回数据数组的指针
        public int ReadInputStatus(byte slaveaddress, UInt16 addr, UInt16 num, ref byte[] buf)
        {
            int state = 0;
            try
            {
                // Same handle test and address shift as ReadCoilStatus, with buf supplied by the
                // caller as the destination.
                if (hModbusHandle != 0)
                    state = fnReadInputStatus(hModbusHandle, slaveaddress, (UInt16)(addr - 1), num, buf, ip, wport);
            }
            catch
            {
                state = -1;
            }
            return state;
        }

        //功能：读保持寄存器，每次在一个设备进行操作  
        //[input]slaveaddress：设备地址
        //[input]addr：要读的寄存器起始地址
        //[input]num：要读的寄存器数量
        //[input]指向存储返回数据数组的指针
        public int ReadHoldingReg(byte slaveaddress, UInt16 addr, UInt16 num, ref UInt16[] buf)
        {
            int state = 0;
            try
            {
                // Registers use a UInt16 array rather than bytes; addr 40 is sent as 39, and num
                // is forwarded unchanged.
                if (hModbusHandle != 0)
                    state = fnReadHoldingReg(hModbusHandle, slaveaddress, (UInt16)(addr - 1), num, buf, ip, wport);
            }
            catch
            {
                state = -1;
            }
            return state;
        }

        //功能：读输入寄存器，每次在一个设备进行操作  
        //[input]slaveaddress：设备地址
        //[input]addr：要读的寄存器起始地址
        //[input]num：要读的寄存器数量
        //[input/output]指向存储返回数据数组的指针
        public int ReadInputReg(byte slaveaddress, UInt16 addr, UInt16 num, ref UInt16[] buf)
        {
            int state = 0;
            try
            {
                // Identical flow to ReadHoldingReg, except that it calls the input register
                // import.
                if (hModbusHandle != 0)
                    state = fnReadInputReg(hModbusHandle, slaveaddress, (UInt16)(addr - 1), num, buf, ip, wport);
            }
            catch
            {
                state = -1;
            }
            return state;
        }

        //功能：写单个线圈，每次在一个设备进行操作  
        //[input]slaveaddress：设备地址
        //[input]addr：要写的线圈起始地址
        //[input]state：写入线圈的数据
        public int WriteSingleCoil(byte slaveaddress, UInt16 addr, UInt16 state)
        {
            // Unlike the other requests this starts at -1, so without an open handle
            // WriteSingleCoil returns -1 rather than 0.
            int flag = -1;
            try
            {
                // state is forwarded as given; only the address is shifted down by one.
                if (hModbusHandle != 0)
                    flag = fnWriteSingleCoil(hModbusHandle, slaveaddress, (UInt16)(addr - 1), state, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

        //功能：写单个保持寄存器，每次在一个设备进行操作    
        //[input]slaveaddress：设备地址
        //[input]addr：要读的寄存器起始地址
        //[input]state：状态值
        public int WriteHoldingReg(byte slaveaddress, UInt16 addr, UInt16 state)
        {
            int flag = 0;
            try
            {
                // The value in state is sent unchanged, and addr 1 reaches the library as register
                // 0.
                if (hModbusHandle != 0)
                    flag = fnWriteHoldingReg(hModbusHandle, slaveaddress, (UInt16)(addr - 1), state, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

        //功能：写多个保持寄存器，每次在一个设备进行操作  
        //[input]slaveaddress：设备地址
        //[input]addr：要写的寄存器起始地址
        //[input]num：要写的寄存器数量
        //[input]指向要写数据数组的指针
        public int WriteMultipleRegs(byte slaveaddress, UInt16 addr, UInt16 num, ref UInt16[] buf)
        {
            int flag = 0;
            try
            {
                // buf supplies the values to write, and num is forwarded as the count; the method
                // does not compare num with buf.Length.
                if (hModbusHandle != 0)
                    flag = fnWriteMultipleRegs(hModbusHandle, slaveaddress, (UInt16)(addr - 1), num, buf, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

        //功能：返回端点编号
        //[input/output]指向存储返回数据数组的指针
        public int ReportSlaveID(ref byte[] buf)
        {
            int flag = 0;
            try
            {
                // Takes no slave or register address, so no shift happens here; only the handle
                // test applies.
                if (hModbusHandle != 0)
                    flag = fnReportSlaveID(hModbusHandle, buf, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

        //功能：屏蔽写端点功能  
        //[input]slaveaddress：设备地址
        //[input]addr：要写的寄存器起始地址
        //[input]amask：And屏蔽值
        //[input]omask：Or屏蔽值
        public int MaskWriteReg(byte slaveaddress, ushort addr, UInt16 amask, UInt16 omask)
        {
            int flag = 0;
            try
            {
                // amask and omask are forwarded as given, and only addr is converted to
                // zero-based.
                if (hModbusHandle != 0)
                    flag = fnMaskWriteReg(hModbusHandle, slaveaddress, (UInt16)(addr - 1), amask, omask, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

        //功能：同时读写多个端点  
        //[input]slaveaddress：设备地址
        //[input]waddr：要写的端点起始地址
        //[input]wnum：要写的端点数量
        //[input]raddr：要读的端点起始地址
        //[input]rnum：要读的端点数量
        //[input/output]指向存储返回数据的数组的指针
        public int ReadWriteMultipleRegs(byte slaveaddress, UInt16 waddr, UInt16 wnum, UInt16 raddr, UInt16 rnum, ref UInt16[] buf)
        {
            int flag = 0;
            try
            {
                // Both start addresses are shifted independently; for example, waddr 10 and raddr
                // 1 are sent as 9 and 0. buf is passed as the native dest array.
                if (hModbusHandle != 0)
                    flag = fnReadWriteMultipleRegs(hModbusHandle, slaveaddress, (UInt16)(waddr - 1), wnum, (UInt16)(raddr - 1), rnum, buf, ip, wport);
            }
            catch
            {
                flag = -1;
            }
            return flag;
        }

    }
}
