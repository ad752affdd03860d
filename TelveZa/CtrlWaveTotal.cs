/*
 * Shows concentration trends for every substance in GlobalJALVEDOR.vocparamlist over a time
 * window, and exports the same window to CSV files. Refresh is the entry point: it resets the
 * Y-range tracking, picks the window (a rolling three hours when 实时趋势 is checked), and starts
 * BgWorker. DoWork reads each substance from the SQLite database into one DataTable of (ticks,
 * value) rows and tracks one overall Y minimum and maximum. RunWorkerCompleted then, on the UI
 * thread, rounds the axis limits in SetXYAxis and hands the items and tables to chartTotal1.
 * TimeStart, TimeEnd, YMin and YMax are shared by the query, axis-reset and export paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using ZalriRa;
using System.IO;

namespace TelveZa
{
    /// <summary>
    /// 数据总趋势控件
    /// </summary>
    public partial class CtrlWaveTotal : UserControl
    {
        /// <summary>
        /// 需要显示的起始和终止时间
        /// </summary>
        private DateTime TimeStart; 
        /// <summary>
        /// 需要显示的起始和终止时间
        /// </summary>
        private DateTime TimeEnd;
        /// <summary>
        /// 查询数据库的后台工作组建
        /// </summary>
        private System.ComponentModel.BackgroundWorker BgWorker;
        /// <summary>
        /// 显示曲线的XY坐标
        /// </summary>
        public List<DataTable> XYPoints { get; private set; }
        /// <summary>
        /// 显示曲线对应的物质，由后台线程建好，结束时交给图表
        /// </summary>
        private List<VOCEntity> Items;
        /// <summary>
        /// 显示曲线对应的最大最小的值
        /// </summary>
        private double YMin = 0, YMax = 0;
        /// <summary>
        /// 最大值最小的坐标零点，用于，实时显示趋势
        /// </summary>
        private bool bAxis = false;

        /// <summary>
        /// 控件构造
        /// </summary>
        public CtrlWaveTotal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 控件初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtrlWaveTotal_Load(object sender, EventArgs e)
        {
            chartTotal1.XMin = 0;
            chartTotal1.ClearVOCItem();
            // Parsing the date-only string drops the time of day, so the default window runs from
            // today 00:00 to tomorrow 00:00 whatever the current time is.
            TimeStart = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            TimeEnd = DateTime.Parse(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
            // The worker is created here and not in the constructor, so Refresh, which reads
            // BgWorker.IsBusy, can only run after Load has run.
            BgWorker = new System.ComponentModel.BackgroundWorker();
            BgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(BgWorker_DoWork);
            BgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BgWorker_RunWorkerCompleted);
            BgWorker.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// 后台查询数据线程结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves the chart as it was.
            if (e.Cancelled)
            {

            }
            else if (e.Error != null)
            {
                // On an error the chart keeps its previous contents; the exception only goes to
                // trace output.
                System.Diagnostics.Trace.WriteLine(e.Error);
                return;
            }
            else
            {
                // SetXYAxis also rounds YMin and YMax in place, so button2_Click later restores
                // these rounded limits.
                SetXYAxis(); //设置坐标范围
                chartTotal1.ClearVOCItem();
                // This handler runs only after DoWork has returned, so Items and XYPoints are
                // complete here; XYPoints can hold fewer tables than Items when a substance
                // returned no result set.
                Items.ForEach(chartTotal1.AddItem);
                chartTotal1.Clear();
                chartTotal1.AddPoint(XYPoints);
                chartTotal1.Refresh();
            }
        }

        /// <summary>
        /// 查询数据的后台线程
        /// </summary>
        /// <remarks>
        /// 根据设定的查询条件查询数据库，将得到的数据显示到图中
        /// </remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread and writes Items, XYPoints, YMin, YMax and bAxis, which
            // the UI thread reads in RunWorkerCompleted.
            SQLiteOperate.VOCSqlite SQLdata = new SQLiteOperate.VOCSqlite(GlobalJALVEDOR.DataBasePath);
            SQLdata.open();     //打开数据库文件   
            // The item list is rebuilt on each query so the legend and colours follow the current
            // vocparamlist order; the chart takes it on the UI thread when the query ends.
            Items = new List<VOCEntity>();
            double value;
            foreach (VOCEntity p in GlobalJALVEDOR.vocparamlist) //将需要趋势显示的对象放入图表中
            {
                // Only the colour and name are copied into a new entity, so the chart receives new
                // objects and not the vocparamlist entries themselves.
                VOCEntity ventity = new VOCEntity();
                ventity.ColorR = p.ColorR;
                ventity.ColorG = p.ColorG;
                ventity.ColorB = p.ColorB;
                ventity.Name = p.Name;
                Items.Add(ventity);

                // ReturnData is read for this substance before the next select call.
                SQLdata.select(TimeStart.ToString("yyyy-MM-dd HH:mm:ss "), TimeEnd.ToString("yyyy-MM-dd HH:mm:ss"), p.Name);

                DataTable dt = new DataTable();
                dt.TableName = p.Name;
                // column1 holds DateTime ticks so the X values use the same unit as
                // chartTotal1.XMin and XMax, which SetXYAxis sets from TimeStart and TimeEnd
                // ticks.
                dt.Columns.Add("column1", System.Type.GetType("System.Int64"));
                dt.Columns.Add("column2", System.Type.GetType("System.Double"));

                // A substance with no result set gets no table; the others are still queried.
                if (SQLdata.ReturnData == null) continue;

                for (int i = 0; i < SQLdata.ReturnData.Count; i++)
                {
                    System.Data.DataRow dr = dt.NewRow();
                    // Time is stored as text and parsed back into ticks; a string DateTime.Parse
                    // rejects ends the whole run, and the exception reaches RunWorkerCompleted as
                    // e.Error.
                    dr[0] = DateTime.Parse(SQLdata.ReturnData[i].Time).Ticks;
                    value = SQLdata.ReturnData[i].value;
                    dr[1] = value;
                    dt.Rows.Add(dr);
                    // bAxis is reset only in Refresh, so the first value seen across all
                    // substances seeds both limits and later values widen them, giving one range
                    // for every series: values 3, 8, 1 give YMin 1 and YMax 8. With no rows at
                    // all, YMin and YMax keep their earlier values.
                    if (!bAxis)
                    {
                        YMin = value;
                        YMax = value;
                        bAxis = true;
                    }
                    else
                    {
                        if (YMin > value)
                        {
                            YMin = value;
                        }
                        if (YMax < value)
                        {
                            YMax = value;
                        }
                    }

                }
                // The table is added even when it has no rows, as long as ReturnData was not null.
                XYPoints.Add(dt);//保存XY坐标
            }
            SQLdata.close(); //关闭数据库
        }
        /// <summary>
        /// 强制刷新,启动后台线程刷新数据视图
        /// </summary>
        public override void Refresh()
        {
            // While a query is running the request is dropped, not queued, but base.Refresh still
            // repaints the control.
            if (!BgWorker.IsBusy)
            {
                bAxis = false;
                // A new list is made before the worker starts, so DoWork appends to an empty list
                // each run.
                XYPoints = new List<DataTable>();
                if (checkBox1.Checked)
                {
                    // The window ends at the next whole hour and spans three hours: at 14:20,
                    // AddHours(1) gives 15:20, the format cuts it to 15:00, and TimeStart becomes
                    // 12:00. While the box is checked this overrides the times set by
                    // button1_Click.
                    TimeEnd = DateTime.Parse(DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:00:00"));
                    TimeStart = TimeEnd.AddHours(-3);
                }
                BgWorker.RunWorkerAsync();
            }
            base.Refresh();
        }
        /// <summary>
        /// 计算并设置曲线对应的最大最小范围
        /// </summary>
        private void SetXYAxis()
        {
            // X limits are in ticks, matching column1 of each DataTable.
            chartTotal1.XMax = TimeEnd.Ticks;
            chartTotal1.XMin = TimeStart.Ticks;

            // 计算Y轴高低线
            // 最高标记为5.0的倍数
            double temp = 5;
            // YMax is raised to the first of 5, 15, 25, ... that is not below it: 12.3 becomes 15,
            // 4 becomes 5, and a maximum of 0 or less still becomes 5.
            while (true)
            {
                if (temp >= YMax)
                {
                    YMax = temp;
                    break;
                }
                temp += 10;
            }

            // 最低的标记位5.0的倍数
            temp = 0;
            // YMin is lowered to the first of 0, -5, -10, ... that is not above it: any YMin of 0
            // or more becomes 0, and -7 becomes -10.
            while (true)
            {
                if (temp <= YMin)
                {
                    YMin = temp;
                    break;
                }
                temp -= 5;
            }

            chartTotal1.YMin = YMin;
            chartTotal1.YMax = YMax;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            //取得控件设定的时间
            TimeStart = DateTime.Parse(dateTimePicker1.Value.ToString("yyyy-MM-dd HH:mm:00"));
            // Formatting with seconds fixed at 00 and parsing back drops seconds and milliseconds
            // from both picker values, so 10:15:42 becomes 10:15:00.
            TimeEnd = DateTime.Parse(dateTimePicker2.Value.ToString("yyyy-MM-dd HH:mm:00"));
            // If 实时趋势 is checked, Refresh replaces these times with the rolling three-hour window.
            Refresh();

        }

        /// <summary>
        /// 复位显示坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Restores the axes to the stored window and to the Y limits last rounded by
            // SetXYAxis, without querying again.
            chartTotal1.XMax = TimeEnd.Ticks;
            chartTotal1.XMin = TimeStart.Ticks;
            chartTotal1.YMin = YMin;
            chartTotal1.YMax = YMax;
            chartTotal1.Refresh();
        }

        /// <summary>
        /// 实时总趋势
        /// </summary>
        /// <remarks>
        /// 勾选后，曲线动态显示最近3个小时的数据
        /// </remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Fires on both checking and unchecking; once unchecked, Refresh keeps the last
            // TimeStart and TimeEnd, which are then the last rolling window until 查询 is pressed.
            Refresh();
        }

        /// <summary>
        /// 导出曲线图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 导出数据ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "csv files (*.csv)|*.csv";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            // The export queries the database again for TimeStart to TimeEnd instead of using
            // XYPoints, and writes one file per substance.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SQLiteOperate.VOCSqlite SQLdata = new SQLiteOperate.VOCSqlite(GlobalJALVEDOR.DataBasePath);
                SQLdata.open();     //打开数据库文件  
                string allFile = saveFileDialog1.FileName;
                // Split once before the loop, so every prefixed name is built from the path the
                // user chose and not from the previous prefixed name.
                string fileName = Path.GetFileName(allFile);
                string folderName = Path.GetDirectoryName(allFile);
                foreach (VOCEntity p in GlobalJALVEDOR.vocparamlist) //将需要趋势显示的对象放入图表中
                {
                    SQLdata.select(TimeStart.ToString("yyyy-MM-dd HH:mm:ss "), TimeEnd.ToString("yyyy-MM-dd HH:mm:ss"), p.Name);
                    // A substance with no result set ends the whole export here, so later
                    // substances get no file.
                    if (SQLdata.ReturnData == null) return;

                    // The substance name is prefixed to the chosen file name in the same folder:
                    // choosing C:\data\a.csv for substance X writes C:\data\X-a.csv, and the
                    // chosen path itself is not written.
                    saveFileDialog1.FileName = folderName + "\\" + fileName.Insert(0, p.Name + "-");
                    Stream myStream;                 
                    // OpenFile opens the path now held in FileName, creating or overwriting it.
                    if ((myStream = saveFileDialog1.OpenFile()) != null)
                    {
                        // ASCII encoding writes any non-ASCII character, such as a Chinese
                        // substance name, as '?'.
                        StreamWriter wt = new StreamWriter(myStream, Encoding.ASCII);
                        // The first line holds the window, the second the column headers, then one
                        // "time, value" row per record.
                        wt.WriteLine(TimeStart.ToString("yyyy-MM-dd HH:mm") + "," + TimeEnd.ToString("yyyy-MM-dd HH:mm"));
                        wt.WriteLine("time," + p.Name + "(PPM)");
                   
                        for (int i = 0; i < SQLdata.ReturnData.Count; i++)
                        {
                            // Values are rounded to one decimal with Math.Round's default midpoint
                            // rule, which rounds to even: 3.46 gives 3.5 and 2.25 gives 2.2.
                            string line = SQLdata.ReturnData[i].Time + ", " + Math.Round(SQLdata.ReturnData[i].value, 1).ToString();
                            wt.WriteLine(line);
                        }
                        wt.Flush();
                        wt.Close();
                        myStream.Close();
                    }
                    // Pauses one second after each substance on the UI thread, so exporting n
                    // substances keeps the control unresponsive for at least n seconds.
                    System.Threading.Thread.Sleep(1000);
                }
                SQLdata.close(); //关闭数据库
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chartTotal1_MouseUp(object sender, MouseEventArgs e)
        {
            // contextMenuStrip1 is not assigned to any control's ContextMenuStrip, so this handler
            // is the only way to open 导出数据.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {

                this.contextMenuStrip1.Show(this, e.Location);
            }
        }
    }

}
