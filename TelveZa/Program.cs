/*
 * Sets up visual styles, runs Startup to bring up paths, logging, compound calibrations, the TCP
 * and Modbus servers, raw data clean-up and FID acquisition, then runs the main window on this
 * single-threaded-apartment thread.
 */
using System;
using System.Windows.Forms;
using LogOperate;
using SpaceM;

namespace TelveZa
{
    public static class Program
    {
        /// <summary>
        /// 应用程序的主入口点
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Startup();
            Application.Run(new FromMain());
        }

        /// <summary>
        /// Folders, logging, settings, the DCS link, disk clean-up and FID acquisition, in that
        /// order: each step reads what the one before it set.
        /// </summary>
        public static void Startup()
        {
            Config.Instance.ReadPath();
            LogInit.Instance.path = GlobalJALVEDOR.FolderLog;
            LogInit.Instance.Init();
            VOCEntityConfig.Instance.vocinit();
            VOCEntityConfig.Instance.SetAutoAdjust();
            // Compound expressions are read from CompoundExpression.ini in the FolderConfHist
            // folder.
            VOCEntityConfig.Instance.readcpdexp(GlobalJALVEDOR.FolderConfHist + @"\CompoundExpression.ini");
            Config.Instance.ReadAxisRange();
            GlobalJALVEDOR.tcpservice.tcpStart(GlobalJALVEDOR.hostadd, GlobalJALVEDOR.tcpport);
            GlobalJALVEDOR.tcpmodbus.tcpStart(GlobalJALVEDOR.hostadd, GlobalJALVEDOR.modbusport);
            // Clean-up covers the 样气 folder that EndRun writes raw files into, using SpaceSize and
            // SpaceTimes.
            new SpaceThread(GlobalJALVEDOR.HistDataPath + "\\样气\\", GlobalJALVEDOR.SpaceSize, GlobalJALVEDOR.SpaceTimes).SpaceStart();
            FIDSerialPort.Instance.ReadConfig();
            // When acquisition is unchecked, Start is skipped; the main window's timer reads
            // points only while the port is open.
            if (FIDSerialPort.Instance.Checked)
            {
                FIDSerialPort.Instance.Start();
            }
        }
    }
}
