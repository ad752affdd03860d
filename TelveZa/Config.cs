/*
 * A single shared Config, created on first use of Instance, sets up the program's folders and
 * saves and restores chart axis ranges. ReadPath moves the process's current directory to the
 * parent of the program folder, stores the derived folder paths in GlobalJALVEDOR and creates the
 * folder tree under them. SaveAxisRange writes the real-time and history axis limits and auto
 * flags from GlobalJALVEDOR to CKAxisRange.config beside the executable, and ReadAxisRange reads
 * them back into the same fields. ReadsysPath reads one INI key through JALVEDORIni. The classes
 * share state only through GlobalJALVEDOR's static fields.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;

namespace TelveZa
{
    public class Config
    {
        private static Config _instance;
        /// <summary>
        /// 得到Config实例对象
        /// </summary>
        public static Config Instance
        {
            get
            {
                // Creation is lazy: nothing is built until the first access, and later accesses
                // return the same object.
                if (_instance == null)
                {
                    _instance = new Config();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The constructor is public, so callers can also build separate instances that Instance
        /// does not return.
        /// </summary>
        public Config()
        {
        }
        public void SavePath()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        
        }

        private string ReadsysPath()
        {
            try
            {
                // BaseDirectory ends with a separator, so the file name is appended directly.
                string configPath = string.Format("{0}CKVsys.ini", AppDomain.CurrentDomain.BaseDirectory);
                // Init creates an empty CKVsys.ini if none exists, so a missing file yields the
                // reader's default value rather than an exception.
                JALVEDORIni inicfg = new JALVEDORIni();
                inicfg.Init(configPath);
                return inicfg.ReadValue("sysinfo", "path");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                // Null is returned only when an exception escapes to this catch. ReadValue catches
                // its own failures and returns a single space instead.
                return null;
            }
        }

        /// <summary>
        /// Changes the process's current directory to the parent of the program folder; relative
        /// paths elsewhere resolve from there.
        /// </summary>
        public bool ReadPath()
        {
            //获取根目录
            string rootpath = AppDomain.CurrentDomain.BaseDirectory;
            // With a base directory such as D:\Tools\Prog\, this sets the current directory to
            // D:\Tools; because the separator is doubled, the ".." is resolved either way.
            Directory.SetCurrentDirectory(rootpath + "\\..");
            // Re-reading the current directory gives the normalised parent path without a trailing
            // separator, which is why every format below adds its own backslash.
            rootpath = Directory.GetCurrentDirectory();
            //GC_DataPro下
            GlobalJALVEDOR.FolderConfHist = string.Format("{0}\\GC_Config\\GC_DataPro", rootpath);
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist);

            //GC_CfgBak下
            GlobalJALVEDOR.SysConfPath = string.Format("{0}\\GC_Config\\GC_CfgBak\\GC_DataPro", rootpath);
            Utility.CreateFloder(GlobalJALVEDOR.SysConfPath);
            //GC_Set下
            GlobalJALVEDOR.filecy = string.Format("{0}\\GC_Config\\GC_Set\\运行表", rootpath);
            // The three run-table fields are set to the same folder.
            GlobalJALVEDOR.filezer = string.Format("{0}\\GC_Config\\GC_Set\\运行表", rootpath);
            GlobalJALVEDOR.filebq = string.Format("{0}\\GC_Config\\GC_Set\\运行表", rootpath);
            //GC_User下
            string path = VOCEntityConfig.Instance.ReadUser(string.Format("{0}\\GC_Config\\GC_PATH.ini", rootpath));
            // An empty or null result from the GC_PATH.ini lookup falls back to a GC_User folder
            // under the root. The log and data folders below follow whichever path was chosen.
            if (String.IsNullOrEmpty(path))
            {
                path = String.Format(@"{0}\GC_User", rootpath);

            }

            //GC_LOG下
            GlobalJALVEDOR.FolderLog = string.Format("{0}\\操作日志", path);
            Utility.CreateFloder(GlobalJALVEDOR.FolderLog);

            //GC_ResultDat下
            GlobalJALVEDOR.HistDataPath = string.Format("{0}\\原始数据", path);
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath);
            // Raw data and results are kept in separate folders under the same user path.
            GlobalJALVEDOR.DataBasePath = string.Format("{0}\\ResultData", path);
            Utility.CreateFloder(GlobalJALVEDOR.DataBasePath);

            //GC_Data_Hist下
            ////近端
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\近端\\内校");
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\近端\\校标");
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\近端\\校零");
            /////远端
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\远端\\内校");
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\远端\\校标");
            Utility.CreateFloder(GlobalJALVEDOR.FolderConfHist + "\\远端\\校零");
            ////远端
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath + "\\远端\\标气");
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath + "\\远端\\零气");
            /////近端
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath + "\\近端\\标气");
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath + "\\近端\\零气");
            //样气
            Utility.CreateFloder(GlobalJALVEDOR.HistDataPath + "\\样气");
            // No step here is wrapped in a try, so a failing directory call propagates to the
            // caller. When the method does return, it returns true.
            return true;
        }

        /// <summary>
        /// Writes the root, VOCAnalyzer, AxisRange nesting that ReadAxisRange walks; each run
        /// overwrites the whole file.
        /// </summary>
        public void SaveAxisRange()
        {
            try
            {
                string rootpath = AppDomain.CurrentDomain.BaseDirectory;
                String configPath = string.Format("{0}CKAxisRange.config", rootpath);
                //声明Xml文档对象
                XmlDocument xmldoc = new XmlDocument();

                //创建根节点
                XmlElement root = xmldoc.CreateElement("WuHanJalvoRia");
                // The root element is the document's only top-level node, which keeps the
                // ChildNodes[0] lookups below pointing at it.
                xmldoc.AppendChild(root);


                root = xmldoc.CreateElement("VOCAnalyzer");
                // ChildNodes[0] is the root just appended, since the document has no declaration
                // node.
                xmldoc.ChildNodes[0].AppendChild(root);


                root = xmldoc.CreateElement("AxisRange");
                // ChildNodes[0].ChildNodes[0] is the VOCAnalyzer element. After this line, root
                // refers to AxisRange, so every value element below goes under AxisRange.
                xmldoc.ChildNodes[0].ChildNodes[0].AppendChild(root);

                //XML具体的信息

                //实时坐标X
                XmlElement element1 = xmldoc.CreateElement("RealXMin");
                // Doubles are written with four decimals in the current culture, and ReadAxisRange
                // parses them in the same culture.
                element1.InnerText = GlobalJALVEDOR.RealXMin.ToString("0.0000");
                root.AppendChild(element1);

                element1 = xmldoc.CreateElement("RealXMax");
                element1.InnerText = GlobalJALVEDOR.RealXMax.ToString("0.0000");
                root.AppendChild(element1);

                //实时坐标Y
                element1 = xmldoc.CreateElement("RealYMin");
                element1.InnerText = GlobalJALVEDOR.RealYMin.ToString("0.0000");
                root.AppendChild(element1);

                element1 = xmldoc.CreateElement("RealYMax");
                element1.InnerText = GlobalJALVEDOR.RealYMax.ToString("0.0000");
                root.AppendChild(element1);
                
                element1 = xmldoc.CreateElement("RealXYAuto");
                // bool.ToString writes "True" or "False", both of which bool.Parse in
                // ReadAxisRange accepts.
                element1.InnerText =GlobalJALVEDOR.RealXYAuto.ToString();
                root.AppendChild(element1);

           //历史坐标
                element1 = xmldoc.CreateElement("HistXMax");
                // The history maximum is written before its minimum. The reader matches elements
                // by name, so this order has no effect.
                element1.InnerText = GlobalJALVEDOR.HistXMax.ToString("0.0000");
                root.AppendChild(element1);

                element1 = xmldoc.CreateElement("HistXMin");
                element1.InnerText = GlobalJALVEDOR.HistXMin.ToString("0.0000");
                root.AppendChild(element1);

                element1 = xmldoc.CreateElement("HistYMax");
                element1.InnerText = GlobalJALVEDOR.HistYMax.ToString("0.0000");
                root.AppendChild(element1);
  
                element1 = xmldoc.CreateElement("HistYMin");
                element1.InnerText = GlobalJALVEDOR.HistYMin.ToString("0.0000");
                root.AppendChild(element1);

                element1 = xmldoc.CreateElement("HistXYAuto");
                element1.InnerText =GlobalJALVEDOR.HistXYAuto.ToString();
                root.AppendChild(element1);

                // Save replaces the whole file, so only the values written in this call remain in
                // it.
                xmldoc.Save(configPath);
                xmldoc = null;
            }
            catch (Exception ex)
            {
                // A failure is only traced. The caller gets no signal, and the global values stay
                // as they were.
                Trace.WriteLine(ex);
            }
        }

        public void ReadAxisRange()
        {
            String configPath = string.Format("{0}CKAxisRange.config", AppDomain.CurrentDomain.BaseDirectory);
            // Without the file, every global axis value keeps whatever it already held.
            if (File.Exists(configPath))
            {
                XmlReader reader = null;
                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Skipping comments also keeps comment nodes out of AxisRange's children,
                    // where the cast to XmlElement would otherwise throw.
                    settings.IgnoreComments = true;//忽略文档里面的注释
                    reader = XmlReader.Create(configPath, settings);
                    xmldoc.Load(reader);//加载Xml文件
                    // A missing node gives null here and throws; the catch is reached with
                    // whatever values were already set.
                    XmlNode root = xmldoc.SelectSingleNode("WuHanJalvoRia");
                    root = root.SelectSingleNode("VOCAnalyzer");
                    root = root.SelectSingleNode("AxisRange");
                    XmlNodeList xnl = root.ChildNodes;
                    // The order of elements does not matter, and unknown names are skipped.
                    foreach (XmlNode nxn in xnl)
                    {
                        //转换
                        XmlElement xe = (XmlElement)nxn;
                        // Element names are matched case-sensitively. An element named, for
                        // example, realxmin falls through every branch and is ignored.
                        if (xe.Name == "RealXMin")
                        {
                            // Values are applied one element at a time. A malformed number throws
                            // here, leaving earlier elements applied and later ones unread.
                            GlobalJALVEDOR.RealXMin = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "RealXMax")
                        {
                            GlobalJALVEDOR.RealXMax = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "RealYMin")
                        {
                            GlobalJALVEDOR.RealYMin = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "RealYMax")
                        {
                            GlobalJALVEDOR.RealYMax = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "HistXMax")
                        {
                            GlobalJALVEDOR.HistXMax = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "HistXMin")
                        {
                            GlobalJALVEDOR.HistXMin = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "HistYMin")
                        {
                            GlobalJALVEDOR.HistYMin = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "HistYMax")
                        {
                            GlobalJALVEDOR.HistYMax = double.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "RealXYAuto")
                        {
                            // bool.Parse accepts True or False in any letter case, with
                            // surrounding whitespace. Any other text throws and ends the loop,
                            // just as a malformed number does.
                            GlobalJALVEDOR.RealXYAuto =bool.Parse(xe.InnerText);
                        }
                        else if (xe.Name == "HistXYAuto")
                        {
                            GlobalJALVEDOR.HistXYAuto = bool.Parse(xe.InnerText);
                        }
                  
                    }
                    // On the success path the reader is closed here; the catch block closes it
                    // when parsing fails.
                    reader.Close();
                    xmldoc = null;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    // A parse error skips the Close above, so the reader is closed here.
                    if (reader != null)
                        reader.Close();
                }
            }
        }
    }

}
