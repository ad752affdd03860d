/*
 * Runs a Modbus slave through LibModbus, with the handle coming from the parameterless
 * fnLibModbusSlaveInit call in the constructor. CModbusSlaveInit registers holding register and
 * coil callbacks for the given ranges; the two setters are public, so either range can also be
 * registered on its own. Every read callback answers 0, and every write callback discards its
 * value. The handle is closed by CModbusSlaveClose, or otherwise by the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace JalroDex
{
    public class TCPSlave
    {
        //Modbus的Slave端功能函数
        #region "JalroDex"

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 SlaveReadHoldingRegister(UInt16 address);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SlaveWriteHoldingRegister(UInt16 address, UInt16 value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 SlaveReadCoilsRegister(UInt16 address);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SlaveWriteCoilsRegister(UInt16 address, UInt16 value);

        [DllImport("LibModbus.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 fnLibModbusSlaveInit();  //外部调用的C++函数
        [DllImport("LibModbus.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void fnLibModbusSlaveHoldingRegister(UInt32 handle, SlaveReadHoldingRegister callslavereadholdingreg, SlaveWriteHoldingRegister callslavewriteholdingreg, UInt16 startAddr, UInt16 NReg);
        [DllImport("LibModbus.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void fnLibModbusSlaveCoilsRegister(UInt32 handle, SlaveReadCoilsRegister callslavereadcoilsreg, SlaveWriteCoilsRegister callslavewritecoilsreg, UInt16 startAddr, UInt16 NReg);
        //LibModbus的关闭Slave端口功能函数
        [DllImport("LibModbus.dll")]
        private static extern UInt32 fnLibModbusSlaveClose(uint handle);


        /// <summary>
        /// Held in fields so the delegates are not collected while native code still holds pointers
        /// to them.
        /// </summary>
        private SlaveReadHoldingRegister MySlaveReadHoldingRegister;
        private SlaveWriteHoldingRegister MySlaveWriteHoldingRegister;
        private SlaveReadCoilsRegister MySlaveReadCoilsRegister ;
        private SlaveWriteCoilsRegister MySlaveWriteCoilsRegister;
        #endregion
        private UInt32 hModbusHandle;

        
        /// <summary>
        /// Initialization happens here, so the handle exists before any callbacks are registered.
        /// </summary>
        public TCPSlave()
        {
            hModbusHandle = fnLibModbusSlaveInit();
        }
        /// <summary>
        /// Closes the handle unless CModbusSlaveClose already did.
        /// </summary>
        ~TCPSlave()
        {
            try
            {
             // Any exception is swallowed, since throwing from a finalizer would end the process.
             fnLibModbusSlaveClose(hModbusHandle);
            }
            catch
            {
                
            }
        }
        
        /// <summary>
        /// Returns the native close result, or 0 if the call threw; the finalizer then leaves the
        /// handle alone.
        /// </summary>
        public UInt32 CModbusSlaveClose()
        {
            UInt32 flag = 0;
            try
            {
                flag = fnLibModbusSlaveClose(hModbusHandle);
                GC.SuppressFinalize(this);
            }
            catch
            {
                
            }
            return flag;   
        }

        /// <summary>
        /// Registers holding registers first and coils second, each as a start address and a count
        /// on the shared handle.
        /// </summary>
        public void CModbusSlaveInit(UInt16 hstartaddr, UInt16 hnreg, UInt16 cstartaddr, UInt16 cnreg)
        {
            setHoldingRegisterFunc(hstartaddr, hnreg);
            setCoilsRegisterFunc(cstartaddr, cnreg);
           
        }
        

        public void setHoldingRegisterFunc(UInt16 startaddr, UInt16 nreg)
        {
            MySlaveReadHoldingRegister = new SlaveReadHoldingRegister(slavereadhreg);
            MySlaveWriteHoldingRegister = new SlaveWriteHoldingRegister(slavewritehreg);
            // Calling this again replaces the delegates stored in the fields along with the native
            // registration.
            fnLibModbusSlaveHoldingRegister(hModbusHandle, MySlaveReadHoldingRegister, MySlaveWriteHoldingRegister, startaddr, nreg);
        }

        /// <summary>
        /// Every holding register reads as 0, whatever the address.
        /// </summary>
        private static UInt16 slavereadhreg(UInt16 address)
        {
            UInt16 retVal = 0;
            address--;//慎重
            return retVal;
        }
        /// <summary>
        /// Holding register writes are accepted and dropped.
        /// </summary>
        private static void slavewritehreg(UInt16 address, UInt16 value)
        {
             
        }

        public void setCoilsRegisterFunc(UInt16 startaddr, UInt16 nreg)
        {
            MySlaveReadCoilsRegister = new SlaveReadCoilsRegister(slavereadcreg);
            MySlaveWriteCoilsRegister = new SlaveWriteCoilsRegister(slavewritecreg);
            // Same pattern as the holding register setup, but for the coil range.
            fnLibModbusSlaveCoilsRegister(hModbusHandle, MySlaveReadCoilsRegister, MySlaveWriteCoilsRegister, startaddr, nreg);
        }
        /// <summary>
        /// Every coil reads as 0.
        /// </summary>
        private static UInt16 slavereadcreg(UInt16 address)
        {
            return 0;
        }
        private static void slavewritecreg(UInt16 address, UInt16 value)
        {
        }
      

    }
}
