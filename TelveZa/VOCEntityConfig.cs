/*
 * Loads and saves the instrument's configuration between INI-style files and shared global state.
 * That state covers compound peak windows, calibration coefficients and points, the ingredient
 * list, algorithm and communication settings, secondary auto-adjust coefficients and compound
 * expressions. vocinit sets the start-up order: compounds are read first, then calibration rows
 * are matched by name into that compound list, then ingredients, algorithm settings and ExteConfig
 * are read. Most readers catch exceptions, write them to Trace and, except on WindowsCE, show a
 * message box. sysWrite, ECCWrite and the parameterless WriteAutoAdjust copy the existing file to
 * a timestamped backup before setting keys, and those copies are not guarded by try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using ZalriRa;
using LogOperate;
namespace TelveZa
{
    //标定或校验
    public class VOCEntityConfig
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of that property.
        /// </summary>
        private static VOCEntityConfig instance ;
        /// <summary>
        /// Returns the shared instance; the constructor is public, so other code can still create
        /// separate instances that share the same globals.
        /// </summary>
        public static VOCEntityConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VOCEntityConfig();
                }
                return VOCEntityConfig.instance;
            }
        }

        /// <summary>
        /// Does no loading; vocinit must be called before the globals it fills are used.
        /// </summary>
        public VOCEntityConfig()
        {

        }

       
        //初始化
        public void vocinit()
        {	
            // An empty name selects SpectralDefault.comp; this must run before SetECCVocEntiy,
            // which only applies calibration rows whose name is already in vocparamlist.
            SetVocEntiy("");
            SetECCVocEntiy(GlobalJALVEDOR.EccConfPath);
            // The ingredient list filled here drives the SharedSpace loop at the end of this
            // method.
            SetIngredient(GlobalJALVEDOR.FolderConfHist+@"\" + "Ingredient.ini");
            GlobalComponent.init();
            // CKVsys.ini is read from the application base directory, not from FolderConfHist.
            SetAlgorithm(AppDomain.CurrentDomain.BaseDirectory + "CKVsys.ini");
            ExteConfig.Instance.read();
            // Adds one named SharedSpace.DataType per ingredient without clearing listValue first,
            // so a second vocinit call appends another full set.
            for (int i = 0; i < GlobalJALVEDOR.IngredientList.Count;i++ )
            {
                SharedSpace.DataType dtd = new SharedSpace.DataType();
                dtd.name = GlobalJALVEDOR.IngredientList[i].name;
                SharedSpace.Data.listValue.Add(dtd);
            }
           
        }
		
		//设置各路算法
        private void SetAlgorithm(string filename)
        {
            // One try covers every key, so the first failure stops all later assignments while
            // earlier ones stay set. Failures include a missing key, too few comma fields, a
            // non-number or an integer outside the Int16 range of -32768 to 32767. The only trace
            // of it is the Trace line.
            try
            {
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(filename,"");

                // filter holds five comma-separated integers, e.g. "3,5,7,9,11" gives filter1=3
                // through filter5=11; extra fields are ignored.
                string str = _ini.ReadValue("INFO","filter");
                string[] strs = str.Split(',');
                GlobalComponent.filter1 = Convert.ToInt16(strs[0]);
                GlobalComponent.filter2 = Convert.ToInt16(strs[1]);
                GlobalComponent.filter3 = Convert.ToInt16(strs[2]);
                GlobalComponent.filter4 = Convert.ToInt16(strs[3]);
                GlobalComponent.filter5 = Convert.ToInt16(strs[4]);

                // deriv holds two integers, assigned in order to deriv1 and deriv2.
                str = _ini.ReadValue("INFO", "deriv");
                strs = str.Split(',');
                GlobalComponent.deriv1 = Convert.ToInt16(strs[0]);
                GlobalComponent.deriv2 = Convert.ToInt16(strs[1]);

                str = _ini.ReadValue("INFO", "peak");
                strs = str.Split(',');
                GlobalComponent.peakH = Convert.ToDouble(strs[0]);
                GlobalComponent.peakW = Convert.ToDouble(strs[1]);
                GlobalComponent.peakA = Convert.ToDouble(strs[2]);
                GlobalComponent.peakX = Convert.ToDouble(strs[3]);

                str = _ini.ReadValue("INFO", "slicing");
                GlobalComponent.peakslicing=Convert.ToInt16(str);


                // time holds a start and an end value, e.g. "0.5,12" sets timeStart=0.5 and
                // timeEnd=12.
                str = _ini.ReadValue("INFO", "time");
                strs = str.Split(',');
                GlobalComponent.timeStart = Convert.ToDouble(strs[0]);
                GlobalComponent.timeEnd = Convert.ToDouble(strs[1]);

                str = _ini.ReadValue("INFO", "peakwindow");
                GlobalComponent.peakwindow = Convert.ToInt16(str);

                // The COM section sets the serial port name, baud rate and timeout.
                str = _ini.ReadValue("COM", "name");
                GlobalJALVEDOR.serialname = str;

                str = _ini.ReadValue("COM", "baudrate");
                GlobalJALVEDOR.serialbaudrate = Convert.ToInt16(str);

                str = _ini.ReadValue("COM", "timeout");
                GlobalJALVEDOR.serialtimeout = Convert.ToInt16(str);

                // The socket section sets the host address and two ports, each parsed as Int16.
                str = _ini.ReadValue("socket", "ip");
                GlobalJALVEDOR.hostadd =str;

                str = _ini.ReadValue("socket", "tcpport");
                GlobalJALVEDOR.tcpport = Convert.ToInt16(str);

                str = _ini.ReadValue("socket", "modbusport");
                GlobalJALVEDOR.modbusport = Convert.ToInt16(str);
                
            }
            catch (Exception ex)
            {               
                Trace.WriteLine(ex);
            }

        }

        //读取绘制配置参数
        public void SetVocEntiy(string filename)
        {
            // An empty or null filename falls back to SpectralDefault.comp under FolderConfHist.
            string vocflname = "";
            if(string.IsNullOrEmpty(filename))
            {
                vocflname = GlobalJALVEDOR.FolderConfHist+@"\" + "SpectralDefault.comp";
            }
            else
            {
                 vocflname=filename;
            }
            // Cleared before the try, so a failure partway leaves only the entities parsed before
            // the bad section.
            GlobalJALVEDOR.vocparamlist.Clear();
            try
            {
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(vocflname,"");
                // A missing or non-numeric ECOUNT throws, and the catch then leaves vocparamlist
                // empty.
                int count = int.Parse(_ini.ReadValue("SYSINFO", "ECOUNT"));
                string str = _ini.ReadValue("SYSINFO", "COEF");
                // An empty COEF value gives a coefficient of 1.
                if (str.Length > 0)
                {                  
                    GlobalJALVEDOR.Coefficient = int.Parse(str);
                }
                else
                {
                    GlobalJALVEDOR.Coefficient = 1;
                }
                for (int i = 0; i < count; i++)
                {
                    VOCEntity vocentity = new VOCEntity();
                    string sectionname = string.Format("ENTITY{0}", i);
                    // etxt holds 13 comma fields in the order sysWrite writes them. Index 0 is ID,
                    // 1 Name, 2 start and 3 end time, 4 integration and 5 a 1/0 flag. Indexes 6 to
                    // 8 are RGB, 9 the warning value, 10 a 1/0 visible flag, 11 MWeight and 12
                    // AtomicWeight. Fewer fields throw and end the whole load.
                    string etxt = _ini.ReadValue(sectionname, "etxt");
                    string[] strs = etxt.Split(',');
                    vocentity.ID = Convert.ToInt16(strs[0]);
                    vocentity.Name = strs[1];
                    vocentity.StartTime = (float)Convert.ToDouble(strs[2]);
                    vocentity.EndTime = (float)Convert.ToDouble(strs[3]);
                    vocentity.Integration = Convert.ToInt16(strs[4]);
                    vocentity.IsInterration = Convert.ToInt16(strs[5]) == 1;
                    vocentity.ColorR = Convert.ToInt16(strs[6]);
                    vocentity.ColorG = Convert.ToInt16(strs[7]);
                    vocentity.ColorB = Convert.ToInt16(strs[8]);
                    // An empty warning field, as in "...,255,,1,...", gives 0 instead of throwing.
                    vocentity.WaringValue = string.IsNullOrEmpty(strs[9]) ? 0 : Convert.ToDouble(strs[9]);
                    vocentity.Visible = Convert.ToInt16(strs[10]) == 1;
                    vocentity.MWeight = (float)Convert.ToDouble(strs[11]);
                    vocentity.AtomicWeight=(float)Convert.ToDouble(strs[12]);
                    // Default of 1000 for every compound; SetECCVocEntiy replaces it for compounds
                    // found in the calibration file.
                    vocentity.FIDUnitC = 1000;
                    GlobalJALVEDOR.vocparamlist.Add(vocentity);
                    // Each entity is also registered with vocAlgorithm, with times rounded to 3
                    // decimals, e.g. 1.23456 becomes 1.235. CleaComponet is not called first,
                    // unlike in VocEntitySyn.
                    ZalriRa.Component cp = new ZalriRa.Component();
                    cp.name = vocentity.Name;
                    cp.startTime = Math.Round(vocentity.StartTime, 3);
                    cp.endTime = Math.Round(vocentity.EndTime, 3);
                    cp.IsAnalyzer = false;
                    GlobalJALVEDOR.vocAlgorithm.addComponet(cp);
                }
                // The sort runs after the components are added, so vocAlgorithm keeps file order
                // while vocparamlist takes VOCEntityComparer order. The writers later number
                // ENTITY sections by this sorted position.
                GlobalJALVEDOR.vocparamlist.Sort(new VOCEntityComparer());

                
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                if (GlobalJALVEDOR.PcVersion!=(int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("读取组份配置失败");
            }
        }
		
		//同步绘制参数到算法模块
        public void VocEntitySyn()
        {
            // Rebuilds the algorithm's component list from vocparamlist; edits to vocparamlist do
            // not reach vocAlgorithm until this is called.
            try
            {
                GlobalJALVEDOR.vocAlgorithm.CleaComponet();
                // Sorting before the loop makes vocAlgorithm receive components in the same order
                // as vocparamlist.
                GlobalJALVEDOR.vocparamlist.Sort(new VOCEntityComparer());
                foreach (VOCEntity vocentity in GlobalJALVEDOR.vocparamlist)
                {
                    ZalriRa.Component cp = new ZalriRa.Component();
                    cp.name = vocentity.Name;
                    cp.startTime = Math.Round(vocentity.StartTime, 3);
                    cp.endTime = Math.Round(vocentity.EndTime, 3);
                    cp.IsAnalyzer = false;
                    GlobalJALVEDOR.vocAlgorithm.addComponet(cp);
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                if (GlobalJALVEDOR.PcVersion != (int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("全局到局部同步失败");
            }
        }

        //读取校标或校验参数
        public void SetECCVocEntiy(string filename)
        {
            // Updates compounds already in vocparamlist with calibration fields and points; file
            // rows whose name has no matching compound are skipped.
            try
            {
                // An empty name reads the calibration file under FolderConfHist.
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(string.IsNullOrEmpty(filename) ? GlobalJALVEDOR.FolderConfHist + @"\" + "Calibrationdel.std" : filename, "");
                int count = int.Parse(_ini.ReadValue("SYSINFO", "ECOUNT"));
                for (int i = 0; i < count; i++)
                {
                    string strsec = string.Format("ENTITY{0}", i);
                    // ECC fields are: 0 name, 1 CountType, 2 AdjustType, 3 to 5 A, B and C, 6 a
                    // packed flag integer, 7 average 1/0, 8 Normalize, 9 its factor, 10 point
                    // count, 11 to 14 unit fields and 15 StdGUnti. Fields 16 to 19 follow.
                    string ecc = _ini.ReadValue(strsec, "ECC");
                    string[] strEs = ecc.Split(',');
                    // Matches by exact, case-sensitive name and takes the first compound with that
                    // name.
                    int pos = GlobalJALVEDOR.vocparamlist.FindIndex(delegate(VOCEntity s) { return s.Name == strEs[0]; });
                    if (pos < 0)
                        continue;
                    AdjustASEx asEx = new AdjustASEx();
                    
                    if (pos >= 0)
                    {
                        asEx.name = GlobalJALVEDOR.vocparamlist[pos].Name;
                        GlobalJALVEDOR.vocparamlist[pos].CountType = Convert.ToInt16( strEs[1]);
                        GlobalJALVEDOR.vocparamlist[pos].AdjustType =Convert.ToInt16(strEs[2]);
                        GlobalJALVEDOR.vocparamlist[pos].AValue = (float)Convert.ToDouble(strEs[3]);
                        GlobalJALVEDOR.vocparamlist[pos].BValue = (float)Convert.ToDouble(strEs[4]);
                        GlobalJALVEDOR.vocparamlist[pos].CValue = (float)Convert.ToDouble(strEs[5]);

                        // Field 6 packs flags into bit positions: 31 for ZeroCross and 30 to 27
                        // for the four AdjustASEx switches, the same positions ECCWrite sets with
                        // Utility.SetbitValue.
                        int bit = Convert.ToInt32(strEs[6]);
                        GlobalJALVEDOR.vocparamlist[pos].ZeroCross = Utility.GetbitValue(bit, 31);
                        
                        GlobalJALVEDOR.vocparamlist[pos].Average = Convert.ToInt16(strEs[7]) == 1;
                        GlobalJALVEDOR.vocparamlist[pos].Normalize = Convert.ToInt16(strEs[8]);
                        GlobalJALVEDOR.vocparamlist[pos].NormalizeXiShu = (float)Convert.ToDouble(strEs[9]);
                        // Read here and used as the loop bound for the ECCD keys below.
                        int AdjPointCount = Convert.ToInt16(strEs[10]);

                        GlobalJALVEDOR.vocparamlist[pos].FIDUnit = strEs[11];
                        // A stored 0 becomes 1000, so "0" gives 1000 and "500" gives 500.
                        GlobalJALVEDOR.vocparamlist[pos].FIDUnitC = Convert.ToInt16(strEs[12])!=0 ? Convert.ToInt16(strEs[12]):1000;
                        GlobalJALVEDOR.vocparamlist[pos].FIDPeakUnit = strEs[13];
                        // The peak area unit is derived from field 13, e.g. "mV" gives "mV*sec".
                        GlobalJALVEDOR.vocparamlist[pos].PeakAreaUnit = string.Format("{0}*sec", strEs[13]);
                        GlobalJALVEDOR.vocparamlist[pos].ValueUnit = strEs[14];
                        GlobalJALVEDOR.vocparamlist[pos].StdGUnti = Convert.ToInt16(strEs[15]);
                        asEx.Iszero= Utility.GetbitValue(bit, 30);
                        asEx.IsFull= Utility.GetbitValue(bit, 29);
                        asEx.IsMinArea=Utility.GetbitValue(bit, 28);
                        asEx.IsMinPeakH=Utility.GetbitValue(bit, 27);
                        // The four extra fields that ECCWrite appends after StdGUnti are at 16
                        // to 19.
                        asEx.zero = Convert.ToDouble(strEs[16]);
                        asEx.Full = Convert.ToDouble(strEs[17]);
                        asEx.MinArea = Convert.ToDouble(strEs[18]);
                        asEx.MinPeakH = Convert.ToDouble(strEs[19]);
                        // adjustasEx is never cleared in this class, so each load appends another
                        // entry per matched name; ECCWrite's FindIndex picks the first of them.
                        GlobalJALVEDOR.adjustasEx.Add(asEx);

                        List<AdjustPoint> listAdjp = new List<AdjustPoint>();
                        // Each point is key ECCD{j} inside the compound's ENTITY section. Fields
                        // are 0 checked 1/0, 1 level name, 2 value, 3 its unit, 4 measured, 5 its
                        // unit and 6 the count of raw sub-keys.
                        for (int j = 0; j < AdjPointCount; j++)
                        {
                            AdjustPoint adjPoint = new AdjustPoint();
                            string adjsec = string.Format("ECCD{0}", j);
                            ecc = _ini.ReadValue(strsec, adjsec);
                            string[] adjStrEs = ecc.Split(',');
                            adjPoint.Name = GlobalJALVEDOR.vocparamlist[pos].Name;
                            adjPoint.Checked =Convert.ToInt16(adjStrEs[0]) == 1;
                            adjPoint.LevelName = adjStrEs[1];
                            adjPoint.Value = (float)Convert.ToDouble(adjStrEs[2]);
                            adjPoint.ValueUnit = adjStrEs[3];
                            adjPoint.Measured=(float)Convert.ToDouble(adjStrEs[4]);
                            adjPoint.MeasuredUnit = adjStrEs[5];

                            int OrigLen = int.Parse(adjStrEs[6]);
                            listAdjp.Add(adjPoint);

                            // Raw measurements are keys such as ECCD0_Orig0 and ECCD0_Orig1, each
                            // holding measured value, unit, file name and file path.
                            for (int k = 0; k < OrigLen; k++)
                            {
                                AdjustPoint _adjp = new AdjustPoint();
                                string OrigName =string.Format("{0}_Orig{1}", adjsec, k);
                                adjStrEs = _ini.ReadValue(strsec, OrigName).Split(',');

                                _adjp.Measured = (float)Convert.ToDouble(adjStrEs[0]);
                                _adjp.MeasuredUnit = adjStrEs[1];
                                _adjp.FileName =adjStrEs[2];
                                _adjp.FilePath = adjStrEs[3];
                                adjPoint.OrigData.Add(_adjp);                              

                            }
                        }
                        // Points are swapped in only after all of this compound's points parse; an
                        // exception partway keeps the old points here but leaves earlier compounds
                        // already updated.
                        GlobalJALVEDOR.vocparamlist[pos].AdjustPoint.Clear();
                        GlobalJALVEDOR.vocparamlist[pos].AdjustPoint.AddRange(listAdjp);
                        // Segmented calibration also runs Utility.SegmentQuery on the compound,
                        // and a false result shows a message without stopping the load.
                        if (GlobalJALVEDOR.vocparamlist[pos].AdjustType == (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Segment)
                        {
                            if (!Utility.SegmentQuery(GlobalJALVEDOR.vocparamlist[pos]))
                                MessageBox.Show("分段查询参数错误");
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                if (GlobalJALVEDOR.PcVersion!=(int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("读取校验配置失败");
            }
        }


        /// <summary>
        /// Saves compounds to the default compound file through the overload below.
        /// </summary>
        public void sysWrite()
        {
            sysWrite(GlobalJALVEDOR.SysConfPath);
        }

        public void sysWrite(string sysconfpath)
        {         
                // Copies the current SpectralDefault.comp into SysConfPath with a yyyyMMddHHmmss
                // stamp. File.Copy throws if the source is missing or a backup with the same
                // second already exists, and then nothing is written.
                File.Copy(GlobalJALVEDOR.FolderConfHist+@"\" + "SpectralDefault.comp", GlobalJALVEDOR.SysConfPath + string.Format(@"\SpectralDefault_{0}.comp", DateTime.Now.ToString("yyyyMMddHHmmss")));
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(GlobalJALVEDOR.FolderConfHist + @"\" + "SpectralDefault.comp", "");
                // The reader takes lowercase "etxt" while this writes "ETXT"; the two only pair up
                // if JALVEDORIni ignores key case.
                _ini.SetValue("SYSINFO", "ECOUNT", GlobalJALVEDOR.vocparamlist.Count);
                // If the list shrank, ENTITY sections past the new ECOUNT stay in the file, but
                // the reader stops at ECOUNT.
                _ini.SetValue("SYSINFO", "COEF", GlobalJALVEDOR.Coefficient);

                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    string vocE = string.Format("ENTITY{0}", i);                   
                    // Fields are written in the order SetVocEntiy parses them, with the two
                    // booleans stored as 1 or 0.
                    string etxt = GlobalJALVEDOR.vocparamlist[i].ID.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].Name + ','
                                + GlobalJALVEDOR.vocparamlist[i].StartTime.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].EndTime.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].Integration.ToString() + ','
                                + (GlobalJALVEDOR.vocparamlist[i].IsInterration?1:0).ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].ColorR.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].ColorG.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].ColorB.ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].WaringValue.ToString() + ','
                                + (GlobalJALVEDOR.vocparamlist[i].Visible?1:0).ToString() + ','
                                + GlobalJALVEDOR.vocparamlist[i].MWeight.ToString()+','
                                +GlobalJALVEDOR.vocparamlist[i].AtomicWeight.ToString();
                  _ini.SetValue(vocE, "ETXT",etxt);

                }
        }

        //读取用户
        public string ReadUser( string filename)
        {
            // Returns the data_path value from the setdata section, or "" when Init or ReadValue
            // throws.
            string str = "";
            try
            {
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(filename,"");
                str = _ini.ReadValue("setdata", "data_path");
                return str;
            }
            catch (Exception ex)
            {
                Trace.Write(ex);
                return str;
            }
        }

        /// <summary>
        /// Writes to EccConfPath, the same path vocinit reads calibration from.
        /// </summary>
        public void ECCWrite()
        {
            ECCWrite(GlobalJALVEDOR.EccConfPath);
        }

       /// <summary>
       /// Reads only the B and C coefficients, always from Calibrationdel.std under FolderConfHist
       /// regardless of EccConfPath.
       /// </summary>
       public void getshangxishu()
        {
            try
            {
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(GlobalJALVEDOR.FolderConfHist + @"\" + "Calibrationdel.std", "");
                int count = int.Parse(_ini.ReadValue("SYSINFO", "ECOUNT"));
                // The arrays grow to hold one entry per row of a longer file.
                if (count > xs_B.Length)
                {
                    // Array.Resize keeps existing values, e.g. a 12-row file grows both arrays
                    // from 10 to 12 entries.
                    Array.Resize(ref xs_B, count);
                    Array.Resize(ref xs_C, count);
                }
                for (int i = 0; i < count; i++)
                {
                    string strsec = string.Format("ENTITY{0}", i);
                    string ecc = _ini.ReadValue(strsec, "ECC");
                    string[] strEs = ecc.Split(',');
                    int pos = GlobalJALVEDOR.vocparamlist.FindIndex(delegate(VOCEntity s) { return s.Name == strEs[0]; });
                    // Rows with no matching compound leave their slot unchanged: 0 from a new
                    // array or the value from an earlier call.
                    if (pos < 0)
                        continue;
                    if (pos >= 0)
                    {                       
                        // xs_B and xs_C are indexed by the row number in the file, not by the
                        // matched compound position.
                        xs_B[i]= (float)Convert.ToDouble(strEs[4]);
                        xs_C[i] = (float)Convert.ToDouble(strEs[5]);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                if (GlobalJALVEDOR.PcVersion != (int)GlobalJALVEDOR.Version.WindowsCE)
                    MessageBox.Show("读取校验配置失败");
            }
        }

       /// <summary>
       /// Filled only by getshangxishu, one B and one C coefficient per calibration file row; 10
       /// entries until a longer file is read.
       /// </summary>
       public float [] xs_B = new float[10];
       /// <summary>
       /// Resized together with xs_B in getshangxishu, and filled from field 5 of each matched row.
       /// </summary>
       public float [] xs_C = new float[10];

       public void ECCWrite(string filename)
        {
            // An empty name writes the calibration file under FolderConfHist.
            string std = string.IsNullOrEmpty(filename) ? GlobalJALVEDOR.FolderConfHist + @"\" + "Calibrationdel.std" : filename;
            // Backs up the target file as Calibrationdel_{stamp}.std in SysConfPath under that
            // fixed name even when a custom filename is given. The copy throws if the target does
            // not exist yet or the backup name is taken.
            File.Copy(std, GlobalJALVEDOR.SysConfPath + string.Format(@"\Calibrationdel_{0}.std", DateTime.Now.ToString("yyyyMMddHHmmss")));
            JALVEDORIni _ini = new JALVEDORIni();
            _ini.Init(std, "");
            // Every compound in vocparamlist gets a row, including compounds that had no row in
            // the previous file.
            _ini.SetValue("SYSINFO", "ECOUNT", GlobalJALVEDOR.vocparamlist.Count);

            for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
            {              
                int adjustbit = 0;
                // Packs ZeroCross into bit 31, the position SetECCVocEntiy reads it from.
                adjustbit = Utility.SetbitValue(adjustbit, 31, GlobalJALVEDOR.vocparamlist[i].ZeroCross);
                int index = GlobalJALVEDOR.adjustasEx.FindIndex(delegate(AdjustASEx s) { return s.name == GlobalJALVEDOR.vocparamlist[i].Name; });
                string strbit = "";
                // Uses the first adjustasEx entry with this name for bits 30 to 27 and for fields
                // 16 to 19.
                if (index >= 0)
                {
                    adjustbit = Utility.SetbitValue(adjustbit, 30, GlobalJALVEDOR.adjustasEx[index].Iszero);
                    adjustbit = Utility.SetbitValue(adjustbit, 29, GlobalJALVEDOR.adjustasEx[index].IsFull);
                    adjustbit = Utility.SetbitValue(adjustbit, 28, GlobalJALVEDOR.adjustasEx[index].IsMinArea);
                    adjustbit = Utility.SetbitValue(adjustbit, 27, GlobalJALVEDOR.adjustasEx[index].IsMinPeakH);

                    strbit = "," + GlobalJALVEDOR.adjustasEx[index].zero.ToString()
                        + "," + GlobalJALVEDOR.adjustasEx[index].Full.ToString()
                        + "," + GlobalJALVEDOR.adjustasEx[index].MinArea.ToString()
                        + "," + GlobalJALVEDOR.adjustasEx[index].MinPeakH.ToString();
                }
                else
                {
                    // With no entry, the flags are cleared and zeros appended, so the reader still
                    // finds fields 16 to 19 on every row.
                    adjustbit = Utility.SetbitValue(adjustbit, 30, false);
                    adjustbit = Utility.SetbitValue(adjustbit, 29, false);
                    adjustbit = Utility.SetbitValue(adjustbit, 28, false);
                    adjustbit = Utility.SetbitValue(adjustbit, 27, false);
                    strbit = ",0,0,0,0";
                }
                
                string vocE = string.Format("ENTITY{0}", i);
                // Field order matches indexes 0 to 15 in SetECCVocEntiy; field 10 is the point
                // count, written as 0 for a null list, and it bounds the reader's ECCD loop.
                string ecc = GlobalJALVEDOR.vocparamlist[i].Name + ','
                    + GlobalJALVEDOR.vocparamlist[i].CountType + ','
                    + GlobalJALVEDOR.vocparamlist[i].AdjustType + ','
                    + GlobalJALVEDOR.vocparamlist[i].AValue + ','
                    + GlobalJALVEDOR.vocparamlist[i].BValue + ','
                    + GlobalJALVEDOR.vocparamlist[i].CValue + ','
                    + adjustbit + ','
                    + (GlobalJALVEDOR.vocparamlist[i].Average ? 1 : 0) + ','
                    + GlobalJALVEDOR.vocparamlist[i].Normalize + ','
                    + GlobalJALVEDOR.vocparamlist[i].NormalizeXiShu + ','
                    + (GlobalJALVEDOR.vocparamlist[i].AdjustPoint == null ? 0 : GlobalJALVEDOR.vocparamlist[i].AdjustPoint.Count) + ','
                    + GlobalJALVEDOR.vocparamlist[i].FIDUnit + ','
                    + GlobalJALVEDOR.vocparamlist[i].FIDUnitC + ','
                    + GlobalJALVEDOR.vocparamlist[i].FIDPeakUnit + ','
                    + GlobalJALVEDOR.vocparamlist[i].ValueUnit + ','
                    + GlobalJALVEDOR.vocparamlist[i].StdGUnti;
                ecc += strbit;

                _ini.SetValue(vocE, "ECC", ecc);

                if (GlobalJALVEDOR.vocparamlist[i].AdjustPoint != null)
                {
                    // ECCD keys are written in list order, and stale higher-numbered keys from a
                    // longer earlier list are left in place but never read.
                    for (int j = 0; j < GlobalJALVEDOR.vocparamlist[i].AdjustPoint.Count; j++)
                    {
                        string adjsec = string.Format("ECCD{0}", j);
                        string adjString = (GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].Checked ? 1 : 0) + ","
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].LevelName + ','
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].Value + ','
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].ValueUnit + ','                      
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].Measured + ','
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].MeasuredUnit + ','
                                         + GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j].OrigData.Count;

                       // The last field is the OrigData count, which the reader takes from field 6
                       // to know how many _Orig keys follow.
                       _ini.SetValue(vocE, adjsec, adjString);

                        AdjustPoint adj = GlobalJALVEDOR.vocparamlist[i].AdjustPoint[j];
                        for (int k = 0; k < adj.OrigData.Count;k++)
                        {
                            string OrigName = string.Format("{0}_Orig{1}", adjsec, k);
                            // Each raw entry is measured, unit, file name and path, matching the
                            // four fields the reader splits.
                            string orig = adj.OrigData[k].Measured + "," + adj.OrigData[k].MeasuredUnit + "," + adj.OrigData[k].FileName + "," + adj.OrigData[k].FilePath;
                             _ini.SetValue(vocE, OrigName, orig);
                        }
                    }
                }



            }

            
        }

        /// <summary>
        /// Changes state in memory only; ECCWrite must be called to persist it.
        /// </summary>
        public void ECCClear()
        {
            int nCross = 0;

            for (int VocEntityCount=0;VocEntityCount<GlobalJALVEDOR.vocparamlist.Count;)
            {
                nCross = 0;
                VOCEntity vo = GlobalJALVEDOR.vocparamlist[VocEntityCount];
                // A compound with no calibration points gets A, B and C reset to 0.
                if (vo.AdjustPoint.Count==0)
                {
                    vo.BValue = 0;
                    vo.CValue = 0;
                    vo.AValue = 0;
                    
                }
                else
                {
                    // A zero-crossing compound starts the count at 1, as if the origin were
                    // already one fitted point.
                    if (vo.ZeroCross)
                    {
                        nCross += 1;
                    }
                    // For linear fits only the first two counted points stay checked, and later
                    // checked points are unchecked. With ZeroCross and three checked points,
                    // nCross starts at 1, the first point stays and brings it to 2, and the next
                    // two are unchecked. Without ZeroCross the first two stay. Other fit types are
                    // untouched.
                    if (vo.AdjustType == (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Linear)
                    { // 线性
                        for (int AdjpCount = 0; AdjpCount < vo.AdjustPoint.Count; AdjpCount++)
                        {
                            if (vo.AdjustPoint[AdjpCount].Checked)
                            {
                                if (nCross >= 2)
                                {  
                                    vo.AdjustPoint[AdjpCount].Checked = false;
                                }
                                nCross = nCross + 1;
                            }
                        }
                    }
                }
                // The index advances only here, at the end of each pass.
                VocEntityCount += 1;
            }
        }

        //设置成分列表
        public void SetIngredient(string filename)
        {
            // Always cleared first, so the result holds only the file's entries or the three
            // defaults.
            GlobalJALVEDOR.IngredientList.Clear();
            if (string.IsNullOrEmpty(filename))
            {
                
                // An empty name uses three built-in ingredients with ids 1 to 3.
                IngredientCong ing = new IngredientCong();
                ing.id = 1;
                ing.name = "NMHC";
                GlobalJALVEDOR.IngredientList.Add(ing);
                IngredientCong ing2 = new IngredientCong();
                ing2.id = 2;
                ing2.name = "THC";
                GlobalJALVEDOR.IngredientList.Add(ing2);
                IngredientCong ing3 = new IngredientCong();
                ing3.id = 3;
                ing3.name = "CH4";
                GlobalJALVEDOR.IngredientList.Add(ing3);
                GlobalJALVEDOR.IngredientList.Sort(new IngredientCongComparer());
               
            }
            else
            {
                try
                {
                    JALVEDORIni _ini = new JALVEDORIni();
                    _ini.Init(filename, "");
                    // Each ENTITY{i} section holds an ID and a NAME key.
                    int count = int.Parse(_ini.ReadValue("SYSINFO", "ECOUNT"));
                    for (int i = 0; i < count; i++)
                    {
                        IngredientCong ingredient = new IngredientCong();
                        string mystr = string.Format("ENTITY{0}", i);
                        string idstr = _ini.ReadValue(mystr, "ID");
                        ingredient.id = Convert.ToInt32(idstr);
                        ingredient.name = _ini.ReadValue(mystr, "NAME");
                        GlobalJALVEDOR.IngredientList.Add(ingredient);
                    }
                    GlobalJALVEDOR.IngredientList.Sort(new IngredientCongComparer());
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    // Any failure drops the entries already read and falls back to the same three
                    // defaults as an empty name.
                    GlobalJALVEDOR.IngredientList.Clear();
                    if (GlobalJALVEDOR.PcVersion != (int)GlobalJALVEDOR.Version.WindowsCE)
                    {
                        MessageBox.Show("成分列表丢失！！！！ ");
                    }

                    IngredientCong ing = new IngredientCong();
                    ing.id = 1;
                    ing.name = "NMHC";
                    GlobalJALVEDOR.IngredientList.Add(ing);
                    IngredientCong ing2 = new IngredientCong();
                    ing2.id = 2;
                    ing2.name = "THC";
                    GlobalJALVEDOR.IngredientList.Add(ing2);
                    IngredientCong ing3 = new IngredientCong();
                    ing3.id = 3;
                    ing3.name = "CH4";
                    GlobalJALVEDOR.IngredientList.Add(ing3);

                    GlobalJALVEDOR.IngredientList.Sort(new IngredientCongComparer());
                }
            }
            
            
        }


        //设置检验二次校准参数
        public void SetAutoAdjust(string filename)
        {
            try
            {
                // Both lists are emptied before anything is read, so callers always see a rebuilt
                // set.
                GlobalJALVEDOR.adjustTwo.Clear();
                SharedSpace.Data.listCoef.Clear();
                if (string.IsNullOrEmpty(filename))
                {
                    // With no file, each compound in vocparamlist gets B=1 and C=0, so
                    // vocparamlist must already be loaded; an empty vocparamlist yields empty
                    // lists and leaves Index unchanged.
                    for (int i = 0;i<GlobalJALVEDOR.vocparamlist.Count;i++)
                    {
                        AutoAdjustTwo adjTwo = new AutoAdjustTwo();
                        adjTwo.name = GlobalJALVEDOR.vocparamlist[i].Name;
                        adjTwo.BValue = 1;
                        adjTwo.CValue = 0;
                        GlobalJALVEDOR.Index = 0;
                        GlobalJALVEDOR.adjustTwo.Add(adjTwo);
                        SharedSpace.AdjustCoef ad = new SharedSpace.AdjustCoef();
                        ad.name = GlobalJALVEDOR.vocparamlist[i].Name;
                        ad.Bvale = 1;
                        ad.Cvale = 0;
                        SharedSpace.Data.listCoef.Add(ad);
                    }
                    return;
                }
                

                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(filename, "");
                int count = int.Parse(_ini.ReadValue("SYSINFO", "ECOUNT"));
                for (int i = 0; i < count; i++)
                {
                    string strsec = string.Format("ENTITY{0}", i);
                    // Names come from the file as written and are not checked against
                    // vocparamlist.
                    string ecc = _ini.ReadValue(strsec, "ECC");
                    string[] strEs = ecc.Split(',');
                    AutoAdjustTwo adjTwo = new AutoAdjustTwo();
                    // A file line has the name, B, C and a fourth value; that fourth value
                    // overwrites GlobalJALVEDOR.Index for every line, so the last line wins.
                    // SharedSpace.listCoef gets the same B and C.
                    adjTwo.name = strEs[0];
                    adjTwo.BValue = Convert.ToDouble(strEs[1]);
                    adjTwo.CValue = Convert.ToDouble(strEs[2]);
                    GlobalJALVEDOR.Index = Convert.ToInt32(strEs[3]);
                    GlobalJALVEDOR.adjustTwo.Add(adjTwo);
                    SharedSpace.AdjustCoef ad = new SharedSpace.AdjustCoef();
                    ad.name = adjTwo.name;
                    ad.Bvale = adjTwo.BValue;
                    ad.Cvale = adjTwo.CValue;
                    SharedSpace.Data.listCoef.Add(ad);
                   
                }
                

            }
            catch (Exception ex)
            {
                Trace.Write(ex);
                // On failure the rows already read are dropped and replaced with the same
                // per-compound defaults as an empty filename.
                GlobalJALVEDOR.adjustTwo.Clear();
                SharedSpace.Data.listCoef.Clear();
                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    AutoAdjustTwo adjTwo = new AutoAdjustTwo();
                    adjTwo.name = GlobalJALVEDOR.vocparamlist[i].Name;
                    adjTwo.BValue = 1;
                    adjTwo.CValue = 0;
                    GlobalJALVEDOR.Index = 0;
                    GlobalJALVEDOR.adjustTwo.Add(adjTwo);
                    SharedSpace.AdjustCoef ad = new SharedSpace.AdjustCoef();
                    ad.name = GlobalJALVEDOR.vocparamlist[i].Name;
                    ad.Bvale = 1;
                    ad.Cvale = 0;
                    SharedSpace.Data.listCoef.Add(ad);
                }
            }
        }

        public void SetAutoAdjust()
        {
            // Reads AutoAdjust.ini under FolderConfHist.
            SetAutoAdjust(GlobalJALVEDOR.FolderConfHist + @"\" + "AutoAdjust.ini");
        }

        //写自动校验校零特性
        public void WriteAutoAdjust()
        {
            // Builds a backup path under FolderConfHist, choosing one subfolder when FarNear is 1
            // and another otherwise.
            string fil = GlobalJALVEDOR.FolderConfHist;
            if (GlobalJALVEDOR.FarNear == 1)
            {
                fil += @"\远端"; 
            }
            else
            {
                fil += @"\近端"; 
            }
            // The adjust type picks a further subfolder for the timestamped copy; for any other
            // value, fil stays the bare folder path and becomes the copy target.
            switch (GlobalJALVEDOR.adjustType)
            {
                case GlobalJALVEDOR.AdjustType.AT_Zero:
                    fil = string.Format(fil+@"\校零\AutoAdjust_{0}.ini", DateTime.Now.ToString("yyMMddHHmmss"));
                    break;
                case GlobalJALVEDOR.AdjustType.AT_Biao:
                    fil = string.Format(fil+@"\校标\AutoAdjust_{0}.ini", DateTime.Now.ToString("yyMMddHHmmss"));
                    break;
                case GlobalJALVEDOR.AdjustType.AT_Yang:
                    fil = string.Format(fil+@"\内校\AutoAdjust_{0}.ini", DateTime.Now.ToString("yyMMddHHmmss"));
                    break;
            }
            // File.Copy does not create folders or overwrite, and no try guards it, so a missing
            // folder or existing target throws before the rewrite below runs.
            File.Copy(GlobalJALVEDOR.FolderConfHist + @"\" + "AutoAdjust.ini", fil);
            WriteAutoAdjust(GlobalJALVEDOR.FolderConfHist + @"\" + "AutoAdjust.ini");
        }

        public void WriteAutoAdjust(string filename)
        {
            try
            {
                // An empty filename writes nothing.
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(filename, "");
                // ECOUNT is the current adjustTwo count; sections beyond it from an earlier,
                // longer write remain but are not read.
                _ini.SetValue("SYSINFO","ECOUNT",GlobalJALVEDOR.adjustTwo.Count);

                for (int i = 0; i < GlobalJALVEDOR.adjustTwo.Count; i++)
                {
                    string strsec = string.Format("ENTITY{0}", i);                   
                    // The fourth field is RsdV, which SetAutoAdjust reads back into
                    // GlobalJALVEDOR.Index; the trailing 1 is never read.
                    string ecc = GlobalJALVEDOR.adjustTwo[i].name + ','
                                    + GlobalJALVEDOR.adjustTwo[i].BValue + ','
                                    + GlobalJALVEDOR.adjustTwo[i].CValue + ','
                                    + GlobalJALVEDOR.adjustTwo[i].RsdV + ","
                                    + 1;
                    _ini.SetValue(strsec,"ECC",ecc);

                }
            }
            catch (Exception ex)
            {
                // Write failures are only traced, so a partial write can leave the file with some
                // sections updated.
                Trace.Write(ex);
            }
        }
        public void readcpdexp(string file)
        {
            // A missing file leaves cpdExpressions as it was.
            if (File.Exists(file))
            {
                JALVEDORIni _ini = new JALVEDORIni();
                _ini.Init(file,"");
                // The count is parsed before the clear and with no try, so a non-numeric Count
                // escapes to the caller and leaves the existing list intact.
                int cpdcount = Convert.ToInt32(_ini.ReadValue("CpdCount","Count"));
                GlobalJALVEDOR.cpdExpressions.Clear();
                for (int i = 0; i < cpdcount; i++)
                {
                    CompoundExpression cpd = new CompoundExpression();
                    // Each expression lives in section Compound{i} with Name, three unit keys and
                    // three expression keys.
                    cpd.Name = _ini.ReadValue("Compound"+i.ToString(),"Name");
                    cpd.IUnit = _ini.ReadValue("Compound"+i.ToString(),"IUnit");
                    cpd.OUnit = _ini.ReadValue("Compound"+i.ToString(),"OUnit");
                    cpd.TranUnit = _ini.ReadValue("Compound" + i.ToString(), "TranUnit");
                    cpd.UExpression= _ini.ReadValue("Compound" + i.ToString(), "UExpression");
                    cpd.IExpression = _ini.ReadValue("Compound" + i.ToString(), "IExpression");
                    cpd.OExpression = _ini.ReadValue("Compound" + i.ToString(), "OExpression");
                    GlobalJALVEDOR.cpdExpressions.Add(cpd);
                }
            }
        }
    }
}
