using System;

namespace Examples
{
    /// <summary>
    /// One short example for each library the program itself does not run:
    ///   Examples.exe wtcurve          LorvaDex: the temperature curve control in a window
    ///   Examples.exe peaks FILE       ZalriRa: AlgorithmProcess over a raw data file
    ///   Examples.exe sqlite FOLDER    SQLiteOperate: batch insert, queries, backup, clear
    ///   Examples.exe modbus           JalroDex: masters and slaves on 127.0.0.1 and a socat pair
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string cmd = args.Length > 0 ? args[0] : "";
            string arg = args.Length > 1 ? args[1] : "";
            switch (cmd)
            {
                case "wtcurve":
                    WtcurveExample.Run();
                    return 0;
                case "peaks":
                    return PeaksExample.Run(arg);
                case "sqlite":
                    return SqliteExample.Run(arg);
                case "modbus":
                    return ModbusExample.Run();
                default:
                    Console.WriteLine("usage: Examples.exe wtcurve | peaks FILE | sqlite FOLDER | modbus");
                    return 2;
            }
        }
    }
}
