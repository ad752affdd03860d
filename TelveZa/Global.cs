/*
 * Static fields and properties hold settings and state for the whole program, so every caller sees
 * the same values. They cover the configured compound list with its levels, compound expressions,
 * section points, folder paths, chart bounds, communication ports, alarm limits and
 * automatic-adjustment parameters. Each list property returns the same backing instance every
 * time, so callers change shared data by editing those lists in place. Fields start with the
 * values shown here.
 */
using ZalriRa;
using System.Collections.Generic;
using System;

namespace TelveZa
{
    public static class GlobalJALVEDOR
    {
        public enum AdjustType
        {
            /// <summary>
            /// The explicit values 0 to 2 fix the integers these members convert to; adjustType
            /// below starts as AT_Yang.
            /// </summary>
            AT_Zero = 0,//调零
            AT_Biao = 1,//标气
            AT_Yang = 2,//样气
        };

        /// <summary>
        /// PcVersion 的取值：0 为桌面版；WindowsCE 版不弹出 MessageBox
        /// </summary>
        public enum Version
        {
            Desktop = 0,
            WindowsCE = 1,
        };

        /// <summary>
        /// VOCEntity.AdjustType 的标定曲线类型
        /// </summary>
        public enum AdjsutFunctionType
        {
            /// <summary>
            /// The explicit values 2 and 3 fix the integers these members convert to. A
            /// default-initialized value of this type is 0, which matches neither member.
            /// </summary>
            AFT_Linear = 2,//线性
            AFT_Segment = 3,//分段
        };


        //系统参数
        public static JALVEDORIni sysint = new JALVEDORIni();

        #region gcs文件下的参数
        public static string OUnit;

        //定性化合物算法参数
        private static List<VOCEntity> voclist = new List<VOCEntity>();
        /// <summary>
        /// Always returns the one static list. FromAdjustAdd pairs its entries with its own
        /// EntityList by index, so reordering this list between loading and confirming that dialog
        /// misaligns them.
        /// </summary>
        public static List<VOCEntity> vocparamlist
        {
            get
            {
                return GlobalJALVEDOR.voclist;
            }
        }
        //系统状态
        public static bool PcIsWork=false;
        //定量化合物计算表达式
        private static List<CompoundExpression> cpdexplist = new List<CompoundExpression>();

        /// <summary>
        /// Same pattern: always the same backing list, edited in place by callers.
        /// </summary>
        public static List<CompoundExpression> cpdExpressions
        {
            get
            {
                return GlobalJALVEDOR.cpdexplist;
            }
        }
        //中间调的
        public static AutoAdjustValue nmhcsavevale = new AutoAdjustValue();
        //调零点对
        private static List<AdjustSectionPoint> adjustSP = new List<AdjustSectionPoint>();

        /// <summary>
        /// Same pattern as the two lists above.
        /// </summary>
        public static List<AdjustSectionPoint> adjustsplist
        {
            get
            {
                return GlobalJALVEDOR.adjustSP;
            }
        }
        #endregion

        public static List<double[]> GlobalrawData = new List<double[]>();

        //路径
        public static string HistDataPath = "";       //曲线历史数据目录
        public static string historyfile;//历史文件名称
        public static string DllConfPath = "";        //动态链接库配置目录
        public static string FolderConfHist = "";     //缓存配置目录
        public static string EccConfPath = "";        //ECC参数配置路径
        public static string SysConfPath = "";        //系统对话框配置路径
        public static string FolderLog = "";          //日志目录
        public static string DataBasePath = "";       //数据库路径

        //画图算法
        public static bool IsReckon = false;        //判定是否已经计算了
        public static MedFilter filter = new MedFilter(5);
        public static VOCAlgorithm vocAlgorithm = new VOCAlgorithm();
        public static AlgorithmProcess vocAlgorithmProcess = new AlgorithmProcess();

        /// <summary>
        /// Real* and Hist* are two separate sets with the same starting bounds (X from 0 to 2.5, Y
        /// from 0 to 100, auto flag true), so changing one set leaves the other as it is.
        /// </summary>
        public static double RealXMin = 0;
        public static double RealXMax = 2.5;
        public static double RealYMin = 0;
        public static double RealYMax = 100;
        public static bool RealXYAuto = true;

        public static double HistXMin = 0;
        public static double HistXMax = 2.5;
        public static double HistYMin = 0;
        public static double HistYMax = 100;
        public static bool HistXYAuto = true;

        //PC状态
        public static int PcVersion = 0;

       
        public static FileTime dataFtime = new FileTime();

         //调试模式
        public static int debugtime = 0;
        public static int debugwork = 1;
        //发送消息端口
        public static string hostadd = "192.168.10.217";
        public static int tcpport = 12345;
        /// <summary>
        /// 502 is the standard Modbus TCP port. serialname stays null until assigned.
        /// </summary>
        public static int modbusport = 502;
        public static string serialname = null;
        public static int serialbaudrate = 9600;
        public static int serialtimeout = 1000;

        //通讯变量
        public static ModbusLib.TcpService tcpservice = new ModbusLib.TcpService();
        public static ModbusLib.TcpSlave tcpmodbus = new ModbusLib.TcpSlave();
        /*
         * 报警参数
         */
        public static double NoiseValueMax = 0;
        public static double NoiseValueMin = 100;
        public static string FidUnix = "mV";

        private static List<double> valuelist = new List<double>();
        /// <summary>
        /// 液晶画图数据队列
        /// </summary>
        public static List<double> valueparamlist
        {
            get
            {
                // The lock is held only while the reference is returned. Callers that iterate or
                // change the list must lock on it themselves to exclude each other.
                lock (valuelist)//上锁
                {
                    return GlobalJALVEDOR.valuelist;
                }
            }



        }


        #region 问题查询结果成分显示
        public static bool updatactrlltem = false;
        public static List<IngredientCong> IngredientList = new List<IngredientCong>();
        #endregion

        private static int coefficient = 1;
        /// <summary>
        /// Wraps the private field, which starts at 1.
        /// </summary>
        public static int Coefficient { get => coefficient; set => coefficient = value; }
        public static int Index { get; set; }

        public static List<AdjustASEx> adjustasEx = new List<AdjustASEx>();
        public static bool debugdata = true;
        public static bool Fiddata = true;
        /// <summary>
        /// filecy, filezer and filebq start as the same folder under the application base
        /// directory; the matching name fields stay null until assigned.
        /// </summary>
        public static string filecy = AppDomain.CurrentDomain.BaseDirectory + "运行表";
        public static string cyname = null;
        public static string filezer = AppDomain.CurrentDomain.BaseDirectory + "运行表";
        public static string zeroName = null;
        public static string filebq = AppDomain.CurrentDomain.BaseDirectory + "运行表";
        public static string bqname = null;
        public static int dieqi = 3;
        public static int pinjun = 3;
        public static int nongdu = 20;
        /// <summary>
        /// The four bounds all start at 0.
        /// </summary>
        public static double Kmin = 0;
        public static double Bmin = 0;
        public static double Kmax = 0;
        public static double Bmax = 0;
        public static List<AutoAdjustlistdata> Adjustlistdata = new List<AutoAdjustlistdata>();
        public static bool IsAutoAdjust = false;
        public static int Systemtype = 0;
        public static AdjustType adjustType = AdjustType.AT_Yang;
        public static int FarNear = 0;
        public static List<AutoAdjustTwo> adjustTwo = new List<AutoAdjustTwo>();
        public static int SpaceSize = 500;
        public static int SpaceTimes = 3;
        public static int RSDint = 3;
        public static int MethodType = 1;
        public static int AutoTimes = 30;
        public static int TimeCount = 0;
        public static List<AutoAdjustValue> autoVlue = new List<AutoAdjustValue>();
        public static List<AutoAdjustValue> saveautoVlue = new List<AutoAdjustValue>();
        public static int unitType = 0;
    }

    /// <summary>
    /// A plain holder of an id and a name, built through the parameterless constructor and its
    /// setters.
    /// </summary>
    public class IngredientCong
    {
        public int id { get; set; }
        public string name { get; set; }

        public IngredientCong()
        {
        }
    }
}
