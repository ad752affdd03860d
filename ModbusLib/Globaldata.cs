/*
 * Holds the process-wide TcpData and the status word that TCP register reads return.
 */
using System;

namespace ModbusLib
{
    public static class Globaldata
    {
        public static TcpData tcpGlobaldata=new TcpData();
        public static UInt16 ValueState=0;
    }
}
