/*
 * Drives the main window against the shipped settings files. It checks the startup state, feeds a
 * synthetic chromatogram until a run ends, and then checks the database rows, the raw data file
 * and the push data. It also replays a history file, zooms three charts by simulated mouse drags
 * and adds a calibration level through its modal dialog. Every test after the first builds the
 * form through StartAndShow. Results reach the assertions only through static state
 * (GlobalJALVEDOR, Globaldata, SharedSpace), which is why TestData's assembly attribute turns off
 * parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ModbusLib;
using SQLiteOperate;
using TelveZa;
using Xunit;

namespace GCAnalyzer.Tests
{
    /// <summary>
    /// The program's start, run handling, history and calibration, on the shipped settings.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The order matters: the shipped files are copied before Startup reads them, and PcVersion
        /// is set after Startup, so the form is built as WindowsCE whatever Startup left there.
        /// DoEvents processes the messages queued by Show before a test touches the controls.
        /// </summary>
        static FromMain StartAndShow()
        {
            TestData.ShippedFiles();
            Program.Startup();
            GlobalJALVEDOR.PcVersion = (int)GlobalJALVEDOR.Version.WindowsCE;
            var form = new FromMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Searches every descendant, not just direct children, and takes the first match. With no
        /// match, indexing the empty array throws; a control of another type fails the cast.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void Startup_loads_the_shipped_settings()
        {
            TestData.ShippedFiles();
            Program.Startup();
            // The shipped settings must hold exactly these two compounds, in this order.
            Assert.Equal(new[] { "CH4", "NMHC" }, GlobalJALVEDOR.vocparamlist.Select(v => v.Name));
            Assert.Equal(0.0006f, GlobalJALVEDOR.vocparamlist[0].BValue);
            Assert.Equal(2, GlobalJALVEDOR.vocparamlist[1].AdjustType);
            Assert.Equal(new[] { "CH4", "NMHC" }, GlobalJALVEDOR.IngredientList.Select(i => i.name));
            Assert.Equal("127.0.0.1", GlobalJALVEDOR.hostadd);
            Assert.True(GlobalJALVEDOR.tcpservice.isrun);
        }

        [Fact]
        public void A_run_end_records_the_results_the_raw_file_and_the_push_data()
        {
            using (FromMain form = StartAndShow())
            {
                // Backed off one second because the database window and the file name comparison
                // both use whole-second timestamps, which could otherwise fall just before the
                // run's own stamp.
                DateTime start = DateTime.Now.AddSeconds(-1);
                bool ended = false;
                // 2.3 minutes at 1200 points a minute is 2760 points, with peaks at 0.8 min (5 mV)
                // and 1.8 min (3 mV).
                foreach (double[] p in TestData.Signal(2.3, new[] { 0.8, 5.0 }, new[] { 1.8, 3.0 }))
                {
                    // The assignment keeps AddRunPoint's result and stops feeding at the first
                    // true; if it never returns true, ended stays false and the assertion below
                    // fails.
                    if (ended = form.AddRunPoint(p)) break;
                }
                Assert.True(ended);

                var db = new VOCSqlite(GlobalJALVEDOR.DataBasePath);
                db.open();
                // The query window runs from the backed-off start to one second past now, in the
                // same yyyy-MM-dd HH:mm:ss form.
                db.selectTimes(start.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss"));
                db.close();
                Assert.Contains(db.ReturnData, r => r.name == "CH4" && r.value > 5 && r.area > 10000);
                Assert.Contains(db.ReturnData, r => r.name == "NMHC" && r.value > 5);

                // The day folder is built from today's date as year, month and day levels under
                // the history path.
                string day = string.Format("{0}\\样气\\{1:yyyy}年\\{1:MM}月\\{1:dd}日", GlobalJALVEDOR.HistDataPath, DateTime.Now);
                // Raw files are named by a fixed-width yyyyMMddHHmmss stamp, so string order is
                // time order; for example, "20261201101010.txt" compares above "20261201101009".
                Assert.Contains(Directory.GetFiles(day), f => Path.GetFileName(f).CompareTo(start.ToString("yyyyMMddHHmmss")) >= 0);

                // zufen must carry the two compounds of this run.
                Assert.Equal(2, Globaldata.tcpGlobaldata.zufen);
                Assert.InRange(Globaldata.tcpGlobaldata.Ppm1, 5, 15);
                Assert.InRange(Globaldata.tcpGlobaldata.Ppm2, 5, 15);
                // The CH4 entry in SharedSpace must hold the same value as Ppm1, so both push
                // paths agree.
                Assert.Contains(SharedSpace.Data.listValue, d => d.name == "CH4" && d.vale == Globaldata.tcpGlobaldata.Ppm1);
            }
        }

        [Fact]
        public void History_shows_a_raw_data_file_with_its_peaks()
        {
            using (FromMain form = StartAndShow())
            {
                // A timestamp-style name with a single 3 mV peak at 1.8 min; the chart's FileName
                // is expected to be this bare name.
                string file = TestData.WriteRawFile(Path.Combine(TestData.TempDir(), "20261201101010.txt"),
                    TestData.Signal(2.3, new[] { 1.8, 3.0 }));
                form.ShowHistory(file);
                var chart = Find<CtrlHistChart>(form, "ctrlHistChart1");
                Assert.Equal("20261201101010.txt", chart.FileName);
                // 2.3 × 1200 = 2760, so every written line must be read back as a point.
                Assert.Equal(2760, chart.XYPoints.Count);
                VOCEntity nmhc = Assert.Single(chart.Entitys, v => v.Name == "NMHC");
                Assert.InRange(nmhc.Rtime, 1.79, 1.81);
                // Ties the computed value to the peak area by a factor of 0.001, compared to two
                // decimals.
                Assert.Equal(0.001 * nmhc.PeakArea, nmhc.Value, 2);
            }
        }

        /// <summary>
        /// Drags with the left button over the middle half of a chart's plot area and returns
        /// where the drag started and ended, as fractions of the plot's width.
        /// </summary>
        static double[] DragOverMiddleHalf(Control chart)
        {
            return Drag(chart, 0.25, 0.25, 0.75, 0.75);
        }

        /// <summary>
        /// Drags with the left button between two points given as fractions of a chart's plot
        /// area and returns where the drag started and ended, as fractions of the plot's width.
        /// </summary>
        static double[] Drag(Control chart, double fx1, double fy1, double fx2, double fy2)
        {
            // Reads the chart's private plot-bound fields by reflection; a chart without one of
            // these names makes GetField return null and the call throw.
            Func<string, float> axis = n => (float)chart.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
            float l = axis("GAxisLeft"), r = axis("GAxisRight"), t = axis("GAxisTop"), b = axis("GAxisBottom");
            // Fractions map linearly into the plot and are truncated to pixels; for example, with
            // l = 50, r = 450 and fx1 = 0.25, x1 = 150.
            int x1 = (int)(l + (r - l) * fx1), x2 = (int)(l + (r - l) * fx2), y1 = (int)(t + (b - t) * fy1), y2 = (int)(t + (b - t) * fy2);
            // Press at the start point, then move and release at the end point: one step of motion
            // between down and up.
            foreach (var ev in new[] { Tuple.Create("OnMouseDown", x1, y1), Tuple.Create("OnMouseMove", x2, y2), Tuple.Create("OnMouseUp", x2, y2) })
            {
                // The protected OnMouse* methods are invoked through Control, so any overrides in
                // the chart class run as they would for real input.
                typeof(Control).GetMethod(ev.Item1, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, ev.Item2, ev.Item3, 0) });
            }
            // Fractions are recomputed from the truncated pixels, so callers compare against the
            // drag actually made; with the numbers above, (150 − 50) / 400 = 0.25.
            return new double[] { (x1 - l) / (r - l), (x2 - l) / (r - l) };
        }

        [Fact]
        public void Dragging_zooms_the_live_and_the_trend_chart_and_a_flat_drag_keeps_the_history_range()
        {
            using (FromMain form = StartAndShow())
            {
                var live = Find<CtrlCurChart>(form, "ctrlCurChart1");
                // Automatic axes are turned off so that the maxima set next are not recomputed.
                live.XAxisAuto = live.YAxisAuto = false;
                live.XMax = 2.5;
                live.YMax = 9;
                // Refresh runs before the drag so the plot-bound fields match the new ranges when
                // Drag converts fractions to pixels.
                live.Refresh();
                double xmin = live.XMin, xspan = live.XMax - live.XMin;
                double[] f = DragOverMiddleHalf(live);
                // After the zoom, XMin must sit at the drag start within the old range, to within
                // 0.01.
                Assert.InRange(live.XMin, xmin + f[0] * xspan - 0.01, xmin + f[0] * xspan + 0.01);
                Assert.InRange(live.XMax, xmin + f[1] * xspan - 0.01, xmin + f[1] * xspan + 0.01);

                // The third tab is selected before chartTotal1 is used.
                Find<TabControl>(form, "tabControl1").SelectedIndex = 2;
                var trend = Find<ChartTotal>(form, "chartTotal1");
                trend.XMax = DateTime.Today.AddHours(5).Ticks;  // the 3-hour real-time window
                trend.XMin = DateTime.Today.AddHours(2).Ticks;
                trend.YMax = 15;
                trend.Refresh();
                long start = trend.XMin, span = trend.XMax - trend.XMin;
                f = DragOverMiddleHalf(trend);
                // The trend axis is in ticks, so the tolerance is one minute of ticks.
                Assert.InRange(trend.XMin, start + (long)(f[0] * span) - TimeSpan.TicksPerMinute, start + (long)(f[0] * span) + TimeSpan.TicksPerMinute);
                Assert.InRange(trend.XMax, start + (long)(f[1] * span) - TimeSpan.TicksPerMinute, start + (long)(f[1] * span) + TimeSpan.TicksPerMinute);
                // Adds an item to a chart that is never shown and disposes it; nothing is
                // asserted, so only an exception would fail here.
                using (var unshown = new ChartTotal()) unshown.AddItem(new VOCEntity { Name = "CH4" });

                // A drag along a line on the history chart leaves its Y range as it was.
                Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
                var hist = Find<CtrlHistChart>(form, "ctrlHistChart1");
                hist.XMax = 2.5;
                hist.YMax = 9;
                hist.Refresh();
                // Start and end share the same height, so the drag has no vertical extent.
                Drag(hist, 0.25, 0.5, 0.75, 0.5);
                // YMin is never set by the test, so 0 is the range the chart already had.
                Assert.Equal(new[] { 0.0, 9.0 }, new[] { hist.YMin, hist.YMax });
            }
        }

        [Fact]
        public void A_calibration_level_added_through_FromAdjustAdd_is_saved()
        {
            using (FromMain form = StartAndShow())
            {
                // The standard file is read up front and written back in finally, so later tests
                // see its original content.
                string std = GlobalJALVEDOR.FolderConfHist + "\\Calibrationdel.std";
                string saved = File.ReadAllText(std);
                string file = TestData.WriteRawFile(Path.Combine(TestData.TempDir(), "cal.txt"),
                    TestData.Signal(2.3, new[] { 0.8, 5.0 }, new[] { 1.8, 3.0 }));
                // AddCalibration blocks while its modal dialog is open. This Windows Forms timer
                // ticks on the UI thread inside that modal loop and polls every 200 ms for the
                // dialog.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<FromAdjustAdd>().FirstOrDefault();
                    var grid = dialog == null ? null : Find<DataGridView>(dialog, "dataGridView1");
                    // Until the dialog exists and its grid has at least two rows, the tick does
                    // nothing and waits for the next one.
                    if (grid == null || grid.Rows.Count < 2) return;
                    // Stopped before editing, so a later tick cannot fill the grid or click again
                    // while the dialog closes.
                    timer.Stop();
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        row.Cells["Column2"].Value = "10.00";
                        row.Cells["Column6"].Value = "pA";
                    }
                    // The click on button1 is expected to end the dialog so that AddCalibration
                    // returns.
                    Find<Button>(dialog, "button1").PerformClick();
                };
                timer.Start();
                try
                {
                    form.AddCalibration(file, "");
                    string text = File.ReadAllText(std);
                    // The saved file must contain a level line for the first compound with
                    // concentration 10.
                    Assert.Contains("ECCD0=0,浓度1,10,", text);
                    Assert.Equal(1, GlobalJALVEDOR.vocparamlist[0].AdjustPoint.Count);
                    // The measured area of the 5 mV CH4-window peak must land between 12000 and
                    // 18000.
                    Assert.InRange(GlobalJALVEDOR.vocparamlist[0].AdjustPoint[0].OrigData[0].Measured, 12000, 18000);
                    Assert.Equal("pA", GlobalJALVEDOR.vocparamlist[0].FIDUnit);
                }
                finally
                {
                    File.WriteAllText(std, saved);
                }
            }
        }
    }
}
