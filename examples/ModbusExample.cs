using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JalroDex;
using ModbusLib;

namespace Examples
{
    /// <summary>
    /// JalroDex on the LibModbus stand-in: TCPMaster reads register 1 from the program's own
    /// ModbusLib TcpSlave and writes a holding register to JalroDex's TCPSlave, both on 127.0.0.1;
    /// RTUMaster writes a holding register to RTUSlave across a socat pair (serial ports 1 and 2,
    /// /tmp/gcmodbus-com1 and -com2 unless LIBMODBUS_SERIAL says otherwise), whose callback prints it.
    /// </summary>
    static class ModbusExample
    {
        public static int Run()
        {
            Globaldata.ValueState = 1234;
            TcpSlave tcpslave = new TcpSlave();
            tcpslave.tcpStart("127.0.0.1", 15021);
            TCPMaster master = new TCPMaster();
            ushort[] buf = new ushort[1];
            int n = master.ReadHoldingReg(1, 1, "127.0.0.1", 15021, ref buf);
            Console.WriteLine("TCPMaster read register 1 from TcpSlave: {0} (returned {1})", buf[0], n);
            tcpslave.Stop();

            TCPSlave slave = new TCPSlave();
            slave.CModbusSlaveInit(0, 100, 0, 100);
            ushort port = ushort.Parse(Environment.GetEnvironmentVariable("LIBMODBUS_SLAVE_PORT") ?? "1502");
            Console.WriteLine("TCPMaster wrote register 5 = 321 to TCPSlave: returned {0}", master.WriteHoldingReg(5, 321, "127.0.0.1", port));
            slave.CModbusSlaveClose();

            string pattern = Environment.GetEnvironmentVariable("LIBMODBUS_SERIAL") ?? "/tmp/gcmodbus-com%d";
            string com1 = pattern.Replace("%d", "1"), com2 = pattern.Replace("%d", "2");
            // links left by an earlier run (Kill gives socat no time to remove them) go first
            File.Delete(com1);
            File.Delete(com2);
            Process socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", com1, com2)) { UseShellExecute = false });
            try
            {
                for (int i = 0; i < 50 && !File.Exists(com2); i++) Thread.Sleep(100);
                RTUSlave rtuslave = new RTUSlave(2, 9600);
                rtuslave.CModbusSlave485Init(0, 100, 0, 100);
                RTUMaster rtumaster = new RTUMaster(1, 9600, 0, 1000);
                rtumaster.ModbusOpen();
                // the slave replies before its callback prints: its line is caught and waited for
                TextWriter console = Console.Out;
                StringWriter callback = new StringWriter();
                Console.SetOut(callback);
                int written = rtumaster.WriteHoldingReg(1, 5, 777);
                for (int i = 0; i < 20 && !callback.ToString().Contains("value:777"); i++) Thread.Sleep(100);
                Console.SetOut(console);
                Console.WriteLine("RTUMaster wrote register 5 = 777 to RTUSlave: returned {0}", written);
                Console.Write(callback);
                rtumaster.ModbusClose();
                GC.KeepAlive(rtuslave);
            }
            finally
            {
                socat.Kill();
            }
            return 0;
        }
    }
}
