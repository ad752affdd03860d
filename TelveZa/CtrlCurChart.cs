/*
 * A Windows Forms control that plots a stream of (x, y) samples as a line chart, shades and labels
 * peaks for a list of entities, and lets the user zoom with a drawn box or pan by dragging.
 * Samples are appended under lockXYPoints, possibly from another thread, and a 500 ms timer
 * invalidates the control so new samples show up. Each paint runs in a fixed order: RefreshAxis
 * picks the axis ranges, DrawBorder sets the plot rectangle (GAxis*), XK and YK are derived from
 * both, points may be compressed into XYPointZoom, then areas, curve, peak labels and the zoom box
 * or pan are drawn. Drawing the curve records the data extents (YReal*, XReal*, XHist*) that the
 * next paint's RefreshAxis and a double-click reset read. Load creates the point and entity lists,
 * the pen and the timer, so the public methods need Load to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TelveZa
{
    /// <summary>
    /// 数据走势图
    /// </summary>
    public partial class CtrlCurChart : UserControl
    {
        /// <summary>
        /// XY点集
        /// </summary>
        public List<double[]> XYPoints { get; private set; }
        /// <summary>
        /// Rebuilt by every paint from XYPoints. DrawLines and DrawArea draw it instead of XYPoints
        /// only when it holds 100 or more points; otherwise it is left empty or small and the raw
        /// samples are drawn.
        /// </summary>
        private List<double[]> XYPointZoom { get; set; }

        /// <summary>
        /// X轴主分割线
        /// </summary>
        public int XMajorCount { get; set; }

        /// <summary>
        /// X轴次分割线
        /// </summary>
        public int XMinorCount { get; set; }

        /// <summary>
        /// Y轴主分割线
        /// </summary>
        public int YMajorCount { get; set; }

        /// <summary>
        /// Y轴次分割线
        /// </summary>
        public int YMinorCount { get; set; }

        private double xmax;

        /// <summary>
        /// Together with XMin this is the visible x range used by XK and the coordinate
        /// conversions; RefreshAxis overwrites it on every paint while XAxisAuto is true.
        /// </summary>
        public double XMax { get { return xmax; } set { xmax = value; } }
        /// <summary>
        /// Y轴最大值
        /// </summary>
        public double YMax { get; set; }
        /// <summary>
        /// X轴最小值
        /// </summary>
        public double XMin { get; set; }
        /// <summary>
        /// Y轴最小值
        /// </summary>
        public double YMin { get; set; }
        /// <summary>
        /// X轴标题
        /// </summary>
        public string XTitle { get; set; }
        /// <summary>
        /// Y轴标题
        /// </summary>
        public string YTitle { get; set; }
        /// <summary>
        /// 真实Y轴最大值
        /// </summary>
        public double YRealMax { get; set; }
        /// <summary>
        /// 真实Y轴最小值
        /// </summary>
        public double YRealMin { get; set; }
        /// <summary>
        /// 真实X轴最大值
        /// </summary>
        public double XRealMax { get; set; }
        /// <summary>
        /// 真实X轴最小值
        /// </summary>
        public double XRealMin { get; set; }
        /// <summary>
        /// 全部数据X轴最小值
        /// </summary>
        public double XHistMin { get; set; }
        /// <summary>
        /// 全部数据X轴最大值
        /// </summary>
        public double XHistMax { get; set; }
        
        /// <summary>
        /// 是否自动调节Y轴
        /// </summary>
        public bool YAxisAuto { get; set; }
        /// <summary>
        /// 是否自动调节X轴
        /// </summary>
        public bool XAxisAuto { get; set; }
        /// <summary>
        /// 线条颜色
        /// </summary>
        public Color LineColor { get; set; }
        /// <summary>
        /// 当前有效位置
        /// </summary>
        public int Pos { get; set; }
        /// <summary>
        /// 起始点Y坐标
        /// </summary>
        public double XStartY()
        {
            // Gives 0 both before Load has created the list and when it holds no samples;
            // otherwise the y of the first stored sample.
            if (XYPoints == null)
                return 0;
            if (XYPoints.Count > 0)
                return XYPoints[0][1];
            return 0;
        }
        /// <summary>
        /// Guards XYPoints between the Add methods, Clear and the paint, which compresses and draws
        /// the points while holding it.
        /// </summary>
        private object lockXYPoints = new object();
        /// <summary>
        /// Holds each accepted zoom box in the order it was drawn; mouse-up enqueues and
        /// double-click dequeues, so the earliest box comes back first.
        /// </summary>
        private Queue<XYPoint> myq = new Queue<XYPoint>();

        /// <summary>
        /// 是否能缩放
        /// </summary>
        public bool zoom { get; set; }

        /// <summary>
        /// 是否能平移
        /// </summary>
        public bool translation { get; set; }

        /// <summary>
        /// 是否显示网格线
        /// </summary>
        public bool GridLine { get; set; }

        /// <summary>
        /// 实体列表
        /// </summary>
        public List<VOCEntity> Entitys { get; private set; }

        /// <summary>
        /// Replaced in Load by a new Timer with a 500 ms interval and a Tick handler; that instance
        /// is the one Paint stops and restarts.
        /// </summary>
        private Timer timer = new Timer();
        public CtrlCurChart()
        {
            // The timer repaints twice a second, so double buffering with all painting done in
            // WM_PAINT keeps the redraws from flickering, and ResizeRedraw repaints the whole
            // control on resize.
            this.SetStyle(ControlStyles.ResizeRedraw
               | ControlStyles.AllPaintingInWmPaint
               | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void ClearVOCItem()
        {
            // Entitys is created in Load, so this and the other entity methods throw before Load
            // has run.
            Entitys.Clear();
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void AddItem(VOCEntity entity)
        {

            Entitys.Add(entity);
            // The list is kept sorted by VOCEntityComparer after each insert; DrawPeakMark picks
            // each label's height from its index, so this order decides where the first three
            // labels go.
            Entitys.Sort(new VOCEntityComparer());
        }

        /// <summary>
        /// 设置列表
        /// </summary>
        public void SetItem(List<VOCEntity> entitys)
        {
            // Builds a new list in which settings (time window, colour, name, units, weights,
            // visibility) come from the argument and peak results carry over from the existing
            // entry with the same name; a name not yet present gets zeroed results. Entitys is
            // only cleared and refilled after the whole loop, so an exception inside it leaves the
            // old list unchanged, and the same list instance is kept for other holders of Entitys.
            try
            {
                List<VOCEntity> lt = new List<VOCEntity>();
                foreach (VOCEntity voc in entitys)
                {
                    // Matching is by Name only; with duplicate names in Entitys the first match
                    // supplies the carried-over results.
                    int index = Entitys.FindIndex(s => s.Name == voc.Name);
                    VOCEntity v = new VOCEntity();
                    v.StartTime = voc.StartTime;
                    v.EndTime = voc.EndTime;
                    v.ColorR = voc.ColorR;
                    v.ColorG = voc.ColorG;
                    v.ColorB = voc.ColorB;
                    v.Name = voc.Name;
                    v.Visible = voc.Visible;
                    v.PeakAreaUnit = voc.PeakAreaUnit;
                    v.ValueUnit = voc.ValueUnit;
                    v.MWeight = voc.MWeight;
                    v.AtomicWeight = voc.AtomicWeight;
                    if (index == -1)
                    {
                        v.XPeakStart = 0;
                        v.XPeakEnd = 0;
                        v.PeakArea = 0;
                        v.PeakHeight = 0;
                        v.Value = 0;
                        v.TValue = 0;
                    }
                    else
                    {

                        v.XPeakStart = Entitys[index].XPeakStart;
                        v.XPeakEnd = Entitys[index].XPeakEnd;
                        v.PeakArea = Entitys[index].PeakArea;
                        v.PeakHeight = Entitys[index].PeakHeight;
                        v.Value = Entitys[index].Value;
                        v.TValue = Entitys[index].TValue;
                        v.ValueTime = Entitys[index].ValueTime;
                        v.Rtime = Entitys[index].Rtime;
                    }
                    lt.Add(v);
                }
                // Sorted before the swap so Entitys keeps the same order AddItem maintains.
                lt.Sort(new VOCEntityComparer());
                Entitys.Clear();
                Entitys.AddRange(lt);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        /// <summary>
        /// Copies the peak results of the argument onto every entry whose Name matches, not just
        /// the first; an unknown name changes nothing. Nothing is invalidated here, so the change
        /// appears on the next timer paint.
        /// </summary>
        public void SetPeak(VOCEntity entity)
        {
            for(int i=0;i<Entitys.Count;i++)
            {
                if (entity.Name == Entitys[i].Name)
                {
                    VOCEntity voc = Entitys[i];
                    voc.XPeakStart = entity.XPeakStart;
                    voc.XPeakEnd = entity.XPeakEnd;
                    voc.PeakHeight = entity.PeakHeight;
                    voc.PeakArea = entity.PeakArea;
                    voc.Value = entity.Value;
                    voc.TValue = entity.TValue;
                    voc.ValueTime = entity.ValueTime;
                    voc.Rtime = entity.Rtime;
                }
            }
        }

        #region 绘图函数

        /// <summary>
        /// 绘图函数
        /// </summary>
        private void CtrlCurChart_Paint(object sender, PaintEventArgs e)
        {
            // Paint drives the whole chart: each step below depends on fields set by the steps
            // before it in the same call.
            try
            {
                // The refresh timer is paused while painting and restarted after drawing, also
                // when a step throws.
                timer.Stop();
                // Must run before XK and YK are computed because it may replace XMin, XMax, YMin
                // and YMax; it reads the data extents recorded by the previous paint.
                RefreshAxis();
                // Sets GAxisLeft, GAxisRight, GAxisTop and GAxisBottom from the current control
                // size, which the scale factors below need.
                DrawBorder(e.Graphics);
                // DrawLines fills its point array starting at index Pos, so it has to start from 0
                // on every paint.
                Pos = 0;
                // Pixels per x unit. Example: a plot 500 px wide showing XMin 0 to XMax 10 gives
                // XK = 50.
                XK = (GAxisRight - GAxisLeft) / (float)(XMax - XMin);
                // Top minus bottom is negative, so YK is negative and larger values go up the
                // screen. Example: top 10, bottom 210, YMin 0, YMax 100 gives YK = -2.
                YK = (GAxisTop - GAxisBottom) / (float)(YMax - YMin);
                // A zero-width range divides by zero; the factor is set to 0, which the GetG* and
                // GetReal* methods treat as a fallback case instead of scaling.
                if (float.IsInfinity(XK) || float.IsNaN(XK))
                {
                    XK = 0;
                }
                if (float.IsInfinity(YK) || float.IsNaN(YK))
                {
                    YK = 0;
                }
                // Points may be added from another thread, so they are compressed and drawn under
                // the lock.
                lock (lockXYPoints)
                {
                    //数据点压缩显示
                    if (XYPointZoom == null)
                        XYPointZoom = new List<double[]>();
                    else
                        XYPointZoom.Clear();
                    //显示比例大于1:2时,压缩数据
                    if (((float)XYPoints.Count / (GAxisRight - GAxisLeft)) > 2
                        && XK < (GAxisRight - GAxisLeft)
                        && XK > 0)
                    {
                        // Reached only when there are more than two samples per pixel of plot
                        // width (1200 samples over 500 px gives 2.4) and XK lies between 0 and the
                        // plot width, which holds when the visible x range is wider than one unit.
                        // Otherwise XYPointZoom stays empty and the raw samples are drawn.
                        List<double[]> points = new List<double[]>();
                        // Holds the previous sample so each sample is compared with its neighbour,
                        // not with the start of the run.
                        double[] p = new double[] { 0, 0 };
                        for (int i = 0; i < XYPoints.Count; i++)
                        {
                            // The first sample seeds p and goes into the compressed list
                            // unchanged.
                            if (i == 0)
                            {
                                p[0] = XYPoints[0][0];
                                p[1] = XYPoints[0][1];
                                XYPointZoom.Add(new double[] { p[0], p[1] });
                            }
                            else
                            {
                                // A sample whose y differs from the previous sample's y by more
                                // than 0.005 is kept as is. Runs of near-flat samples are buffered,
                                // and the buffer is flushed once it holds 16 points or the last
                                // sample is reached. Peaks keep their shape while flat baseline
                                // collapses to averages; the first and last samples are always
                                // kept.
                                if ((Math.Abs(p[1] - XYPoints[i][1]) > 0.005) || points.Count > 15 || i == XYPoints.Count - 1)
                                {
                                    // The buffered run is replaced by one point at the mean of its
                                    // x and y. Example: (1, 2), (2, 2.001), (3, 2.002) become (2,
                                    // 2.001).
                                    if (points.Count > 0)
                                    {
                                        double x = 0;
                                        double y = 0;
                                        for (int j = 0; j < points.Count; j++)
                                        {
                                            x += points[j][0];
                                            y += points[j][1];
                                        }
                                        x /= points.Count;
                                        y /= points.Count;
                                        XYPointZoom.Add(new double[] { x, y });
                                        points.Clear();
                                    }
                                    // After the run's average, the sample that ended the run is
                                    // kept unchanged, so a jump is never averaged into the flat
                                    // part before it.
                                    XYPointZoom.Add(new double[] { XYPoints[i][0], XYPoints[i][1] });
                                }
                                else
                                {
                                    // A near-flat sample waits in the buffer until the run is
                                    // flushed.
                                    points.Add(new double[] { XYPoints[i][0], XYPoints[i][1] });
                                }
                                // Updating p on every step means a slow drift of up to 0.005 per
                                // sample never ends a run on its own; only the 16-point limit
                                // flushes it.
                                p[0] = XYPoints[i][0];
                                p[1] = XYPoints[i][1];
                            }
                        }
                    }
                    // Areas are filled first so the curve is drawn on top of them; labels and the
                    // zoom box or pan come last.
                    DrawArea(e.Graphics);
                    PenLine.Color = LineColor;
                    DrawLines(e.Graphics);
                    DrawPeakMark(e.Graphics);
                    DrawOther(e.Graphics);
                }
                timer.Start();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                timer.Start();
            }
        }
        /// <summary>
        /// Runs once when the control loads and sets up everything the other methods read: the
        /// lists, the pen, axis defaults and the refresh timer.
        /// </summary>
        private void CtrlCurChart_Load(object sender, EventArgs e)
        {
            this.BackColor = Color.White;
            label1.Text = "x=0,y=0";
            // Created here, not in the constructor; Paint, Clear and the Add methods dereference
            // these lists.
            XYPoints = new List<double[]>();
            Entitys = new List<VOCEntity>();
            // The pen starts from LineColor; each paint gives it the current LineColor.
            LineColor = Color.Red;
            PenLine = new Pen(LineColor, 1);
            PenLine.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            PenLine.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            PenLine.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            // Tick defaults; DrawBorder replaces XMinorCount on every paint, and its y loop marks
            // every fifth tick as major.
            YMajorCount = 5;
            YMinorCount = 5;
            
            XMajorCount = 5;
            XMinorCount = 5;
            XTitle = "时间轴";
            YTitle = "信号强度";

            // Started for the first time at the end of the first paint, not here.
            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(Timer_Tick);

            // Releases the pen created above when the control is disposed.
            this.Disposed += new EventHandler(CtrlCurChart_Disposed);
        }

        /// <summary>
        /// 释放画笔
        /// </summary>
        private void CtrlCurChart_Disposed(object sender, EventArgs e)
        {
            // PenLine is null when Load never ran.
            if (PenLine != null)
                PenLine.Dispose();
        }

        /// <summary>
        /// Callers that add points do not invalidate, so this twice-a-second repaint is what makes
        /// new samples appear.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.Invalidate();
        }
        private void RefreshAxis()
        {
            // With YAxisAuto the range is padded by a tenth of the data span, at least 1, then
            // rounded to whole numbers and widened so its size is a multiple of 5. Example: data 3
            // to 47 gives span 4.4, range -1.4 to 51.4, rounded -1 to 51 (size 52), and YMax
            // becomes 54 so the size is 55.
            if (YAxisAuto)
            {
                double span = (YRealMax - YRealMin) / 10;
                if (span < 1)
                {
                    span = 1;
                }
                YMin = YRealMin - span;
                YMax = YRealMax + span;
                // A padded range of 1 or less is left unrounded.
                if (YMax - YMin > 1)
                {
                    YMin = Math.Round(YMin, 0);
                    YMax = Math.Round(YMax, 0);
                    if ((YMax - YMin) % 5 != 0)
                        YMax += (5 - (YMax - YMin) % 5);
                }
            }

            // Each end goes outward to the nearest whole or half unit. Example: XHistMax 12.3
            // rounds to 12, which is below it, so XMax is 12.5; 12.7 rounds to 13, which is kept.
            // XHistMin 2.6 gives 2.5, 2.3 gives 2.
            if (XAxisAuto)
            {
                // XHistMin and XHistMax start at 0 and are only widened while drawing, so unless a
                // caller sets them the auto x range always includes 0.
                double Xhistmax = Math.Round(XHistMax, 0);
                if (Xhistmax >= XHistMax)
                    XMax = Xhistmax;
                else
                    XMax = Xhistmax + 0.5;
                Xhistmax = Math.Round(XHistMin, 0);
                if (Xhistmax <= XHistMin)
                    XMin = Xhistmax;
                else
                    XMin = Xhistmax - 0.5;
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // Removes every sample and zeroes each entity's peak results while keeping the
            // entities and their settings. The zoom queue and the XHistMin/XHistMax range are left
            // as they are.
            lock (lockXYPoints)
            {
                XYPoints.Clear();
            }
            for (int i = 0; i < Entitys.Count; i++)
            {
                VOCEntity vd = Entitys[i];
                vd.XPeakStart = 0;
                vd.XPeakEnd = 0;
                vd.PeakHeight = 0;
                vd.PeakArea = 0;
                vd.Value = 0;
                vd.TValue = 0;
                vd.Rtime = 0;
            }
            // Repaints at once instead of waiting for the timer.
            this.Invalidate();
        }

        /// <summary>
        /// 添加点
        /// </summary>
        public void AddPoint(double x, double y)
        {
            // Takes the lock because a paint may be reading the list at the same moment; the point
            // shows up on the next timer paint.
            double[] d = new double[2] { x, y };
            lock (lockXYPoints)
            {
                XYPoints.Add(d);
            }
        }

        /// <summary>
        /// 添加点列表
        /// </summary>
        public void AddPointList(List<double[]> list)
        {
            if (list == null)
                return;
            lock (lockXYPoints)
            {
                // The arrays in the list are stored as they are, so later changes to them by the
                // caller show in the chart.
                XYPoints.AddRange(list);
            }
        }

        /// <summary>
        /// 批量添加数据点
        /// </summary>
        public void AddPoints(DataTable dt)
        {
            if (dt == null)
                return;
            lock (lockXYPoints)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Columns 0 and 1 are unboxed directly to double, so a cell holding another
                    // type or DBNull throws out of this method, and the rows added before it stay
                    // in the list.
                    double[] d = new double[2] { (double)dt.Rows[i][0], (double)dt.Rows[i][1] };
                    XYPoints.Add(d);
                }
            }
        }

        /// <summary>
        /// Every drawing step checks this: the plot rectangle must be at least 10 px wide and high,
        /// or nothing but the border calculation happens.
        /// </summary>
        private bool DrawCheck()
        {
            return (GAxisRight - GAxisLeft >= 10 && GAxisBottom - GAxisTop >= 10);
        }

        #region 画坐标轴

        /// <summary>
        /// Pixel edges of the plot rectangle, set by DrawBorder on each paint and used between
        /// paints by the mouse handlers and coordinate conversions.
        /// </summary>
        private float GAxisLeft;
        private float GAxisRight;
        private float GAxisTop;
        private float GAxisBottom;

        /// <summary>
        /// 画坐标轴
        /// </summary>
        private void DrawBorder(Graphics g)
        {
            try
            {
                // Clips to the whole control because ticks, labels and titles lie outside the plot
                // rectangle that later steps clip to.
                g.Clip = new Region(new RectangleF()
                {
                    X = 0,
                    Y = 0,
                    Width = this.Size.Width,
                    Height = this.Size.Height
                });
                // Negative tick counts are replaced by 1; zero is left as is.
                if (XMajorCount < 0)
                    XMajorCount = 1;
                if (YMajorCount < 0)
                    YMajorCount = 1;
                if (XMinorCount < 0)
                    XMinorCount = 1;
                if (YMinorCount < 0)
                    YMinorCount = 1;
                Pen penDot = new Pen(Color.Black, 0.5f);
                penDot.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

                Font font = new Font("宋体", 10);
                // Margins are sized from sample strings: the width of "0000.000" reserves room for
                // y labels, the text height for the vertical y title, and the width of "00.00"
                // centres x labels under their ticks.
                SizeF ms = g.MeasureString("0000.000", font);
                float maxy = ms.Width;
                float maxh = ms.Height;
                float maxx = g.MeasureString("00.00", font).Width;

                // Left margin is 10 px plus the y label width plus one text height for the
                // vertical title; the bottom margin leaves two text lines and 20 px for x labels
                // and the x title.
                GAxisLeft = 10 + maxy + maxh;
                GAxisTop = 10;
                GAxisRight = this.Size.Width - 10;
                GAxisBottom = this.Size.Height - maxh - maxh - 20;

                if (DrawCheck())
                {
                    g.DrawRectangle(Pens.Black, GAxisLeft, GAxisTop, GAxisRight - GAxisLeft, GAxisBottom - GAxisTop);

                    // h is the value step between labelled y ticks and hspan the pixel step
                    // between all y ticks. Example: YMin 0, YMax 100, five major ticks gives h =
                    // 20; a 200.5 px plot with 5 × 5 ticks gives hspan = 8.
                    float h = (float)(YMax - YMin) / (YMajorCount);
                    double height = YMin;
                    // Taking 0.5 px off the height leaves the last step just below the top edge,
                    // so float rounding cannot push it past GAxisTop and drop the top tick.
                    float hspan = (GAxisBottom - GAxisTop - 0.5f) / (YMajorCount * YMinorCount) ;
                    float hnow = GAxisBottom;
                    int count = 0;
                    // Walks up from the bottom edge; each major step draws a long tick on both
                    // sides, an optional grid line and the value label centred on the tick.
                    while (hnow >= GAxisTop)
                    {
                        if (count == 0)
                        {
                            g.DrawLine(Pens.Black, GAxisLeft - 5, hnow, GAxisLeft + 5, hnow);
                            g.DrawLine(Pens.Black, GAxisRight - 5, hnow, GAxisRight, hnow);
                            if (GridLine)
                            {
                                g.DrawLine(penDot, GAxisLeft, hnow, GAxisRight, hnow);
                            }
                            g.DrawString(string.Format("{0:0.00}", height), font,
                                Brushes.Black, new PointF(GAxisLeft - maxy, hnow - maxh / 2));
                            height += h;
                        }
                        else
                        {
                            g.DrawLine(Pens.Black, GAxisLeft - 2, hnow, GAxisLeft + 2, hnow);
                            g.DrawLine(Pens.Black, GAxisRight - 2, hnow, GAxisRight, hnow);
                        }
                        count++;
                        // Major ticks wrap at a literal 5 here, not at YMinorCount.
                        if (count == 5)
                            count = 0;
                        hnow -= hspan;
                    }

                    // The value step per labelled x tick, rounded to two decimals; its last
                    // significant digit decides the minor count.
                    double w = Math.Round((XMax - XMin) / (XMajorCount), 2);
                    double width = XMin;
                    int i;
                    // An even last digit gives 4 minor steps, an odd one 5. Example: w = 2 gives
                    // 4; w = 2.5 (250, last significant digit 5) gives 5; w = 0.25 gives 5. A
                    // caller's XMinorCount is replaced on every paint.
                    if (w * 100 % 10 == 0)
                    {
                        if (w * 100 % 100 == 0)
                        {
                            i = (int)w % 2;
                        }
                        else
                            i = (int)(w * 10) % 2;
                    }
                    else
                        i = (int)(w * 100) % 2;
                    if (i == 0)
                        XMinorCount = 4;
                    else
                        XMinorCount = 5;
                    // Same 0.5 px margin as the y axis so the right-hand tick is not lost to
                    // rounding.
                    float wspan = (GAxisRight - GAxisLeft - 0.5f) / (XMajorCount * XMinorCount);

                    float wnow = GAxisLeft;
                    count = 0;
                    // Walks from the left edge; a tick is major whenever count wraps at
                    // XMinorCount, and only major ticks get a label.
                    while (wnow <= GAxisRight)
                    {
                        if (count == 0)
                        {
                            g.DrawLine(Pens.Black, wnow, GAxisBottom - 5, wnow, GAxisBottom + 5);
                            g.DrawLine(Pens.Black, wnow, GAxisTop + 5, wnow, GAxisTop);
                            if (GridLine)
                            {
                                g.DrawLine(penDot, wnow, GAxisTop, wnow, GAxisBottom);
                            }
                            g.DrawString(string.Format("{0:0.00}", width), font,
                               Brushes.Black, new PointF(wnow - maxx / 2, GAxisBottom + maxh / 2));
                            width += w;
                        }
                        else
                        {
                            g.DrawLine(Pens.Black, wnow, GAxisBottom - 2, wnow, GAxisBottom + 2);
                            g.DrawLine(Pens.Black, wnow, GAxisTop + 2, wnow, GAxisTop);
                        }
                        count++;
                        if (count == XMinorCount)
                            count = 0;
                        wnow += wspan;
                    }

                    // Centred on the control width, about half a text line and 10 px above the
                    // bottom edge.
                    if (!string.IsNullOrEmpty(XTitle))
                    {
                        ms = g.MeasureString(XTitle, font);
                        g.DrawString(XTitle, font, Brushes.Black,
                            this.Size.Width / 2 - ms.Width / 2, this.Size.Height - ms.Height / 2 - 10);
                    }
                    if (!string.IsNullOrEmpty(YTitle))
                    {
                        StringFormat sFormat = new StringFormat();
                        sFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                        // Drawn vertically at x = 5 and centred by estimating its height as one
                        // text height per character.
                        g.DrawString(YTitle, font, Brushes.Black, 5,
                            this.Size.Height / 2 - maxh * YTitle.Length / 2, sFormat);
                    }
                    penDot.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        #endregion

        #region 画曲线
        /// <summary>
        /// Draws the raw samples segment by segment from index Pos, clipped to the plot, updating
        /// the real and history extents as it goes.
        /// </summary>
        private void DrawLine(Graphics g)
        {
            if (!DrawCheck())
                return;
            g.Clip = new Region(new RectangleF()
            {
                X = GAxisLeft,
                Y = GAxisTop,
                Width = GAxisRight - GAxisLeft,
                Height = GAxisBottom - GAxisTop
            });
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            float[] point = null;
            int cnt = XYPoints.Count;
            try
            {
                // The real extents restart from the first sample so they describe the current
                // data, not earlier paints.
                if (cnt > 0)
                {
                    double[] bp = XYPoints[0];
                    YRealMax = bp[1];
                    YRealMin = bp[1];
                    XRealMin = bp[0];
                    XRealMax = XYPoints[XYPoints.Count - 1][0];
                }
                // Each new screen point is joined to the previous one; the first point only seeds
                // the line.
                while (Pos < cnt)
                {
                    double[] pt = XYPoints[Pos];
                    if (XHistMin > pt[0])
                        XHistMin = pt[0];
                    if (XHistMax < pt[0])
                        XHistMax = pt[0];
                    if (pt[0] >= XMin || pt[0] <= XMax)
                    {
                        if (YRealMax < pt[1])
                            YRealMax = pt[1];
                        if (YRealMin > pt[1])
                            YRealMin = pt[1];
                    }
                    float y = GetGY(pt[1]);
                    float x = GetGX(pt[0]);
                    if (float.IsInfinity(y) || float.IsNaN(y))
                    {
                        y = 0;
                    }
                    if (float.IsInfinity(x) || float.IsNaN(x))
                    {
                        x = 0;
                    }
                    if (point != null)
                    {
                        g.DrawLine(PenLine, point[0], point[1],x, y);
                    }
                    point = new float[2] { x, y };
                    Pos++;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion

        #region 画曲线点数组
        /// <summary>
        /// Draws the curve with one DrawLines call from the compressed points when there are at
        /// least 100 of them, otherwise from the raw samples, and records the data extents that
        /// RefreshAxis and double-click use.
        /// </summary>
        private void DrawLines(Graphics g)
        {
            // The list chosen here is read while Paint holds lockXYPoints, so it does not change
            // during the walk.
            List<double[]> pointzoom = new List<double[]>();
            if (!DrawCheck())
                return;
            if (XYPointZoom == null)
                pointzoom = XYPoints;
            if (XYPointZoom.Count < 100)
                pointzoom = XYPoints;
            else
            {
                pointzoom = XYPointZoom;
            }
            // Clipping to the plot rectangle cuts off the parts of the curve outside a zoomed or
            // panned range.
            g.Clip = new Region(new RectangleF()
            {
                X = GAxisLeft,
                Y = GAxisTop,
                Width = GAxisRight - GAxisLeft,
                Height = GAxisBottom - GAxisTop
            });
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            PointF pvalue = new PointF();
            int cnt = pointzoom.Count;
            try
            {
                // XRealMin and XRealMax are taken from the first and last point's x; the y extents
                // restart from the first point and are widened during the walk.
                if (cnt > 0)
                {
                    double[] bp = pointzoom[0];
                    YRealMax = bp[1];
                    YRealMin = bp[1];
                    XRealMin = bp[0];
                    XRealMax = pointzoom[pointzoom.Count - 1][0];
                }
                // One slot per point; slots are filled by index Pos, which Paint reset to 0, so
                // the array lines up with the list.
                PointF[] fpoints = new PointF[cnt];
                while (Pos < cnt)
                {
                    double[] pt = pointzoom[Pos];
                    if (XHistMin > pt[0])
                        XHistMin = pt[0];
                    if (XHistMax < pt[0])
                        XHistMax = pt[0];
                    if (pt[0] >= XMin || pt[0] <= XMax)
                    {
                        if (YRealMax < pt[1])
                            YRealMax = pt[1];
                        if (YRealMin > pt[1])
                            YRealMin = pt[1];
                    }
                    float y = GetGY(pt[1]);
                    float x = GetGX(pt[0]);
                    if (float.IsInfinity(y) || float.IsNaN(y))
                    {
                        y = 0;
                    }
                    if (float.IsInfinity(x) || float.IsNaN(x))
                    {
                        x = 0;
                    }
                    pvalue.X = x;
                    pvalue.Y = y;
                    // Infinite or NaN screen values were replaced by 0 above, so the array never
                    // holds them.
                    fpoints[Pos] = pvalue;
                    Pos++;
                }
                // Graphics.DrawLines needs at least two points, so a single sample draws nothing.
                if (fpoints.Length > 1)
                    g.DrawLines(PenLine, fpoints);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion

        /// <summary>
        /// 峰值被选中时
        /// </summary>
        private void DrawLineSelect(Graphics g)
        {
            // Draws the curve segment by segment like DrawLine, but above 1200 samples it first
            // averages groups of samples within the visible x range.
            if (!DrawCheck())
                return;
            RectangleF rect = new RectangleF();
            rect.X = GAxisLeft;
            rect.Y = GAxisTop;
            rect.Width = GAxisRight - GAxisLeft;
            rect.Height = GAxisBottom - GAxisTop;
            g.Clip = new Region(rect);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            float[] point = null;
            List<double[]> cpoints = new List<double[]>();
            bool end = false;
            int cnt = XYPoints.Count;
            try
            {
                if (cnt > 0)
                {
                    double[] bp = XYPoints[0];
                    YRealMax = bp[1];
                    YRealMin = bp[1];
                    XRealMin = bp[0];
                    XRealMax = XYPoints[XYPoints.Count - 1][0];
                }
                // start is the first sample at or after XMin and end1 the first at or after XMax,
                // falling back to the first and last index when none matches.
                if (cnt > 1200)
                {
                    int start = XYPoints.FindIndex(s => s[0] >= XMin);
                    int end1 = XYPoints.FindIndex(s => s[0] >= XMax);
                    if (start == -1)
                        start = 0;
                    if (end1 == -1)
                        end1 = cnt - 1;
                    // Samples per pixel of plot width. Example: 3000 samples in range over 500 px
                    // gives span 6.
                    int span = (int)Math.Round((double)((end1 - start) / rect.Width), 0);
                    // Averages span samples from index i into one point, then moves i on by span
                    // plus the loop's own increment; with span 6, samples i to i+5 are averaged
                    // and the next group starts at i+7.
                    for (int i = start; i < end1; i++)
                    {
                        double x = XYPoints[i][0];
                        double y = XYPoints[i][1];
                        for (int n = 1; n < span; n++)
                        {
                            x += XYPoints[i + n][0];
                            y += XYPoints[i + n][1];
                        }
                        x = x / span;
                        y = y / span;
                        i = i + span;
                        cpoints.Add(new double[] { x, y });
                    }

                    cnt = cpoints.Count;
                    end = true;
                }
                // With end set, the averaged list replaces XYPoints and cnt is its length.
                while (Pos < cnt)
                {
                    double[] pt;
                    if (end)
                        pt = cpoints[Pos];
                    else
                        pt = XYPoints[Pos];
                    if (XHistMin > pt[0])
                        XHistMin = pt[0];
                    if (XHistMax < pt[0])
                        XHistMax = pt[0];
                    if (pt[0] >= XMin || pt[0] <= XMax)
                    {
                        if (YRealMax < pt[1])
                            YRealMax = pt[1];
                        if (YRealMin > pt[1])
                            YRealMin = pt[1];
                    }
                    float y = GetGY(pt[1]);
                    float x = GetGX(pt[0]);
                    if (float.IsInfinity(y) || float.IsNaN(y))
                    {
                        y = 0;
                    }
                    if (float.IsInfinity(x) || float.IsNaN(x))
                    {
                        x = 0;
                    }
                    if (point != null)
                    {
                        g.DrawLine(PenLine, point[0], point[1], x, y);
                    }
                    else
                    {
                        point = new float[2];
                    }
                    point[0] = x;
                    point[1] = y;
                    Pos++;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// 画峰面积
        /// </summary>
        private void DrawArea(Graphics g)
        {
            // For each visible entity, fills the area between the curve and the straight chord
            // joining the curve at XPeakStart and XPeakEnd, using the same point list DrawLines
            // will draw.
            List<double[]> pointzoom = new List<double[]>();
            if (!DrawCheck())
                return;
            if (XYPointZoom == null)
                pointzoom = XYPoints;
            if (XYPointZoom.Count < 100)
                pointzoom = XYPoints;
            else
            {
                pointzoom = XYPointZoom;
            }
            g.Clip = new Region(new RectangleF()
            {
                X = GAxisLeft,
                Y = GAxisTop,
                Width = GAxisRight - GAxisLeft,
                Height = GAxisBottom - GAxisTop
            });
            // val keeps the last sample looked at, so after the loop it says whether the data has
            // passed the peak's end.
            double[] val = null;
            int Cnt = 0;
            // Paint already holds this lock; C# locks are re-entrant for the same thread, so this
            // does not block.
            lock (lockXYPoints)
            {
                Cnt = pointzoom.Count;
            }
            try
            {
                // Color.FromArgb throws for components outside 0 to 255, and the catch below then
                // skips the remaining entities.
                for (int j = 0; j < Entitys.Count; j++)
                {
                    VOCEntity vd = Entitys[j];
                    if (vd.Visible)
                    {
                        Color c = Color.FromArgb(vd.ColorR, vd.ColorG, vd.ColorB);
                        Brush br = new SolidBrush(c);
                        List<PointF> par = new List<PointF>();
                        for (int i = 0; i < Cnt; i++)
                        {
                            val = pointzoom[i];
                            // Samples before XPeakStart are skipped and the walk stops at the
                            // first sample past XPeakEnd, so only points inside the peak window
                            // are collected.
                            if (val[0] >= vd.XPeakStart)
                            {
                                PointF pval = new PointF();
                                pval.Y = GetGY(val[1]);
                                pval.X = GetGX(val[0]);
                                if (val[0] > vd.XPeakEnd)
                                    break;
                                par.Add(pval);
                            }
                        }
                        if (val != null)
                        {
                            // The area is filled only once a sample beyond XPeakEnd exists and the
                            // polygon has more than two points, so a peak still being recorded, or
                            // one with both limits at 0 after Clear, is not filled.
                            if (val[0] > vd.XPeakEnd && par.Count > 2)
                            {
                                g.FillPolygon(br, par.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// 画峰标签
        /// </summary>
        private void DrawPeakMark(Graphics g)
        {
            // Draws a coloured bracket over each entity's StartTime to EndTime window with three
            // centred lines of text above it: area, retention time in minutes, and name with
            // value.
            if (!DrawCheck())
                return;
            try
            {
                // Clipping to the whole control lets label text run outside the plot rectangle.
                g.Clip = new Region(new RectangleF()
                {
                    X = 0,
                    Y = 0,
                    Width = this.Size.Width,
                    Height = this.Size.Height
                });
                // The plot height is cut into fifths to set the bracket height. Example: bottom
                // 210, top 10 gives span 40, so entity 0 sits at y 130, entity 1 at 50, entity 2
                // at 90.
                float span = (GAxisBottom - GAxisTop) / 5;
                float gy = GAxisBottom;
                for (int i = 0; i < Entitys.Count; i++)
                {
                    VOCEntity vd = Entitys[i];
                    // The label takes the same colour as the area fill in DrawArea.
                    Color cl = Color.FromArgb(vd.ColorR, vd.ColorG, vd.ColorB);
                    Pen pen = new Pen(cl);
                    // Only the first three entities get their own height; later ones keep the
                    // height of the previous entity, so from the third on they share it.
                    if (i == 0)
                    {
                        gy = GAxisBottom - 2 * span;
                    }
                    else if (i == 1)
                    {
                        gy = GAxisBottom - 4 * span;
                    }
                    else if (i == 2)
                    {
                        gy = GAxisBottom - 3 * span;
                    }
                    float start = GetGX(vd.StartTime);
                    float end = GetGX(vd.EndTime);
                    // Drawn only when both ends of the window fall inside the plot horizontally;
                    // visibility is not checked here, unlike in DrawArea.
                    if (start >= GAxisLeft && end <= GAxisRight)
                    {
                        g.DrawLine(pen, start, gy, end, gy);
                        g.DrawLine(pen, start, gy, start, gy + 3);
                        g.DrawLine(pen, end, gy, end, gy + 3);
                        Font font = new Font("宋体", 9);
                        // The three lines are centred on the bracket's midpoint and stacked upward
                        // from gy by one, two and three text heights.
                        string st = string.Format("area:{0:0.00} {1}", vd.PeakArea, vd.PeakAreaUnit);
                        SizeF ss = g.MeasureString(st, font);
                        StringFormat format = new StringFormat();
                        format.LineAlignment = StringAlignment.Center;
                        format.Alignment = StringAlignment.Center;
                        float xadj = start + (end - start) / 2;
                        g.DrawString(st, font, new SolidBrush(cl),
                            xadj, gy - 3 * ss.Height, format);
                        st = string.Format("time:{0:0.00} min", vd.Rtime);
                        g.DrawString(st, font, new SolidBrush(cl),
                            xadj, gy - 2 * ss.Height, format);
                        st = string.Format("{0}:{1:0.00}", vd.Name, vd.Value);
                        g.DrawString(st, font, new SolidBrush(cl),
                            xadj, gy - ss.Height, format);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// 画缩放框及处理平移
        /// </summary>
        private void DrawOther(Graphics g)
        {
            // Draws the dotted zoom box while a zoom drag is in progress, and applies a pan step
            // while a pan drag is in progress.
            if (!DrawCheck())
                return;
            try
            {
                // 0 marks an unset mouse position, so no box is drawn until both corners are
                // known. MouseMove does not invalidate, so the box follows the mouse only as the
                // control repaints, for example on timer ticks.
                if (dragging && zoom)
                {
                    if (MouseStart.X > 0 && MouseStart.Y > 0 && MouseEnd.X > 0 && MouseEnd.Y > 0)
                    {
                        g.Clip = new Region(new RectangleF()
                        {
                            X = 0,
                            Y = 0,
                            Width = this.Size.Width,
                            Height = this.Size.Height
                        });
                        Pen penDot = new Pen(Color.Black, 0.5f);
                        penDot.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        // The corners are ordered in four cases so the rectangle always starts at
                        // its top-left corner with positive width and height.
                        if (MouseStart.X <= MouseEnd.X)
                        {
                            if (MouseStart.Y <= MouseEnd.Y)
                            {
                                g.DrawRectangle(penDot, MouseStart.X, MouseStart.Y,
                                    MouseEnd.X - MouseStart.X, MouseEnd.Y - MouseStart.Y);
                            }
                            else
                            {
                                g.DrawRectangle(penDot, MouseStart.X, MouseEnd.Y,
                                    MouseEnd.X - MouseStart.X, MouseStart.Y - MouseEnd.Y);
                            }
                        }
                        else
                        {
                            if (MouseStart.Y <= MouseEnd.Y)
                            {
                                g.DrawRectangle(penDot, MouseEnd.X, MouseStart.Y,
                                     MouseStart.X - MouseEnd.X, MouseEnd.Y - MouseStart.Y);
                            }
                            else
                            {
                                g.DrawRectangle(penDot, MouseEnd.X, MouseEnd.Y,
                                    MouseStart.X - MouseEnd.X, MouseStart.Y - MouseEnd.Y);
                            }
                        }
                        penDot.Dispose();
                    }
                }
                // A pan turns off both auto axes and shifts the ranges against the mouse movement
                // so the data follows the cursor. Example: dragging 50 px right with XK 50 moves
                // the pointer 1 x unit, so XMin and XMax both drop by 1.
                if (translation && dragging)
                {
                    XAxisAuto = false;
                    YAxisAuto = false;
                    double MStartX = GetRealX(MouseStart.X);
                    double MStartY = GetRealY(MouseStart.Y);
                    double MEndX = GetRealX(MouseEnd.X);
                    double MEndY = GetRealY(MouseEnd.Y);
                    // GetRealX rounds to two decimals, so movements smaller than about 0.01 data
                    // units give xadj 0 and do nothing.
                    double xadj = (MEndX - MStartX) * -1;
                    if (xadj != 0)
                    {
                        XMin = XMin + xadj;
                        XMax = XMax + xadj;
                    }
                    double yadj = (MEndY - MStartY) * -1;
                    if (yadj != 0)
                    {
                        YMin = YMin + yadj;
                        YMax = YMax + yadj;
                    }
                    // Moving the start to the end means each paint applies only the movement since
                    // the previous paint.
                    MouseStart.X = MouseEnd.X;
                    MouseStart.Y = MouseEnd.Y;
                    // Requests another paint right away, so the view keeps following the mouse for
                    // as long as the drag lasts.
                    this.Invalidate();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion
        #region 鼠标事件
        private void CtrlCurChart_SizeChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }
        /// <summary>
        /// A left press inside the plot, or within 8 px of it, starts a drag and records the start
        /// point; the GAxis edges come from the last paint.
        /// </summary>
        private void CtrlCurChart_MouseDown(object sender, MouseEventArgs e)
        {
            // With zoom and translation both on, both blocks run and the hand cursor wins.
            if (e.Button == System.Windows.Forms.MouseButtons.Left &&
                e.X < GAxisRight + 8 && e.X > GAxisLeft - 8 &&
                e.Y > GAxisTop - 8 && e.Y < GAxisBottom + 8)
            {
                if (zoom)
                {
                    MouseStart.X = e.X;
                    MouseStart.Y = e.Y;
                    dragging = true;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                }
                if (translation)
                {
                    MouseStart.X = e.X;
                    MouseStart.Y = e.Y;
                    dragging = true;
                    this.Cursor = System.Windows.Forms.Cursors.Hand;
                }
            }
        }
        /// <summary>
        /// Shows the data coordinates under the pointer, then updates the drag end point.
        /// </summary>
        private void CtrlCurChart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // GetRealY and GetRealX round to two decimals; any exception while updating the
                // readout is ignored.
                if (e.X > GAxisLeft - 8 && e.X < GAxisRight + 8 &&
                e.Y > GAxisTop - 8 && e.Y < GAxisBottom + 8)
                {
                    double y = GetRealY(e.Y);
                    double x = GetRealX(e.X);
                    label1.Text = string.Format("x={0:0.00},y={1:0.00}", x, y);
                }
            }
            catch
            {
            }
            // During a zoom drag the end point is clamped to the plot rectangle, so the box and
            // the zoomed range stay within the axes.
            if (dragging && zoom)
            {
                MouseEnd.X = e.X;
                MouseEnd.Y = e.Y;
                if (e.X > GAxisRight)
                {
                    MouseEnd.X = GAxisRight;
                }
                else if (e.X < GAxisLeft)
                {
                    MouseEnd.X = GAxisLeft;
                }
                if (e.Y < GAxisTop)
                {
                    MouseEnd.Y = GAxisTop;
                }
                else if (e.Y > GAxisBottom)
                {
                    MouseEnd.Y = GAxisBottom;
                }
            }
            else if (translation)
            {
                // For panning the end point is recorded even when no drag is in progress;
                // DrawOther checks dragging before using it.
                MouseEnd.X = e.X;
                MouseEnd.Y = e.Y;
            }
        }
        private void CtrlCurChart_MouseUp(object sender, MouseEventArgs e)
        {
            // If any coordinate is still at the "unset" value of 0, no drag took place, for
            // example on a plain click. The release only ends the drag state.
            if (MouseStart.X == 0 || MouseStart.Y == 0 || MouseEnd.X == 0 || MouseEnd.Y == 0)
            {
                dragging = false;
                return;
            }
            if (dragging && zoom)
            {
                dragging = false;
                float x1;
                float y1;
                float x2;
                float y2;
                // Orders the corners so (x1, y1) is the top-left and (x2, y2) the bottom-right in
                // screen pixels.
                if (MouseStart.X <= MouseEnd.X)
                {
                    if (MouseStart.Y <= MouseEnd.Y)
                    {
                        x1 = MouseStart.X;
                        y1 = MouseStart.Y;
                        x2 = MouseEnd.X;
                        y2 = MouseEnd.Y;
                    }
                    else
                    {
                        x1 = MouseStart.X;
                        y1 = MouseEnd.Y;
                        x2 = MouseEnd.X;
                        y2 = MouseStart.Y;
                    }
                }
                else
                {
                    if (MouseStart.Y <= MouseEnd.Y)
                    {
                        x1 = MouseEnd.X;
                        y1 = MouseStart.Y;
                        x2 = MouseStart.X;
                        y2 = MouseEnd.Y;
                    }
                    else
                    {
                        x1 = MouseEnd.X;
                        y1 = MouseEnd.Y;
                        x2 = MouseStart.X;
                        y2 = MouseStart.Y;
                    }
                }
                // The positions are reset before any early return below, so the next press starts
                // clean.
                MouseEnd.X = 0;
                MouseEnd.Y = 0;
                MouseStart.X = 0;
                MouseStart.Y = 0;
                // Screen y grows downward, so after this swap y1 is the lower edge and maps to the
                // smaller data value, making sy less than ey.
                if (y2 > y1)
                {
                    float swap = y2;
                    y2 = y1;
                    y1 = swap;
                }
                if (x2 < x1)
                {
                    float swap = x2;
                    x2 = x1;
                    x1 = swap;
                }
                // Converts the box to data units, rounded to two decimals.
                double sy = GetRealY(y1);
                double ey = GetRealY(y2);
                double sx = GetRealX(x1);
                double ex = GetRealX(x2);
                // Boxes narrower than 0.01 in x or shorter than 0.05 in y are ignored, so a small
                // accidental drag leaves the view unchanged.
                if (ex - sx < 0.01 || ey - sy < 0.05)
                {
                    return;
                }
                // An accepted box turns off both auto axes so RefreshAxis does not overwrite the
                // new ranges on the next paint.
                XAxisAuto = false;
                XMin = sx;
                XMax = ex;
                YAxisAuto = false;
                YMax = ey;
                YMin = sy;
                // The queued range is the new view. Example: zooming to A then B and
                // double-clicking gives A, then B, then the full data extents.
                XYPoint xy = new XYPoint();
                xy.Xmax = ex;
                xy.Xmin = sx;
                xy.Ymax = ey;
                xy.Ymin = sy;
                myq.Enqueue(xy);
                this.Invalidate();
            }
            // Reached for pan drags and for releases with zoom off; every path leaves dragging
            // false and the positions at 0.
            dragging = false;
            MouseEnd.X = 0;
            MouseEnd.Y = 0;
            MouseStart.X = 0;
            MouseStart.Y = 0;
        }
        #endregion

        /// <summary>
        /// Pixels per data unit, set on each paint; 0 means the axis range was empty or invalid,
        /// and the conversion methods then fall back.
        /// </summary>
        private float XK;
        private float YK;

        #region 坐标转换

        /// <summary>
        /// Created in Load with round caps and joins; Paint sets its colour and it is disposed in
        /// the Disposed handler.
        /// </summary>
        private Pen PenLine;

        /// <summary>
        /// 根据实际坐标计算当前面板坐标
        /// </summary>
        /// <param name="x">实际坐标X</param>
        /// <returns>面板坐标</returns>
        private float GetGX(double x)
        {
            // With no valid scale the raw value is used as the pixel position. Example otherwise:
            // GAxisLeft 100, XMin 0, XK 50 maps x = 2 to 200.
            if (XK == 0)
                return (float)x;
            return GAxisLeft + (float)(x - XMin) * XK;
        }
        /// <summary>
        /// Same mapping for y with a negative YK. Example: GAxisBottom 210, YMin 0, YK -2 maps y =
        /// 50 to 110.
        /// </summary>
        private float GetGY(double y)
        {
            if (YK == 0)
                return (float)y;
            return GAxisBottom + (float)(y - YMin) * YK;
        }
        /// <summary>
        /// Inverse of GetGX rounded to two decimals; pixel 200 in the example above gives 2.00.
        /// With no scale it returns XMin.
        /// </summary>
        private double GetRealX(float gx)
        {
            if (XK == 0)
                return Math.Round(XMin, 2);
            return Math.Round((gx - GAxisLeft) / XK + XMin, 2);
        }
        /// <summary>
        /// Inverse of GetGY rounded to two decimals; pixel 110 in the example above gives 50.00.
        /// With no scale it returns YMin.
        /// </summary>
        private double GetRealY(float gy)
        {
            if (YK == 0)
                return Math.Round(YMin, 2);
            return Math.Round((gy - GAxisBottom) / YK + YMin, 2);
        }
        /// <summary>
        /// Converts a pixel offset from the bottom edge into a data distance without adding YMin,
        /// and without rounding.
        /// </summary>
        private double GetRealScrollY(float gy)
        {
            if (YK == 0)
                return YMin;
            return (gy - GAxisBottom) / YK;
        }
        /// <summary>
        /// Converts a pixel offset from the left edge into a data distance without adding XMin, and
        /// without rounding.
        /// </summary>
        private double GetRealScrollX(float gx)
        {
            if (XK == 0)
                return XMin;
            return (gx - GAxisLeft) / XK;
        }

        #endregion
        /// <summary>
        /// True between a press inside the plot and the release; DrawOther draws the box or pans
        /// only while it is set.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// In pixels; 0 in either coordinate counts as unset for MouseUp and DrawOther.
        /// </summary>
        private PointF MouseStart;
        private PointF MouseEnd;

        /// <summary>
        /// Restores a view: the oldest queued zoom box if there is one, otherwise the data extents
        /// recorded by the last drawing pass. Auto axes are not switched back on.
        /// </summary>
        private void CtrlCurChart_DoubleClick(object sender, EventArgs e)
        {
            dragging = false;
            if (myq.Count > 0)
            {
                XYPoint xy = myq.Dequeue();
                YMax = xy.Ymax;
                YMin = xy.Ymin;
                XMin = xy.Xmin;
                XMax = xy.Xmax;
            }
            else
            {
                // The real extents come from the points visited by the last DrawLines call, so
                // after compression they describe the averaged points.
                YMax = YRealMax;
                YMin = YRealMin;
                XMin = XRealMin;
                XMax = XRealMax;
            }
            this.Invalidate();
        }
    }
}
