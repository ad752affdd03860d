/*
 * Draws a time-series line chart inside a user control. On each paint, DrawBorder lays out the
 * plot rectangle from the control size and font and draws the axes, ticks and labels. Paint then
 * derives pixels-per-unit scales and, under a lock, draws each DataTable in XYPoints as a coloured
 * polyline with a legend. X values are DateTime ticks and Y values are doubles. Each table is
 * matched by TableName to a VOCEntity in Entitys, which supplies its colour and name; tables with
 * no match are skipped. Dragging a rectangle inside the plot with the left button zooms by
 * rewriting XMin, XMax, YMin and YMax.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TelveZa
{
    public partial class ChartTotal : UserControl
    {
        /// <summary>
        /// Drag corners in control pixels. MouseStart is set on a left-button press, and MouseEnd
        /// follows the cursor, clamped to the plot edges while dragging.
        /// </summary>
        private PointF MouseStart, MouseEnd;
        /// <summary>
        /// Held by every shown method that changes or draws XYPoints.
        /// </summary>
        private object lockXYPoints = new object();
        /// <summary>
        /// Each table is one series. Column 0 must hold long ticks and column 1 a Double, because
        /// DrawLine unboxes them with exact casts.
        /// </summary>
        public List<DataTable> XYPoints { get; private set; }
        public int XMajorCount { get; set; }
        public int XMinorCount { get; set; }
        public int YMajorCount { get; set; }
        public int YMinorCount { get; set; }
        /// <summary>
        /// The X range is in DateTime ticks; axis labels and the cursor readout convert it with new
        /// DateTime(value).
        /// </summary>
        public long XMax { get; set; }
        public Double YMax { get; set; }
        public long XMin { get; set; }
        public Double YMin { get; set; }
        public String XTitle { get; set; }
        public String YTitle { get; set; }
        public Color LineColor { get; set; }
        public int Pos { get; set; }
        public bool GridLine { get; set; }
        public List<VOCEntity> Entitys { get; private set; }
        /// <summary>
        /// The plot rectangle in pixels, recomputed by DrawBorder on every paint. DrawCheck, the
        /// coordinate converters and the mouse handlers all use the values from the last paint.
        /// </summary>
        private float GAxisLeft = 0f;  //坐标系左边x
        private float GAxisRight = 0f; //坐标系右边x
        private float GAxisTop = 0f;    //坐标系顶部坐标y 
        private float GAxisBottom = 0f; //坐标系底部坐标y
        /// <summary>
        /// Pixels per data unit, set in Paint after DrawBorder. YK is negative because screen y
        /// grows downward, so larger values plot higher.
        /// </summary>
        private float XK = 0.0f; private float YK = 0.0f;
        private Boolean dragging = false;
        public ChartTotal()
        {
            // ResizeRedraw repaints the whole chart on resize, and double buffering keeps the full
            // redraw from flickering.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            // The lists are created here, not on Load, so AddItem, AddPoint and Clear work before
            // the control is first shown.
            Entitys = new List<VOCEntity>();
            XYPoints = new List<DataTable>();
        }

        /// <summary>
        /// These defaults replace any tick counts, line colour or titles assigned before the
        /// control loaded.
        /// </summary>
        private void ChartTotal_Load(object sender, EventArgs e)
        {
            this.BackColor = Color.White;
            label1.Text = "";
            YMajorCount = 5;
            YMinorCount = 5;
            XMajorCount = 5;
            XMinorCount = 5;
            LineColor = Color.Red;
            XTitle = "时间轴";
            YTitle = "浓度";
        }


        public void ClearVOCItem() 
        {
            Entitys.Clear();
        }
        /// <summary>
        /// Entitys is re-sorted after every add, so its index order follows the comparer and not
        /// the insertion order.
        /// </summary>
        public void AddItem(VOCEntity entity)
        {
            Entitys.Add(entity);
            //按VOCCFG顺序排列
            Entitys.Sort(new VOCEntityComparer());
        }

        /// <summary>
        /// A linear search that returns the first entity whose Name matches exactly, or null.
        /// DrawLine and DrawOther skip any table that gets null.
        /// </summary>
        private VOCEntity GetItem(string name)
        {
            VOCEntity item = null;
            for (int i = 0; i < Entitys.Count; i++)
            {
                if (Entitys[i].Name == name)
                {
                    item = Entitys[i];
                    break;
                }
            }
            return item;
        }

        public override void Refresh()
        {
            // Invalidating first marks the whole control dirty, so base.Refresh repaints all of it
            // at once.
            this.Invalidate();
            base.Refresh();
        }

        /// <summary>
        /// Removes the series only; entities and the axis range are kept.
        /// </summary>
        public void Clear()
        {
            lock (lockXYPoints)
            {
                XYPoints.Clear();
            }
            //刷新
            this.Invalidate();
        }

        /// <summary>
        /// A null list is ignored. The tables are stored by reference, so later changes to their
        /// rows show on the next paint.
        /// </summary>
        public void AddPoint(List<DataTable> list)
        {
            if (list == null)
            {
                return;
            }
            lock (lockXYPoints)
            {
                XYPoints.AddRange(list);
            }

            this.Invalidate();
        }

        public void AddPoints(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
            lock (lockXYPoints)
            {
                XYPoints.Add(dt);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Returns false when the plot area is under 10 pixels wide or tall, as on a very small
        /// control; each drawing step then draws nothing.
        /// </summary>
        private bool DrawCheck()  //绘图检查
        {
            if ((GAxisRight - GAxisLeft) < 10)
            {
                return false;
            }
            if ((GAxisBottom - GAxisTop) < 10)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Must run first on each paint, because it recomputes the GAxis fields that the scales and
        /// the other drawing methods read. Negative tick counts are raised to 1.
        /// </summary>
        private void DrawBorder(Graphics g)
        {
            RectangleF clip = new RectangleF();
            clip.X = 0;
            clip.Y = 0;
            clip.Width = this.Size.Width;
            clip.Height = this.Size.Height;
            g.Clip = new Region(clip);
            if (XMajorCount < 0)
            {
                XMajorCount = 1;
            }

            if (YMajorCount < 0)
            {
                YMajorCount = 1;
            }

            if (XMinorCount < 0)
            {
                XMinorCount = 1;
            }

            if (YMinorCount < 0)
            {
                YMinorCount = 1;
            }

            Pen pen = new Pen(Color.Black, 0.5f);
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            Font f = new Font("宋体", 10);
            SizeF s = g.MeasureString("0000.000", f);
            float fXLength = s.Width;
            float fTextHeight = s.Height;
            s = g.MeasureString("00-00 00:00", f);
            float fTimeWidth = s.Width;//文字宽度
            // The left margin fits a Y label as wide as "0000.000", plus one text height for the
            // vertical Y title. For example, a label width of 60 and a text height of 14 put the
            // plot's left edge at 10 + 60 + 14 = 84. The bottom margin leaves two text heights,
            // one for the time labels and one for the X title.
            GAxisLeft = 10 + fXLength + fTextHeight;
            GAxisTop = 10;
            GAxisRight = this.Size.Width - 20;
            GAxisBottom = this.Size.Height - fTextHeight - fTextHeight - 20;
            if (!DrawCheck())//绘图检测
            {
                pen.Dispose();
                f.Dispose();
                return;
            }

            g.DrawRectangle(Pens.Black, GAxisLeft, GAxisTop, GAxisRight - GAxisLeft, GAxisBottom - GAxisTop);
            // The label step per major tick. For example, YMin 0, YMax 100 and YMajorCount 5 give
            // the labels 0, 20, 40, 60, 80 and 100 from bottom to top.
            float fYSpace = (float)(YMax - YMin) / YMajorCount;
            double dYValue = YMin;
            // Taking 0.5 pixel off the height keeps float rounding from pushing the last tick past
            // GAxisTop, so the top label is still drawn.
            float fYMinSpace = (GAxisBottom - GAxisTop - 0.5f) / (YMajorCount * YMinorCount);
            int iMallor = 0;
            // Every YMinorCount-th minor tick is a major tick and carries a label.
            for (float i = GAxisBottom; i >= GAxisTop; i -= fYMinSpace)
            {
                if (iMallor == 0)
                {
                    g.DrawLine(Pens.Black, GAxisLeft - 5, i, GAxisLeft + 5, i);
                    g.DrawLine(Pens.Black, GAxisRight - 5, i, GAxisRight, i);

                    if (GridLine)
                    {
                        g.DrawLine(pen, GAxisLeft, i, GAxisRight, i);
                    }
                    g.DrawString(string.Format("{0:0.00}", dYValue), f, Brushes.Black, new PointF(GAxisLeft - fXLength, i - fTextHeight / 2));
                    dYValue += fYSpace;
                }
                else
                {
                    g.DrawLine(Pens.Black, GAxisLeft - 2, i, GAxisLeft + 2, i);
                    g.DrawLine(Pens.Black, GAxisRight - 2, i, GAxisRight, i);
                }
                iMallor++;
                if (iMallor == YMinorCount)
                {
                    iMallor = 0;
                }
            }
            // Integer division in ticks, so any remainder below XMajorCount ticks is dropped from
            // the step.
            long lXSpace = (XMax - XMin) / XMajorCount;
            long lXValue = XMin;
            float lXMinSpace = (GAxisRight - GAxisLeft - 0.5f) / (XMajorCount * XMinorCount);
            iMallor = 0;

            for (float i = GAxisLeft; i <= GAxisRight; i += lXMinSpace)
            {
                if (iMallor == 0)
                {
                    g.DrawLine(Pens.Black, i, GAxisBottom - 5, i, GAxisBottom + 5);
                    g.DrawLine(Pens.Black, i, GAxisTop + 5, i, GAxisTop);
                    if (GridLine)
                    {
                        g.DrawLine(pen, i, GAxisTop, i, GAxisBottom);
                    }
                    DateTime dt = new DateTime(lXValue);
                    // A label that would run past the right edge is right-aligned to the control
                    // edge instead of being centred on its tick.
                    if ((i) + fTimeWidth > this.Size.Width)
                    {
                        g.DrawString(dt.ToString("MM-dd HH:mm"), f, Brushes.Black, new PointF(this.Size.Width - fTimeWidth, GAxisBottom + fTextHeight / 2));
                    }
                    else
                    {
                        g.DrawString(dt.ToString("MM-dd HH:mm"), f, Brushes.Black, new PointF(i - fTimeWidth / 2, GAxisBottom + fTextHeight / 2));
                    }
                    lXValue += lXSpace;
                }
                else
                {
                    g.DrawLine(Pens.Black, i, GAxisBottom - 2, i, GAxisBottom + 2);
                    g.DrawLine(Pens.Black, i, GAxisTop + 2, i, GAxisTop);
                }

                iMallor++;
                if (iMallor == XMinorCount)
                {
                    iMallor = 0;
                }
            }

            if (!String.IsNullOrEmpty(XTitle))
            {
                s = g.MeasureString(XTitle, f);
                // The X title is centred horizontally near the bottom edge, below the time labels.
                g.DrawString(XTitle, f, Brushes.Black, this.Size.Width / 2 - s.Width / 2, this.Size.Height - s.Height / 2 - 10);
            }

            if (!String.IsNullOrEmpty(YTitle))
            {
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.DirectionVertical;
                // Vertical text is centred by estimating its height as one text height per
                // character.
                g.DrawString(YTitle, f, Brushes.Black, 5, this.Size.Height / 2 - (fTextHeight * YTitle.Length) / 2, format);
            }

            pen.Dispose();
            f.Dispose();
        }

        /// <summary>
        /// Clipping to the plot rectangle cuts off segments that lie outside the current range,
        /// which may be zoomed. A point gets its dot only together with the segment leading to it,
        /// so a table with one row draws nothing.
        /// </summary>
        private void DrawLine(Graphics g)
        {
            if (!DrawCheck())//绘图检测
            {
                return;
            }

            RectangleF clip = new RectangleF();
            clip.X = GAxisLeft;
            clip.Y = GAxisTop;
            clip.Width = GAxisRight - GAxisLeft;
            clip.Height = GAxisBottom - GAxisTop;
            g.Clip = new Region(clip);
            float[] last = null;


            try
            {

                for (int i = 0; i < XYPoints.Count; i++)
                {
                    VOCEntity vocE = GetItem(XYPoints[i].TableName);
                    if (vocE == null)
                    {
                        continue;
                    }

                    Color color = Color.FromArgb(vocE.ColorR, vocE.ColorG, vocE.ColorB);
                    Pen pen = new Pen(color, 0.3f);
                    SolidBrush brush = new SolidBrush(color);
                    DataTable dt = XYPoints[i];
                    // Reset for each table so that separate series are not joined to each other.
                    last = null;
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        DataRow row = dt.Rows[j];
                        // These are exact unboxing casts. A cell of any other type throws, the
                        // catch below traces it, and no later table is drawn in this paint.
                        float fy = GetGY((Double)row[1]);
                        float fx = GetGX((long)row[0]);
                        if (last != null)
                        {
                            g.FillEllipse(brush, fx - 2.5f, fy - 2.5f, 5, 5);
                            g.FillEllipse(brush, last[0] - 2.5f, last[1] - 2.5f, 5, 5);
                            g.DrawLine(pen, last[0], last[1], fx, fy);
                        }
                        last = new float[2];
                        last[0] = fx;
                        last[1] = fy;
                    }
                    pen.Dispose();
                    brush.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }

        }

        private void DrawPeakMark(Graphics g)
        {
            if (!DrawCheck())//绘图检测
            {
                return;
            }
        }

        /// <summary>
        /// While dragging, draws the dashed zoom rectangle, then draws one legend name per matched
        /// table in its entity colour.
        /// </summary>
        private void DrawOther(Graphics g)
        {
            if (!DrawCheck())//绘图检测
            {
                return;
            }

           if (this.dragging)
           {
                RectangleF clip = new RectangleF();
                clip.X = 0;
                clip.Y = 0;
                clip.Width = this.Size.Width;
                clip.Height = this.Size.Height;
                // Widens the clip from the plot area set by DrawLine back to the whole control.
                g.Clip = new Region(clip);
                Pen pen = new Pen(Color.Black, 0.5f);
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawRectangle(pen, MouseStart.X, MouseStart.Y, MouseEnd.X - MouseStart.X, MouseEnd.Y - MouseStart.Y);
                pen.Dispose();
            }

           for (int i = 0; i < XYPoints.Count; i++)
           {
               VOCEntity vocE = GetItem(XYPoints[i].TableName);
               if (vocE == null)
               {
                   continue;
               }

               Color color = Color.FromArgb(vocE.ColorR, vocE.ColorG, vocE.ColorB);
               Pen pen = new Pen(color, 0.3f);
               SolidBrush brush = new SolidBrush(color);
               Pen pen1 = new Pen(Color.Black, 0.5f);
               pen1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
               Font f = new Font("宋体", 10);
               // Legend names are stacked one font height apart from the top-left of the plot
               // area, in XYPoints order.
               g.DrawString(vocE.Name, f, brush, GAxisLeft, GAxisTop + i * f.Height + 3);
               pen.Dispose();
               brush.Dispose();
               pen1.Dispose();
               f.Dispose();
           }

        }

        /// <summary>
        /// A drag starts only when the press is strictly inside the plot area; presses on the axes
        /// or margins do nothing.
        /// </summary>
        private void ChartTotal_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)//鼠标左键按下时启用截图标志
            {
                if (e.X < GAxisRight && e.X > GAxisLeft && e.Y > GAxisTop && e.Y < GAxisBottom)//鼠标位于坐标内
                {
                    this.MouseStart.X = e.X;
                    this.MouseStart.Y = e.Y;
                    this.dragging = true;
                }
            }
        }

        private void ChartTotal_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Shows the cursor's data coordinates in label1. The try swallows errors such as a
                // computed tick count outside the DateTime range.
                if (e.X > GAxisLeft && e.X < GAxisRight && e.Y > GAxisTop && e.Y < GAxisBottom)//鼠标位于坐标内
                {
                    double ry = GetRealY(e.Y);
                    long rx = GetRealX(e.X);
                    DateTime time = new DateTime(rx);
                    label1.Text = string.Format("x={0},y={1:0.00}", time.ToString("M-d H:m"), ry);
                    this.MouseEnd.X = e.X;
                    this.MouseEnd.Y = e.Y;
                }
            }
            catch
            { }
            // While dragging, MouseEnd follows the cursor even outside the plot but is clamped to
            // its edges, and the control repaints to move the rectangle.
            if (this.dragging)
            {
                this.MouseEnd.X = e.X;
                this.MouseEnd.Y = e.Y;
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
                this.Invalidate();
            }
        }

        private void ChartTotal_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.dragging)
            {
                this.dragging = false;
                // Orders the corners so that y1 is the upper screen edge, which maps to the larger
                // value, and x1 is the right edge. For example, dragging from (300, 50) to (100,
                // 150) gives y1 = 50, y2 = 150, x1 = 300 and x2 = 100.
                float y1 = MouseEnd.Y;
                float y2 = MouseStart.Y;
                if (y1 > y2)
                {
                    y1 = MouseStart.Y;
                    y2 = MouseEnd.Y;
                }

                float x1 = MouseEnd.X;
                float x2 = MouseStart.X;
                if (x1 < x2)
                {
                    x1 = MouseStart.X;
                    x2 = MouseEnd.X;
                }

                Double yMax = GetRealY(y1);
                Double yMin = GetRealY(y2);
                long xMin = GetRealX(x2);
                long xMax = GetRealX(x1);
                DateTime dt1 = new DateTime(xMax);
                DateTime dt2 = new DateTime(xMin);
                TimeSpan dt = dt1 - dt2;
                if ((yMax - yMin) < 2 || dt.TotalMinutes < 60)//放大范围太小，不予处理
                {
                    return;
                }

                // The new limits take effect on the next paint, where XK and YK are derived again
                // from them.
                this.YMax = yMax;
                this.YMin = yMin;
                this.XMin = xMin;
                this.XMax = xMax;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Maps a tick count to a pixel x; GetRealX is its inverse. For example, with GAxisLeft 84
        /// and XK 0.001, the value XMin + 100000 lands at 84 + 100 = 184.
        /// </summary>
        private float GetGX(long x)    //得到X轴的坐标
        {
            return GAxisLeft + (x - XMin) * XK;
        }

        /// <summary>
        /// For example, GAxisTop 10, GAxisBottom 210, YMin 0 and YMax 100 give YK = -2, so y = 50
        /// maps to 210 - 100 = 110.
        /// </summary>
        private float GetGY(double y)  //得到y轴的坐标
        {
            return GAxisBottom + (float)(y - YMin) * YK;
        }

        private long GetRealX(float gx)
        {
            return (long)((gx - GAxisLeft) / XK) + XMin;
        }

        /// <summary>
        /// The inverse of GetGY. With the same example, gy = 110 gives (110 - 210) / -2 + 0 = 50.
        /// </summary>
        private double GetRealY(float gy)
        {
            return (gy - GAxisBottom) / YK + YMin;
        }

        private void ChartTotal_SizeChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void ChartTotal_Paint(object sender, PaintEventArgs e)
        {
            // The order matters: DrawBorder sets the plot rectangle before XK and YK are derived
            // from it. Any exception is swallowed, and the frame is left as far as it got.
            try
            {
                DrawBorder(e.Graphics);
                Pos = 0;
                XK = (GAxisRight - GAxisLeft) / (XMax - XMin);
                YK = (GAxisTop - GAxisBottom) / (float)(YMax - YMin);
                // Points may be added from another thread, so the tables are drawn under the lock.
                lock (lockXYPoints)
                {
                    DrawLine(e.Graphics);
                    DrawPeakMark(e.Graphics);
                    DrawOther(e.Graphics);
                }
            }
            catch
            { }
        }

    }
}
