/*
 * Loads and saves a set of GlobalJALVEDOR settings as the XML file ExteCfg.config in
 * GlobalJALVEDOR.FolderConfHist. Save builds a VALDADOR/Cfg tree holding one PARAMETER element of
 * named values, one NMHCcfgSave element and one AutoMessage element per entry of saveautoVlue;
 * read walks the same tree and writes each recognised value back into GlobalJALVEDOR. Both use
 * current-culture number formatting, so a file reads back as written under the same culture.
 * Failures in either method are traced and, except on Windows CE, reported in a message box.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace TelveZa
{
    /// <summary>
    /// 外部参数配置
    /// </summary>
    public class ExteConfig
    {
        /// <summary>
        /// 单例模式
        /// </summary>
        private static ExteConfig instance;
        /// <summary>
        /// Created on first access, with no locking; the constructor is public too, so other
        /// instances can exist, but the class has no instance fields and every instance works on
        /// the same GlobalJALVEDOR state.
        /// </summary>
        public static ExteConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ExteConfig();
                }
                return instance;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExteConfig()
        { }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        public void read()
        {
            // Declared outside the try so the catch block can close it.
            XmlReader reader = null;
            try
            {
                string fileName = string.Format("{0}\\ExteCfg.config", GlobalJALVEDOR.FolderConfHist);
                // With no file present nothing changes and all GlobalJALVEDOR values keep their
                // existing values.
                if (File.Exists(fileName))
                {

                    XmlDocument xmlDoc = new XmlDocument();
                    XmlReaderSettings set = new XmlReaderSettings();
                    set.IgnoreComments = true;//忽略文档里面的注释
                    // 加载指定的xml文件
                    reader = XmlReader.Create(fileName, set);
                    // With IgnoreComments set, XML comments are not loaded, so the XmlElement
                    // casts below meet elements only; any other node type there throws
                    // InvalidCastException, which the catch reports.
                    xmlDoc.Load(reader);
                    // The layout expected is VALDADOR/Cfg with PARAMETER, NMHCcfgSave and any
                    // number of AutoMessage children; it matches what Save writes.
                    XmlNode xn = xmlDoc.SelectSingleNode("VALDADOR");
                    // If VALDADOR or Cfg is missing, SelectSingleNode returns null and this call
                    // or the next throws NullReferenceException, which the catch reports.
                    xn = xn.SelectSingleNode("Cfg");
                    XmlNodeList xnl = xn.ChildNodes;
                    // Children are handled by name, so PARAMETER, NMHCcfgSave and AutoMessage may
                    // come in any order; a repeated PARAMETER overwrites the values set by the
                    // earlier one.
                    foreach (XmlNode x in xnl)
                    {
                        XmlElement xe = (XmlElement)x;

                        if (xe.Name == "PARAMETER")
                        {
                            XmlNodeList elmList = xe.ChildNodes;
                            foreach (XmlNode c in elmList)
                            {
                                XmlElement ce = (XmlElement)c;
                                // Unknown names are skipped, and a missing element leaves its
                                // setting unchanged. Convert.ToBoolean ignores case, so the "True"
                                // and "False" written by Save read back. Text that is not a number
                                // in a numeric field throws FormatException and stops the load
                                // midway, keeping the values already set.
                                if (ce.Name == "DEBUG")
                                    GlobalJALVEDOR.debugdata = Convert.ToBoolean(ce.InnerText);
                                else if (ce.Name == "fid")
                                    GlobalJALVEDOR.Fiddata = Convert.ToBoolean(ce.InnerText);
                                else if (ce.Name == "file1")
                                    GlobalJALVEDOR.filecy = ce.InnerText;
                                else if (ce.Name == "file2")
                                    GlobalJALVEDOR.filezer = ce.InnerText;
                                else if (ce.Name == "file3")
                                    GlobalJALVEDOR.filebq = ce.InnerText;
                                else if (ce.Name == "adjust1")
                                    GlobalJALVEDOR.dieqi = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "adjust2")
                                    GlobalJALVEDOR.pinjun = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "adjust3")
                                    GlobalJALVEDOR.nongdu = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "systemtype")
                                    GlobalJALVEDOR.Systemtype = Convert.ToInt32(ce.InnerText); 
                                else if (ce.Name == "spacesize")
                                    GlobalJALVEDOR.SpaceSize = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "spacetimes")
                                    GlobalJALVEDOR.SpaceTimes = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "cyname")
                                    GlobalJALVEDOR.cyname = ce.InnerText;
                                else if (ce.Name == "zeroname")
                                    GlobalJALVEDOR.zeroName = ce.InnerText;
                                else if (ce.Name == "bqname")
                                    GlobalJALVEDOR.bqname = ce.InnerText;
                                else if (ce.Name == "RSD")
                                    GlobalJALVEDOR.RSDint = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "MethodType")
                                    GlobalJALVEDOR.MethodType = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "AutoTimes")
                                    GlobalJALVEDOR.AutoTimes = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "UnitType")
                                    GlobalJALVEDOR.unitType = Convert.ToInt32(ce.InnerText);
                                else if (ce.Name == "Kmax")
                                    GlobalJALVEDOR.Kmax = Convert.ToDouble(ce.InnerText);
                                else if (ce.Name == "Kmin")
                                    GlobalJALVEDOR.Kmin = Convert.ToDouble(ce.InnerText);
                                else if (ce.Name == "Bmax")
                                    GlobalJALVEDOR.Bmax = Convert.ToDouble(ce.InnerText);
                                else if (ce.Name == "Bmin")
                                    GlobalJALVEDOR.Bmin = Convert.ToDouble(ce.InnerText);
            
                            }
                        }
                        else if (xe.Name == "NMHCcfgSave")
                        {
                            XmlNodeList elemList = xe.ChildNodes;
                            foreach (XmlNode cc in elemList)
                            {
                                XmlElement ce = (XmlElement)cc;
                                // "vlue" is the name Save writes, so both methods must change
                                // together.
                                if (ce.Name == "name")
                                    GlobalJALVEDOR.nmhcsavevale.name = ce.InnerText;
                                else if (ce.Name == "vlue")
                                    GlobalJALVEDOR.nmhcsavevale.biaozhun = Convert.ToDouble(ce.InnerText);
                            }
                        }
                        else if (xe.Name == "AutoMessage")
                        {
                            XmlNodeList autolist = xe.ChildNodes;
                            // One new entry per AutoMessage; a missing name or vlue child leaves
                            // that field at its default.
                            AutoAdjustValue autovalue = new AutoAdjustValue();
                            foreach (XmlNode c in autolist)
                            {
                                XmlElement ce = (XmlElement)c;
                                if (ce.Name == "name")
                                    autovalue.name = ce.InnerText;
                                else if (ce.Name == "vlue")
                                    autovalue.biaozhun = Convert.ToDouble(ce.InnerText);
                            }
                            // Entries are appended and the lists are not cleared here, so each
                            // call to read adds the file's entries again.
                            GlobalJALVEDOR.saveautoVlue.Add(autovalue);
                            GlobalJALVEDOR.autoVlue.Add(autovalue);
                        }
                    }
                    // Closed here on success; when the file is absent the reader is never created.
                    reader.Close();
                }

            }
            catch (Exception e)
            {
                // A broken file leaves a mix of loaded and default values, so the user is told.
                // The reader is closed here after an exception.
                System.Diagnostics.Trace.Write(e);
                if (reader != null)
                    reader.Close();
                // On Windows CE the failure is only traced, with no message box.
                if (GlobalJALVEDOR.PcVersion != (int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("读取外部配置失败");
            }
        }
        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void Save()
        {
            try
            {
                // Same path that read uses.
                string fileName = string.Format("{0}\\ExteCfg.config", GlobalJALVEDOR.FolderConfHist);
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("VALDADOR");
                doc.AppendChild(root);
                root = doc.CreateElement("Cfg");
                // doc.ChildNodes[0] is the VALDADOR root, as no XML declaration is added before
                // it.
                doc.ChildNodes[0].AppendChild(root);
                root = doc.CreateElement("PARAMETER");
                // ChildNodes[0].ChildNodes[0] is the Cfg element, so PARAMETER, NMHCcfgSave and
                // every AutoMessage become siblings under Cfg, the level read iterates over.
                doc.ChildNodes[0].ChildNodes[0].AppendChild(root);
                XmlElement CL = doc.CreateElement("DEBUG");
                // bool.ToString gives "True" or "False", which Convert.ToBoolean in read accepts.
                CL.InnerText = GlobalJALVEDOR.debugdata.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("fid");
                CL.InnerText = GlobalJALVEDOR.Fiddata.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("file1");
                CL.InnerText = GlobalJALVEDOR.filecy;
                root.AppendChild(CL);
                CL = doc.CreateElement("file2");
                CL.InnerText = GlobalJALVEDOR.filezer;
                root.AppendChild(CL);
                CL = doc.CreateElement("file3");
                CL.InnerText = GlobalJALVEDOR.filebq;
                root.AppendChild(CL);
                CL = doc.CreateElement("adjust1");
                CL.InnerText = GlobalJALVEDOR.dieqi.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("adjust2");
                CL.InnerText = GlobalJALVEDOR.pinjun.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("adjust3");
                CL.InnerText = GlobalJALVEDOR.nongdu.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("systemtype");
                CL.InnerText = GlobalJALVEDOR.Systemtype.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("spacesize");
                CL.InnerText = GlobalJALVEDOR.SpaceSize.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("spacetimes");
                CL.InnerText = GlobalJALVEDOR.SpaceTimes.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("cyname");
                CL.InnerText = GlobalJALVEDOR.cyname;
                root.AppendChild(CL);
                CL = doc.CreateElement("zeroname");
                CL.InnerText = GlobalJALVEDOR.zeroName;
                root.AppendChild(CL);
                CL = doc.CreateElement("bqname");
                CL.InnerText = GlobalJALVEDOR.bqname;
                root.AppendChild(CL);
                CL = doc.CreateElement("RSD");
                CL.InnerText = GlobalJALVEDOR.RSDint.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("MethodType");
                CL.InnerText = GlobalJALVEDOR.MethodType.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("AutoTimes");
                // AutoTimes is capped only when saving: 12000 is written as 9999, while read
                // accepts any integer.
                CL.InnerText = GlobalJALVEDOR.AutoTimes > 9999 ? "9999" : GlobalJALVEDOR.AutoTimes.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("UnitType");
                CL.InnerText = GlobalJALVEDOR.unitType.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("Kmax");
                // Doubles use the current culture's ToString, so 0.5 is written as 0,5 under a
                // comma-decimal culture; read parses with the current culture.
                CL.InnerText = GlobalJALVEDOR.Kmax.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("Kmin");
                CL.InnerText = GlobalJALVEDOR.Kmin.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("Bmax");
                CL.InnerText = GlobalJALVEDOR.Bmax.ToString();
                root.AppendChild(CL);
                CL = doc.CreateElement("Bmin");
                CL.InnerText = GlobalJALVEDOR.Bmin.ToString();
                root.AppendChild(CL);

                root = doc.CreateElement("NMHCcfgSave");
                doc.ChildNodes[0].ChildNodes[0].AppendChild(root);
                XmlElement CB = doc.CreateElement("name");
                CB.InnerText = GlobalJALVEDOR.nmhcsavevale.name;
                root.AppendChild(CB);
                CB = doc.CreateElement("vlue");
                CB.InnerText = GlobalJALVEDOR.nmhcsavevale.biaozhun.ToString();
                root.AppendChild(CB);

                // Only saveautoVlue is written; autoVlue, which read fills with the same entries,
                // is not saved.
                foreach (var save in GlobalJALVEDOR.saveautoVlue)
                {
                    root = doc.CreateElement("AutoMessage");
                    doc.ChildNodes[0].ChildNodes[0].AppendChild(root);
                    XmlElement AutoM = doc.CreateElement("name");
                    AutoM.InnerText = save.name;
                    root.AppendChild(AutoM);
                    AutoM = doc.CreateElement("vlue");
                    AutoM.InnerText = save.biaozhun.ToString();
                    root.AppendChild(AutoM);
                }
                // doc.Save overwrites the existing file; a failure leaves the old file in place or
                // a partly written one, and the user is told.
                doc.Save(fileName);
            }
            catch (Exception e)
            {
                // A missing FolderConfHist directory makes doc.Save throw, and the exception ends
                // here.
                System.Diagnostics.Trace.Write(e);
                if (GlobalJALVEDOR.PcVersion != (int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("保存外部配置失败");
            }
        }
    }
}
