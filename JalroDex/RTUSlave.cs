/*
 * Runs a Modbus slave on a serial port through LibModbus. The constructor opens the port and keeps
 * the returned handle. CModbusSlave485Init then registers managed callbacks, which the library
 * calls for holding register and coil reads and writes in the given address ranges. Every read
 * callback answers 0, holding register writes are only logged to the console, and coil writes are
 * ignored. The handle is released by CModbusSlave485Close, or otherwise by the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace JalroDex
{
    public class RTUSlave
    {
        /// <summary>
        /// Cdecl matches the convention of the registration imports that receive these delegates as
        /// function pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 SlaveReadHoldingRegister(UInt16 address);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SlaveWriteHoldingRegister(UInt16 address, UInt16 value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 SlaveReadCoilsRegister(UInt16 address);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SlaveWriteCoilsRegister(UInt16 address, UInt16 value);



        //导入非托管功能
        [DllImport("LibModbus.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 fnLibModbusSlave485Init(byte port, int BaudRate);     //外部调用的C++函数
        [DllImport("LibModbus.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void fnLibModbusSlaveHoldingRegister(UInt32 handle, SlaveReadHoldingRegister callslavereadholdingreg, SlaveWriteHoldingRegister callslavewriteholdingreg, UInt16 startAddr, UInt16 NReg);
        [DllImport("LibModbus.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void fnLibModbusSlaveCoilsRegister(UInt32 handle, SlaveReadCoilsRegister callslavereadcoilsreg, SlaveWriteCoilsRegister callslavewritecoilsreg, UInt16 startAddr, UInt16 NReg);
        //LibModbus的关闭Slave端口功能函数
        [DllImport("LibModbus.dll")]
        private static extern UInt32 fnLibModbusSlaveClose(uint handle);

        /// <summary>
        /// Kept in fields so each delegate stays reachable for as long as the native library holds
        /// its function pointer; a collected delegate would leave the library calling into freed
        /// code.
        /// </summary>
        private SlaveReadHoldingRegister MySlaveReadHoldingRegister;
        private SlaveWriteHoldingRegister MySlaveWriteHoldingRegister;
        private SlaveReadCoilsRegister MySlaveReadCoilsRegister;
        private SlaveWriteCoilsRegister MySlaveWriteCoilsRegister;
        private uint hModbusHandle;

        /// <summary>
        /// The port opens at construction, and the returned handle is stored without being checked.
        /// </summary>
        public RTUSlave(byte port, int baudrate)
        {
            hModbusHandle = fnLibModbusSlave485Init(port, baudrate);
        }
        /// <summary>
        /// Closes the port unless CModbusSlave485Close already did.
        /// </summary>
        ~RTUSlave()
        {
            try
            {
                fnLibModbusSlaveClose(hModbusHandle);
            }
            catch
            {
                Console.WriteLine("Slave 退出出现Bug");
            }
        }

        /// <summary>
        /// Closes the port, so another slave can open it; returns the native close result, or 0
        /// if the call threw.
        /// </summary>
        public UInt32 CModbusSlave485Close()
        {
            UInt32 flag = 0;
            try
            {
                flag = fnLibModbusSlaveClose(hModbusHandle);
                GC.SuppressFinalize(this);
            }
            catch
            {
                Console.WriteLine("Slave 退出出现Bug");
            }
            return flag;
        }

        /// <summary>
        /// Must run after the constructor. Each start address and count pair sets up one range:
        /// holding registers first, then coils.
        /// </summary>
        public void CModbusSlave485Init(UInt16 hstartaddr, UInt16 hnreg, UInt16 cstartaddr, UInt16 cnreg)
        {
            setHoldingRegisterFunc(hstartaddr, hnreg);
            setCoilsRegisterFunc(cstartaddr, cnreg);
        }



        private void setHoldingRegisterFunc(UInt16 startaddr, UInt16 nreg)
        {
            // Replaces any earlier delegates held in these fields before the native library
            // receives the new pair.
            MySlaveReadHoldingRegister = new SlaveReadHoldingRegister(slavereadhreg);
            MySlaveWriteHoldingRegister = new SlaveWriteHoldingRegister(slavewritehreg);
            fnLibModbusSlaveHoldingRegister(hModbusHandle, MySlaveReadHoldingRegister, MySlaveWriteHoldingRegister, startaddr, nreg);
        }
        /// <summary>
        /// Gives 0 for every address the library asks about.
        /// </summary>
        private static UInt16 slavereadhreg(UInt16 address)
        {
            UInt16 retVal = 0;
            address--;//慎重
            return retVal;
        }
        private static void slavewritehreg(UInt16 address, UInt16 value)
        {
            // Writes the address and value to the console and stores nothing.
            Console.WriteLine("MoudbusSlave Wirte adder:" + address.ToString() + " value:" + value.ToString());
        }
        private void setCoilsRegisterFunc(UInt16 startaddr, UInt16 nreg)
        {
            MySlaveReadCoilsRegister = new SlaveReadCoilsRegister(slavereadcreg);
            MySlaveWriteCoilsRegister = new SlaveWriteCoilsRegister(slavewritecreg);
            fnLibModbusSlaveCoilsRegister(hModbusHandle, MySlaveReadCoilsRegister, MySlaveWriteCoilsRegister, startaddr, nreg);
        }
        /// <summary>
        /// Every coil reads as 0.
        /// </summary>
        private static UInt16 slavereadcreg(UInt16 address)
        {
            return 0;
        }
        /// <summary>
        /// Coil writes are accepted and discarded.
        /// </summary>
        private static void slavewritecreg(UInt16 address, UInt16 value)
        {

        }







    }
}
