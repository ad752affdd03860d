/*
 * Draws an X-Y line chart in a user control, with axes, tick labels, shaded peak regions and peak
 * labels, and lets the user zoom by dragging a rectangle over the plot. Points come in through
 * AddPoint, AddPointList and AddPoints and are stored in XYPoints under a lock, while peak
 * entities come in through AddItem. Each paint runs DrawBorder first, which lays out the plot
 * rectangle in the GAxis fields. It then computes the XK and YK scales from that rectangle and the
 * axis range, and only then draws the areas, curve, peak marks and drag rectangle, all of which
 * convert through those scales. The mouse handlers use the same fields to turn pixels back into
 * data values and to replace the axis range on mouse up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TelveZa
{
    public partial class CtrlHistChart : UserControl
    {
        /// <summary>
        /// Pixel corners of the zoom rectangle in control coordinates: MouseStart is set on a left
        /// press inside the plot, and MouseEnd follows the pointer.
        /// </summary>
        private PointF MouseStart;
        private PointF MouseEnd;
        /// <summary>
        /// Each entry is an array whose element 0 is x and element 1 is y. Any change to the list's
        /// contents goes through lockXYPoints.
        /// </summary>
        public List<double[]> XYPoints { get; private set; }
        /// <summary>
        /// Number of major tick intervals on an axis. The minor counts give the number of minor
        /// steps in each major interval, so the Y axis has YMajorCount times YMinorCount steps.
        /// </summary>
        public int XMajorCount { get; set; }
        public int XMinorCount { get; set; }
        public int YMajorCount { get; set; }
        public int YMinorCount { get; set; }
        /// <summary>
        /// XMin to XMax and YMin to YMax are the data range shown on the plot. Scaling uses them on
        /// every paint, and a drag-zoom replaces them.
        /// </summary>
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double XMin { get; set; }
        public double YMin { get; set; }
        public string XTitle { get; set; }
        public string YTitle { get; set; }
        /// <summary>
        /// Extent of the data, not of the view. DrawLine recomputes these on each paint, starting
        /// from the first point and widening over every point it walks.
        /// </summary>
        public double YRealMax { get; set; }
        public double YRealMin { get; set; }
        public double XRealMax { get; set; }
        public double XRealMin { get; set; }
        object lockXYPoints = new object();
        public Color LineColor { get; set; }
        /// <summary>
        /// Index of the next point DrawLine will draw. Paint sets it back to 0, so every paint
        /// redraws the whole curve.
        /// </summary>
        public int Pos { get; set; }
        /// <summary>
        /// When true, dotted grid lines are drawn across the plot at every major tick.
        /// </summary>
        public bool GridLine { get; set; }
        /// <summary>
        /// Peaks to shade and label. Each one supplies its x range, colour and the values shown in
        /// its label.
        /// </summary>
        public List<VOCEntity> Entitys { get; private set; }
        public string FileName { get; set; }

        public CtrlHistChart()
        {
            // ResizeRedraw repaints the whole control when it is resized, and the double-buffering
            // flags draw each paint off screen first so the chart does not flicker.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }
       /// <summary>
       /// Entitys is created in the Load handler, so ClearItem and AddItem need the control to have
       /// loaded first. Neither one invalidates, so the change appears on the next paint.
       /// </summary>
       public void ClearItem()
        {
            Entitys.Clear();
        }
        public void AddItem(VOCEntity entity)
        {
            Entitys.Add(entity);
        }
        private void CtrlHistChart_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // DrawBorder must run first, because it sets the GAxis fields that the XK and YK
                // scales below are computed from.
                DrawBorder(e.Graphics);
                Pos = 0;
                this.XK = (GAxisRight - GAxisLeft) / (float)(XMax - XMin);
                // YK is negative, because GAxisTop is above GAxisBottom. For example, with top 10,
                // bottom 110, YMin 0 and YMax 50, YK = (10 - 110) / 50 = -2, so y = 25 maps to
                // pixel 110 + 25 * -2 = 60, and larger values sit higher.
                this.YK = (GAxisTop - GAxisBottom) / (float)(YMax - YMin);
                // The peak areas are filled before the curve is drawn, so the line stays visible
                // on top of the fill.
                DrawArea(e.Graphics);
                PenLine.Color = LineColor;
                DrawLine(e.Graphics);
                DrawPeakMark(e.Graphics);
                DrawOther(e.Graphics);
                if (!String.IsNullOrEmpty(FileName))
                {
                    label2.Text = string.Format("文件:{0}", FileName);
                    // If the file label runs past the right edge, it is moved so that its right
                    // edge lines up with the plot's right axis. The expression reduces to
                    // GAxisRight - label2.Width.
                    if(label2.Right>this.Width)
                        label2.Left = this.Width - label2.Width -(this.Width-(int)this.GAxisRight);
                }
                else
                {
                    label2.Text = "";
                }
            }
            catch
            { }
        }
        private void CtrlHistChart_Load(object sender, EventArgs e)
        {
            this.BackColor = Color.White;
            label1.Text = "x=0,y=0";
            // The point list and entity list are created here rather than in the constructor. Code
            // that adds data has to run after the control has loaded.
            XYPoints = new List<double[]>();
            Entitys = new List<VOCEntity>();
            // XMin, XMax, YMin and YMax are not set here and start at 0. The caller sets a range
            // before the chart can scale anything.
            YMajorCount = 5;
            YMinorCount = 5;
            XMajorCount = 5;
            XMinorCount = 5;
            LineColor = Color.Red;
            // PenLine is built from LineColor here; each paint gives it the current LineColor.
            PenLine = new Pen(LineColor, 1f);
            XTitle = "时间轴";
            YTitle = "信号强度";

        }

        public override void Refresh()
        {
            // Marks the whole control as invalid, then lets the base class repaint it at once.
            Invalidate();
            base.Refresh();
        }
        public void Clear()
        {
            lock (lockXYPoints)
            {
                XYPoints.Clear();
            }
            Invalidate();
        }
        /// <summary>
        /// This method does not invalidate, so new points appear on the next paint. This lets
        /// callers add many points and repaint once.
        /// </summary>
        public void AddPoint(double x, double y)
        {
            var d = new double[2];
            d[0] = x;
            d[1] = y;
            lock (lockXYPoints)
            {
                XYPoints.Add(d);
            }
        }
        /// <summary>
        /// The list's arrays are added as they are, without copying. Each one needs at least two
        /// elements, because drawing reads indexes 0 and 1.
        /// </summary>
        public void AddPointList(List<double[]> list)
        {
            if (list == null)
            {
                return;
            }
            lock (lockXYPoints)
            {
                XYPoints.AddRange(list);
            }
            Invalidate();
        }
        public void AddPoints(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
           
            lock (lockXYPoints)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var d = new double[2];
                    // This unboxes the cell, so columns 0 and 1 must hold double values. Any other
                    // type, or DBNull, throws InvalidCastException.
                    d[0] = (double)dt.Rows[i][0];
                    d[1] = (double)dt.Rows[i][1];
                    XYPoints.Add(d);
                }
            }
            Invalidate();
        }
        /// <summary>
        /// The plot must be at least 10 pixels wide and 10 pixels tall. Each drawing step checks
        /// this and draws nothing on a smaller control.
        /// </summary>
        private bool DrawCheck()
        {
            if (this.GAxisRight - this.GAxisLeft < 10)
            {
                return false;
            }
            if (this.GAxisBottom - this.GAxisTop < 10)
            {
                return false;
            }
            return true;
        }
        private void DrawBorder(Graphics g)
        {
            RectangleF rect = new RectangleF();
            rect.X = 0;
            rect.Y = 0;
            rect.Width = this.Size.Width;
            rect.Height = this.Size.Height;
            // Clipping is reset to the whole control, because each drawing step leaves its own
            // clip on the shared Graphics.
            g.Clip = new Region(rect);
            // Only negative counts are raised to 1. The counts feed the tick-step divisions below.
            if (XMajorCount < 0)
            {
                XMajorCount = 1;
            }
            if (YMajorCount < 0)
            {
                YMajorCount = 1;
            }

            if (this.XMinorCount < 0)
            {
                this.XMinorCount = 1;
            }
            if (this.YMinorCount < 0)
            {
                this.YMinorCount = 1;
            }
            Pen p = new Pen(Color.Black, 0.5f);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            Font f = new Font("宋体", 10);
            SizeF stringSize = g.MeasureString("0000.000", f);
            float stringWidth = stringSize.Width;
            float stringHeight = stringSize.Height;
            stringSize = g.MeasureString("00.00", f);
            float stringWidth2 = stringSize.Width;
            // The left margin holds a tick label as wide as "0000.000", a 10-pixel gap, and one
            // text height for the vertical Y title.
            this.GAxisLeft = stringWidth + 10 + stringHeight;
            this.GAxisTop = 10;

            this.GAxisRight = this.Size.Width - 20;
            // The bottom margin holds a row of X tick labels, the X title, and 20 pixels of
            // padding.
            this.GAxisBottom = this.Size.Height - stringHeight - stringHeight - 20;
            if (!DrawCheck())
            {
                return;
            }
            g.DrawRectangle(Pens.Black, this.GAxisLeft, this.GAxisTop, this.GAxisRight - this.GAxisLeft, this.GAxisBottom - this.GAxisTop);
            #region 画Y
            float yInterval = (float)(YMax - YMin) / YMajorCount;
            double stringValue = YMin;
            // The 0.5 pixel is taken off so that rounding in the repeated float subtraction cannot
            // push the last step above GAxisTop. For example, with a height of 100 and 5 x 5
            // steps, each step is 99.5 / 25 = 3.98, and after 25 steps currentY is still inside
            // the plot, so the top major tick is drawn.
            float YMinorInterval = ((this.GAxisBottom - this.GAxisTop) - 0.5f) / (YMajorCount * YMinorCount);
            float currentY = this.GAxisBottom;
            // Counts minor steps within one major interval. A value of 0 means the current tick is
            // a major one, which gets a longer mark, an optional grid line and a label.
            int MinorCount = 0;
            while (true)
            {
                if (currentY < this.GAxisTop)
                {
                    break;
                }
                if (MinorCount == 0)
                {
                    //主线
                    g.DrawLine(Pens.Black, this.GAxisLeft - 5, currentY, this.GAxisLeft + 5, currentY);
                    g.DrawLine(Pens.Black, this.GAxisRight - 5, currentY, this.GAxisRight, currentY);
                    if (this.GridLine)
                    {
                        g.DrawLine(p, this.GAxisLeft, currentY, this.GAxisRight, currentY);
                    }
                    g.DrawString(string.Format("{0:0.00}", stringValue), f, Brushes.Black, new PointF(this.GAxisLeft - stringWidth, currentY - stringHeight / 2));
                    // Labels advance by one major interval per major tick. For example, YMin 0,
                    // YMax 50 and YMajorCount 5 give the labels 0, 10, 20, 30, 40 and 50 from
                    // bottom to top.
                    stringValue += yInterval;
                }
                else
                {
                    //副线
                    g.DrawLine(Pens.Black, this.GAxisLeft - 2, currentY, this.GAxisLeft + 2, currentY);
                    g.DrawLine(Pens.Black, this.GAxisRight - 2, currentY, this.GAxisRight, currentY);
                }
                MinorCount++;
                if (MinorCount == YMinorCount)
                {
                    MinorCount = 0;
                }
                currentY -= YMinorInterval;
            }
            #endregion
            #region 画X
            float xInterval = (float)(XMax - XMin) / XMajorCount;
            stringValue = XMin;
            // This uses the same 0.5-pixel rule as the Y axis, so the last major tick lands at
            // GAxisRight. X ticks run left to right, and the Y ticks run bottom to top.
            float XMinorInterval = ((this.GAxisRight - this.GAxisLeft) - 0.5f) / (XMajorCount * XMinorCount);

            float currentX = this.GAxisLeft;
            MinorCount = 0;
            while (true)
            {
                if (currentX > this.GAxisRight)
                {
                    break;
                }
                if (MinorCount == 0)
                {
                    //主线
                    g.DrawLine(Pens.Black, currentX, this.GAxisBottom - 5, currentX, this.GAxisBottom + 5);
                    g.DrawLine(Pens.Black, currentX, this.GAxisTop + 5, currentX, this.GAxisTop);
                    if (this.GridLine)
                    {
                        g.DrawLine(p, currentX, this.GAxisTop, currentX, this.GAxisBottom);
                    }
                    g.DrawString(string.Format("{0:0.00}", stringValue), f, Brushes.Black, new PointF(currentX - stringWidth2 / 2, this.GAxisBottom + stringHeight / 2));
                    stringValue += xInterval;
                }
                else
                {
                    //副线
                    g.DrawLine(Pens.Black, currentX, this.GAxisBottom - 2, currentX, this.GAxisBottom + 2);
                    g.DrawLine(Pens.Black, currentX, this.GAxisTop + 2, currentX, this.GAxisTop);
                }
                MinorCount++;
                if (MinorCount == XMinorCount)
                {
                    MinorCount = 0;
                }
                currentX += XMinorInterval;
            }
            #endregion
            if (!String.IsNullOrEmpty(XTitle))
            {
                stringSize = g.MeasureString(XTitle, f);
                // Centred horizontally and placed in the bottom margin below the X tick labels.
                g.DrawString(XTitle, f, Brushes.Black, this.Size.Width / 2 - stringSize.Width / 2, this.Size.Height - stringSize.Height / 2 - 10);
            }
            if (!String.IsNullOrEmpty(YTitle))
            {
                StringFormat sf = new StringFormat();
                sf.FormatFlags = StringFormatFlags.DirectionVertical;
                // Drawn vertically near the left edge. It is centred by estimating its length as
                // one text height per character.
                g.DrawString(YTitle, f, Brushes.Black, 5, this.Size.Height / 2 - stringHeight * YTitle.Length / 2, sf);
            }
            p.Dispose();
        }
        /// <summary>
        /// This pen is created in the Load handler and recoloured on each paint before DrawLine
        /// uses it.
        /// </summary>
        Pen PenLine = null;
        private void DrawLine(Graphics g)
        {
            if (!DrawCheck())
            {
                return;
            }
            RectangleF rect = new RectangleF();
            rect.X = this.GAxisLeft;
            rect.Y = this.GAxisTop;
            rect.Width = this.GAxisRight - this.GAxisLeft;
            rect.Height = this.GAxisBottom - this.GAxisTop;
            // The clip is set to the plot rectangle, so the parts of the curve outside the zoomed
            // range are cut off at the axes.
            g.Clip = new Region(rect);
            double[] xy = null;
            float[] lastxy = null;
            int count = 0;
            lock (lockXYPoints)
            {
                // Only the count is read under the lock. Points added after this point are drawn
                // on the next paint.
                count = XYPoints.Count;
            }
            try
            {
                if (count > 0)
                {
                    xy = XYPoints[0];
                    YRealMax = xy[1];
                    YRealMin = xy[1];
                    XRealMin = xy[0];
                    XRealMax = xy[0];
                }
                while (Pos < count)
                {
                    xy = XYPoints[Pos];
                    if (XRealMin > xy[0])
                    {
                        XRealMin = xy[0];
                    }
                    if (XRealMax < xy[0])
                    {
                        XRealMax = xy[0];
                    }
                    if (YRealMax < xy[1])
                    {
                        YRealMax = xy[1];
                    }
                    if (YRealMin > xy[1])
                    {
                        YRealMin = xy[1];
                    }
                    float gy = GetGY(xy[1]);
                    float gx = GetGX(xy[0]);
                    if (lastxy != null)
                    {
                        // Each point is joined to the one before it in list order, so the curve
                        // follows insertion order, not sorted x.
                        g.DrawLine(PenLine, lastxy[0], lastxy[1], gx, gy);
                    }
                    lastxy = new float[2];
                    lastxy[0] = gx;
                    lastxy[1] = gy;
                    Pos++;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
        private void DrawArea(Graphics g)
        {
            if (!DrawCheck())
            {
                return;
            }
            RectangleF rect = new RectangleF();
            rect.X = this.GAxisLeft;
            rect.Y = this.GAxisTop;
            rect.Width = this.GAxisRight - this.GAxisLeft;
            rect.Height = this.GAxisBottom - this.GAxisTop;
            g.Clip = new Region(rect);
            double[] xy = null;
            int count = 0;
            lock (lockXYPoints)
            {
                count = XYPoints.Count;
            }
            try
            {
                // Each visible entity gets one filled polygon made of the curve points whose x
                // lies between XPeakStart and XPeakEnd. The polygon closes from the last point
                // back to the first, so the fill lies between the curve and the chord across the
                // peak.
                for (int i = 0; i < Entitys.Count; i++)
                {
                    VOCEntity entity = Entitys[i];
                    if (!entity.Visible)
                    {
                        continue;
                    }

                    Color c = Color.FromArgb(entity.ColorR, entity.ColorG, entity.ColorB);
                    Brush b = new SolidBrush(c);
                    List<PointF> entitymarks = new List<PointF>();
                    int index = 0;
                    while (index < count)
                    {
                        xy = XYPoints[index];
                        if (xy[0] < entity.XPeakStart)
                        {
                            index++;
                            continue;
                        }
                        PointF p = new PointF();
                        p.Y = GetGY(xy[1]);
                        p.X = GetGX(xy[0]);
                        // The scan stops at the first point past XPeakEnd, so it expects the
                        // points in ascending x order. In-range points that come later in the list
                        // are not used.
                        if (xy[0] > entity.XPeakEnd)
                        {
                            break;
                        }
                        else
                        {
                            entitymarks.Add(p);
                            index++;
                        }
                    }
                    // A polygon needs at least three points to enclose an area, so narrower peaks
                    // are not filled.
                    if (entitymarks.Count > 2)
                    {
                        g.FillPolygon(b, entitymarks.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
        private void DrawPeakMark(Graphics g)
        {
            if (!DrawCheck())
            {
                return;
            }
            RectangleF rect = new RectangleF();
            rect.X = 0;
            rect.Y = 0;
            rect.Width = this.Size.Width;
            rect.Height = this.Size.Height;
            // The clip is widened to the whole control, so the labels stacked above a marker can
            // extend beyond the plot.
            g.Clip = new Region(rect);
            // The first three entities are staggered at 2/5, 4/5 and 3/5 of the plot height so
            // that their labels do not overlap. Entities after the third reuse the third one's
            // height. For example, with bottom 110 and height 100, they sit at 70, 30 and 50.
            float Interval = (GAxisBottom - GAxisTop) / 5;
            float Y = GAxisBottom;
            for (int i = 0; i < Entitys.Count; i++)
            {
                VOCEntity entity = Entitys[i];
                // The marker and labels take the same colour as the area in DrawArea.
                Color c = Color.FromArgb(entity.ColorR, entity.ColorG, entity.ColorB);
                Pen p = new Pen(c);
                if (i == 0)
                {
                    Y = GAxisBottom - 2 * Interval;
                }
                else if (i == 1)
                {
                    Y = GAxisBottom - 4 * Interval;
                }
                else if (i == 2)
                {
                    Y = GAxisBottom - 3 * Interval;
                }

                float start = GetGX(entity.StartTime);
                float end = GetGX(entity.EndTime);

                // A marker is drawn only when its whole StartTime to EndTime span fits inside the
                // current X range.
                if (start < GAxisLeft || end > GAxisRight)
                {
                    continue;
                }
                // A horizontal bar across the span, with 3-pixel ticks hanging down from each end.
                g.DrawLine(p, start, Y, end, Y);
                g.DrawLine(p, start, Y, start, Y + 3);
                g.DrawLine(p, end, Y, end, Y + 3);
                Font font = new Font("宋体", 9);
                string str = string.Format("area:{0:0.00}{1}", entity.PeakArea, entity.PeakAreaUnit);
                SizeF fontF2 = g.MeasureString(str, font);
                StringFormat sf = new StringFormat();
                sf.LineAlignment = System.Drawing.StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                // Four labels are centred over the middle of the span, stacked upward from the bar
                // one text height apart: name and value, then time, then area, then height at the
                // top.
                float c1 = start + (end - start) / 2;
                g.DrawString(str, font, new SolidBrush(c), c1, Y - 3 * fontF2.Height, sf);
                str = string.Format("height:{0:0.00}{1}", entity.PeakHeight, entity.PeakHeightUnit);
                g.DrawString(str, font, new SolidBrush(c), c1, Y - 4 * fontF2.Height, sf);
                str = string.Format("time:{0:0.00} min", entity.Rtime);
                g.DrawString(str, font, new SolidBrush(c), c1, Y - 2 * fontF2.Height, sf);
                str = string.Format("{0}:{1:0.00}", entity.Name, entity.Value);
                g.DrawString(str, font, new SolidBrush(c), c1, Y - fontF2.Height, sf);
            }
        }
        private void DrawOther(Graphics g)
        {
            if (!DrawCheck())
            {
                return;
            }
            // Only while a drag is in progress is the dotted zoom rectangle drawn, from MouseStart
            // to the clamped MouseEnd.
            if (this.dragging)
            {
                RectangleF rect = new RectangleF();
                rect.X = 0;
                rect.Y = 0;
                rect.Width = this.Size.Width;
                rect.Height = this.Size.Height;
                g.Clip = new Region(rect);
                Pen p = new Pen(Color.Black, 0.5f);
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawRectangle(p, MouseStart.X, MouseStart.Y, MouseEnd.X - MouseStart.X, MouseEnd.Y - MouseStart.Y);
                p.Dispose();
            }
        }
        private void CtrlHistChart_SizeChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }
        private void CtrlHistChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A drag starts only for a left press strictly inside the plot rectangle, so
                // clicks on the axes or margins do nothing.
                if (e.X < this.GAxisRight && e.X > this.GAxisLeft && e.Y > this.GAxisTop && e.Y < this.GAxisBottom)
                {
                    MouseStart.X = e.X;
                    MouseStart.Y = e.Y;
                    this.dragging = true;
                }
            }
        }
        private void CtrlHistChart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The coordinate readout changes only while the pointer is inside the plot. It
                // converts through the scales from the last paint.
                if (e.X > this.GAxisLeft && e.X < this.GAxisRight && e.Y > this.GAxisTop && e.Y < this.GAxisBottom)
                {
                    double y = GetRealY(e.Y);
                    double x = GetRealX(e.X);

                    label1.Text = string.Format("x={0:0.00},y={1:0.00}", x, y);
                    MouseEnd.X = e.X;
                    MouseEnd.Y = e.Y;
                }
            }
            catch { }
            if (this.dragging)
            {
                MouseEnd.X = e.X;
                MouseEnd.Y = e.Y;
                // While dragging, the end point is clamped to the plot edges, so the zoom
                // rectangle never leaves the axes.
                if (e.X > this.GAxisRight)
                {
                    MouseEnd.X = this.GAxisRight;
                }
                else if (e.X < this.GAxisLeft)
                {
                    MouseEnd.X = this.GAxisLeft;
                }
                if (e.Y < this.GAxisTop)
                {
                    MouseEnd.Y = this.GAxisTop;
                }
                else if (e.Y > this.GAxisBottom)
                {
                    MouseEnd.Y = this.GAxisBottom;
                }
                this.Invalidate();
            }
        }
        private void CtrlHistChart_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.dragging)
            {
                dragging = false;
                float ymax = MouseEnd.Y;
                float ymin = MouseStart.Y;
                // Pixel y grows downward, so the smaller pixel y is the larger data value. For
                // example, with Start.Y 40 and End.Y 90 (bottom 110, YK -2, YMin 0), ymax becomes
                // 40 and gives 35, and ymin becomes 90 and gives 10.
                if (ymax > ymin)
                {
                    ymax = MouseStart.Y;
                    ymin = MouseEnd.Y;
                }
                float xmax = MouseEnd.X;
                float xmin = MouseStart.X;
                if (xmax < xmin)
                {
                    xmax = MouseStart.X;
                    xmin = MouseEnd.X;
                }
                double realymax = GetRealY(ymax);
                double realymin = GetRealY(ymin);
                double realxmin = GetRealX(xmin);
                double realxmax = GetRealX(xmax);
                // A drag narrower than 0.01 X units, or flatter than 0.01 Y units, is ignored. This
                // also drops plain clicks that would otherwise zoom to an empty range.
                if (realxmax - realxmin < 0.01 || realymax - realymin < 0.01)
                {
                    return;
                }
                // The dragged rectangle becomes the new visible range, and the repaint rescales
                // everything to it.
                YMax = realymax;
                YMin = realymin;
                XMin = realxmin;
                XMax = realxmax;
                this.Invalidate();
            }
        }

        /// <summary>
        /// These are the pixel bounds of the plot rectangle. DrawBorder recomputes them on every
        /// paint from the control size and font metrics.
        /// </summary>
        float GAxisLeft = 0;
        float GAxisRight = 0;
        float GAxisTop = 0;
        float GAxisBottom = 0;
        /// <summary>
        /// Pixels per data unit on each axis, set in Paint. Both the mouse conversions and the
        /// drawing conversions use these values, taken from the last paint.
        /// </summary>
        float XK = 0;
        float YK = 0;
        private float GetGX(double x)
        {
            // The pixel position is the left edge plus the data distance from XMin times XK. For
            // example, left 60, right 260, XMin 0 and XMax 10 give XK = 20, so x = 2.5 maps to
            // 110.
            return this.GAxisLeft + (float)(x - XMin) * XK;
        }
        private float GetGY(double y)
        {
            return this.GAxisBottom + (float)(y - YMin) * YK;
        }
        private double GetRealX(float gx)
        {
            // The inverse of GetGX, so GetRealX(GetGX(x)) gives x back, apart from float rounding.
            return (gx - this.GAxisLeft) / this.XK + XMin;
        }
        private double GetRealY(float gy)
        {
            // The inverse of GetGY. Because YK is negative, pixels above GAxisBottom give values
            // above YMin.
            return (gy - this.GAxisBottom) / this.YK + YMin;
        }
        /// <summary>
        /// True from a left press inside the plot until the mouse is released.
        /// </summary>
        bool dragging = false;
    }
}
