/*
 * Runs the analyser's main window: a one-second timer drains FID points from the serial port into
 * the current run, smoothing each through the shared filter and plotting it with time counted from
 * the run's first point. When a point reaches the latest compound window end, EndRun analyses the
 * collected points, marks the peaks and records concentrations in the database, shared space and
 * TCP data, then writes a raw file. The history and calibration menus read such raw files back.
 * runpoints is the state shared by point handling and EndRun, and emptying it starts the next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModbusLib;
using SQLiteOperate;
using ZalriRa;

namespace TelveZa
{
    /// <summary>
    /// 主窗口：实时谱图、历史谱图和浓度趋势三页；定时取FID采样点，按组分时间窗完成一次分析
    /// </summary>
    public partial class FromMain : Form
    {
        /// <summary>
        /// 本次分析的点，时间从本次分析开始计
        /// </summary>
        private List<double[]> runpoints = new List<double[]>();
        /// <summary>
        /// Raw X of the run's first point; subtracting it makes run time start at zero, e.g. raw
        /// 125.4 and then 126.9 become 0 and 1.5.
        /// </summary>
        private double runstartX;
        /// <summary>
        /// Wall-clock time of the run's first point, not its end; it names the raw file and stamps
        /// the database rows, the label and the TCP data.
        /// </summary>
        private DateTime runtime;

        public FromMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chart gets the compound list and the configured axes before the timer starts, so the
        /// first tick already plots against them.
        /// </summary>
        private void FromMain_Shown(object sender, EventArgs e)
        {
            ctrlCurChart1.SetItem(GlobalJALVEDOR.vocparamlist);
            ctrlCurChart1.XAxisAuto = GlobalJALVEDOR.RealXYAuto;
            ctrlCurChart1.YAxisAuto = GlobalJALVEDOR.RealXYAuto;
            ctrlCurChart1.XMin = GlobalJALVEDOR.RealXMin;
            ctrlCurChart1.XMax = GlobalJALVEDOR.RealXMax;
            ctrlCurChart1.YMin = GlobalJALVEDOR.RealYMin;
            ctrlCurChart1.YMax = GlobalJALVEDOR.RealYMax;
            timer1.Start();
        }

        private void FromMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping the timer first keeps any later tick from reading points or ending a run
            // while the port and servers shut down.
            timer1.Stop();
            Config.Instance.SaveAxisRange();
            ExteConfig.Instance.Save();
            FIDSerialPort.Instance.SaveConfig();
            FIDSerialPort.Instance.Stop();
            GlobalJALVEDOR.tcpservice.Stop();
            GlobalJALVEDOR.tcpmodbus.Stop();
        }

        #region 实时分析
        private void timer1_Tick(object sender, EventArgs e)
        {
            // 串口未打开时没有采样队列
            if (!FIDSerialPort.Instance.Port.IsOpen)
            {
                return;
            }
            double[] point;
            // A tick stops at a run's end, so the finished run stays on screen until the next tick.
            while ((point = FIDSerialPort.Instance.GetPoint()) != null)
            {
                if (AddRunPoint(point))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Smooths one FID point onto the live chart; returns true when it ends the run, which
        /// lasts until the latest EndTime of the configured compounds.
        /// </summary>
        public bool AddRunPoint(double[] point)
        {
            // An empty list marks a new run: EndRun swaps in an empty list, so the next point
            // clears the chart and sets the run's origin and time.
            if (runpoints.Count == 0)
            {
                ctrlCurChart1.Clear();
                runstartX = point[0];
                runtime = DateTime.Now;
            }
            // The filter receives run-relative time; the smoothed point is what is kept, plotted,
            // analysed and written to the raw file.
            double[] p = GlobalJALVEDOR.filter.ReturnPoint(new double[] { point[0] - runstartX, point[1] });
            runpoints.Add(p);
            ctrlCurChart1.AddPoint(p[0], p[1]);
            // The run ends at the first smoothed point reaching the largest EndTime, e.g. windows
            // ending at 3.2 and 5.0 end it at the first point at or past 5.0; with no compounds
            // configured it never ends.
            if (GlobalJALVEDOR.vocparamlist.Count == 0 || p[0] < GlobalJALVEDOR.vocparamlist.Max(s => s.EndTime))
            {
                return false;
            }
            EndRun();
            return true;
        }

        /// <summary>
        /// 一次分析结束：计算各组分峰和浓度，标在实时谱图上，存入数据库、原始数据文件和共享数据
        /// </summary>
        private void EndRun()
        {
            // The list is swapped before analysis, so runpoints is already empty for the next run
            // while points keeps this one for analysis and the file.
            List<double[]> points = runpoints;
            runpoints = new List<double[]>();
            GlobalJALVEDOR.vocAlgorithm.ClearIsAnalyzer();
            GlobalJALVEDOR.vocAlgorithm.CleaReComponet();
            // Results are read from the shared GlobalJALVEDOR.vocAlgorithm's Recomponent, whereas
            // RawDataOperate.analysis builds a new algorithm for each call.
            GlobalJALVEDOR.vocAlgorithm.analysis(points);

            string timestr = runtime.ToString("yyyy-MM-dd HH:mm:ss");
            List<TranType> rows = new List<TranType>();
            string show = timestr;
            foreach (ReComponent rc in GlobalJALVEDOR.vocAlgorithm.Recomponent)
            {
                bool visshow = false;
                // 峰面积、峰高存入组分配置；浓度取下面带表达式的 CValue
                VOCEntityOperate.CValue(rc.name, rc.area, rc.PeakH, 0, ref visshow);
                VOCEntity voc = RawDataOperate.Peak(rc);
                voc.Value = (float)VOCEntityOperate.CValue(rc.name, rc.area, rc.PeakH);
                // TValue, not Value, is what the database rows and the status label carry.
                voc.TValue = (float)VOCEntityOperate.TCValue(rc.name, rc.area, rc.PeakH);
                voc.ValueTime = runtime;
                ctrlCurChart1.SetPeak(voc);
                rows.Add(new TranType { Time = timestr, name = rc.name, value = voc.TValue, area = rc.area });
                // Each compound appends two spaces, its name and its TValue to three decimals,
                // e.g. "  A:1.235" for 1.2346.
                show += string.Format("  {0}:{1:0.000}", rc.name, voc.TValue);
            }
            label1.Text = show;

            VOCSqlite db = new VOCSqlite(GlobalJALVEDOR.DataBasePath);
            // If the database fails to open, the rows are dropped, but the shared data and the raw
            // file below are still written.
            if (db.open())
            {
                db.InsertTran(rows);
                db.close();
            }

            // 各成分浓度，按成分列表顺序
            float[] ppm = new float[6];
            // Each ingredient takes the TValue of the configured compound with the same name, or 0
            // if there is none; only the first six fill ppm, so with fewer ingredients the rest
            // stay 0, and beyond six only shared space gets the values.
            for (int i = 0; i < GlobalJALVEDOR.IngredientList.Count; i++)
            {
                VOCEntity voc = GlobalJALVEDOR.vocparamlist.Find(s => s.Name == GlobalJALVEDOR.IngredientList[i].name);
                double value = voc == null ? 0 : voc.TValue;
                SharedSpace.DataType dtd = SharedSpace.Data.listValue.Find(s => s.name == GlobalJALVEDOR.IngredientList[i].name);
                if (dtd != null)
                {
                    dtd.vale = value;
                }
                if (i < ppm.Length)
                {
                    ppm[i] = (float)value;
                }
            }
            // The TCP fields are written together under a lock on the shared object, and ispudata
            // is set true with each new set.
            lock (Globaldata.tcpGlobaldata)
            {
                TcpData td = Globaldata.tcpGlobaldata;
                td.Ppm1 = ppm[0];
                td.Ppm2 = ppm[1];
                td.Ppm3 = ppm[2];
                td.Ppm4 = ppm[3];
                td.Ppm5 = ppm[4];
                td.Ppm6 = ppm[5];
                td.zufen = GlobalJALVEDOR.IngredientList.Count;
                td.timestr = timestr;
                td.ispudata = true;
            }

            // 原始数据按 年\月\日 存放，SpaceThread 按此删除旧数据
            string dir = string.Format("{0}\\样气\\{1:yyyy}年\\{1:MM}月\\{1:dd}日", GlobalJALVEDOR.HistDataPath, runtime);
            Utility.CreateFloder(dir);
            // Written after CreateFloder has made the directory, the file is named by run start to
            // the second and holds one tab-separated time and signal line per smoothed point, six
            // decimals each.
            File.WriteAllLines(string.Format("{0}\\{1:yyyyMMddHHmmss}.txt", dir, runtime),
                points.Select(p => string.Format("{0:0.000000}\t{1:0.000000}", p[0], p[1])));

            // The trend page refreshes here only while it is shown; otherwise selecting it
            // refreshes it.
            if (tabControl1.SelectedTab == tabPage3)
            {
                ctrlWaveTotal1.Refresh();
            }
        }
        #endregion

        #region 历史谱图
        private void 打开历史数据ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog1.InitialDirectory = GlobalJALVEDOR.HistDataPath;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                ShowHistory(openFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Shows a raw data file and its peaks in the history tab.
        /// </summary>
        public void ShowHistory(string file)
        {
            // The file is read through CDAfile and analysed by RawDataOperate.analysis with a new
            // algorithm rather than the shared vocAlgorithm.
            tabControl1.SelectedTab = tabPage2;
            List<double[]> points = new List<double[]>();
            CDAfile cda = new CDAfile();
            cda.setFileName(file);
            cda.openFile();
            cda.readData(ref points);
            ctrlHistChart1.Clear();
            ctrlHistChart1.ClearItem();
            ctrlHistChart1.AddPointList(points);
            RawData rawdata = RawDataOperate.analysis(points);
            if (rawdata != null)
            {
                foreach (VOCEntity voc in rawdata.vocentity)
                {
                    voc.Value = (float)VOCEntityOperate.CValue(voc.Name, voc.PeakArea, voc.PeakHeight);
                    ctrlHistChart1.AddItem(voc);
                }
            }
            ctrlHistChart1.FileName = Path.GetFileName(file);
            // Axes fit the data's extremes only when HistXYAuto is on and the file has points;
            // otherwise the configured history ranges apply, also for an empty file.
            if (GlobalJALVEDOR.HistXYAuto && points.Count > 0)
            {
                ctrlHistChart1.XMin = points.Min(p => p[0]);
                ctrlHistChart1.XMax = points.Max(p => p[0]);
                ctrlHistChart1.YMin = points.Min(p => p[1]);
                ctrlHistChart1.YMax = points.Max(p => p[1]);
            }
            else
            {
                ctrlHistChart1.XMin = GlobalJALVEDOR.HistXMin;
                ctrlHistChart1.XMax = GlobalJALVEDOR.HistXMax;
                ctrlHistChart1.YMin = GlobalJALVEDOR.HistYMin;
                ctrlHistChart1.YMax = GlobalJALVEDOR.HistYMax;
            }
            ctrlHistChart1.Refresh();
        }
        #endregion

        #region 标定
        private void toolStripComboBox1_DropDown(object sender, EventArgs e)
        {
            // 空白为新建浓度等级，其余为已有的等级名称
            toolStripComboBox1.Items.Clear();
            toolStripComboBox1.Items.Add("");
            foreach (string level in GlobalJALVEDOR.vocparamlist.SelectMany(s => s.AdjustPoint).Select(p => p.LevelName).Distinct())
            {
                toolStripComboBox1.Items.Add(level);
            }
        }

        private void 添加标定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog1.InitialDirectory = GlobalJALVEDOR.HistDataPath;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The combo box's text is passed as the level, so a blank choice adds a new level.
                AddCalibration(openFileDialog1.FileName, toolStripComboBox1.Text);
            }
        }

        /// <summary>
        /// Adds the file as a new level (empty level) or to an existing level, and saves the
        /// calibration when the dialog confirms.
        /// </summary>
        public void AddCalibration(string file, string level)
        {
            using (FromAdjustAdd form = new FromAdjustAdd(file, level))
            {
                // The calibration is written to file only when the dialog returns Yes.
                if (form.ShowDialog(this) == DialogResult.Yes)
                {
                    VOCEntityConfig.Instance.ECCWrite();
                }
            }
        }
        #endregion

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshing on selection covers runs that ended while another tab was shown.
            if (tabControl1.SelectedTab == tabPage3)
            {
                ctrlWaveTotal1.Refresh();
            }
        }
    }
}
