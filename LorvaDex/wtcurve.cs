using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorvaDex
{
    /// <summary>
    /// 用于对曲线绘制
    /// </summary>
    public partial class wtcurve : UserControl
    {
        #region 属性初始化
        private float fltWidth= 450;
        private float fltHeight= 100;
        private Color[] clrsCurveColors = new[] { Color.Gray, Color.Red };
        private int intCurveSize = 2;

        /// <summary>
        /// 内容的坐标集合  横坐标
        /// </summary>
        private List<float> XPoints = new List<float> { 0 };
        /// <summary>
        /// 内容的坐标集合   纵坐标
        /// </summary>
        private List<float> YPoints = new List<float> { 0 };
        /// <summary>
        /// 背景的坐标集合
        /// </summary>
        private List<Point> BGPoints = new List<Point>();

        private PictureBox PB = new PictureBox();

        private List<Point> MyPoints = new List<Point>();
        #endregion

        private Graphics objGraphics;
        private Bitmap objBitmap;

        public wtcurve()
        {
            InitializeComponent();
        }

        public void InitPaint(List<Point>PrePoint, int process ,int MinTemp , int MaxTemp)
        {
            // Every label is derived from the minimum, so the scale always spans 100 degrees. The
            // MaxTemp argument does not affect the labels.
            this.MaxTemp.Text = (MinTemp + 100) .ToString() + "-";
            this.MinTemp.Text = MinTemp.ToString() + "-";
            MidTemp.Text = (MinTemp + 50).ToString() + "-";

            fYMinSlice = MinTemp;
            // The first curve point starts at the minimum, which is the bottom edge of the plot.
            YPoints[0] = MinTemp;
            for (int i = 0; i <PrePoint.Count; i++)
            {
                BGPoints.Add(new Point(PrePoint[i].X, PrePoint[i].Y));
            }

            // Pads the reference profile out horizontally at its last Y, one point per pixel,
            // until X reaches 440. PrePoint must not be empty, or indexing Count - 1 throws.
            for (int i = PrePoint[PrePoint.Count-1].X; 440-i >0; i++)
            {
                BGPoints.Add(new Point(i, PrePoint[PrePoint.Count - 1].Y));
            }
            // The PictureBox fills Drawboard, so the bitmap is shown at panel size.
            PB.Parent = Drawboard;
            PB.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// 初始化绘图
        /// </summary>
        private void InitializeGraph()
        {
            // A new bitmap and Graphics are made on every redraw, sized to the panel, and the grey
            // profile is drawn again before the red curve. The previous Graphics is released here,
            // the previous bitmap by DrawPoint once it is no longer shown.
            if (objGraphics != null)
                objGraphics.Dispose();
            objBitmap = new Bitmap(Drawboard.Width, Drawboard.Height);
            objGraphics = Graphics.FromImage(objBitmap);
            objGraphics.Clear(Color.White);
            if (BGPoints.Count > 0)
            {
                Pen objPen = new Pen(Color.Gray, 1);
                PointF[] objCurvePoints = new PointF[BGPoints.Count];
                float X = 0;
                float Y = 0;

                for (int i = 0; i < BGPoints.Count; i++)
                {
                    X = BGPoints[i].X;
                    // Screen Y is fltHeight - value + fYMinSlice, so the minimum temperature lands
                    // on the bottom edge: with minimum 30 and height 100, a value of 30 maps to Y
                    // 100 and a value of 130 maps to Y 0.
                    Y = fltHeight - BGPoints[i].Y + fYMinSlice;
                    objCurvePoints[i] = new PointF(X, Y);
                }
                objGraphics.DrawCurve(objPen, objCurvePoints, 0.1f);
                objPen.Dispose();
            }
        }

        /// <summary>
        /// 绘制内容
        /// </summary>
        /// <param name="objGraphics">初始化时用的图像</param>
        /// <param name="clrCurrentColor">绘制的颜色</param>
        private void DrawContent(ref Graphics objGraphics, Color clrCurrentColor)
        {
            if (XPoints.Count > 0)
            {
                Pen objPen = new Pen(clrCurrentColor, intCurveSize);
                PointF[] objCurvePoints = new PointF[XPoints.Count];
                float X=0;
                float Y=0;

                for (int i = 0; i < XPoints.Count; i++)
                {
                    X = XPoints[i];
                    Y = fltHeight-YPoints[i] + fYMinSlice;
                    objCurvePoints[i] = new PointF(X, Y);
                }
                objGraphics.DrawCurve(objPen, objCurvePoints, 0.1f);
                objPen.Dispose();
            }
        }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <returns>返回图片</returns>
        public Bitmap CreateImage()
        {
            InitializeGraph();
            //两个数量相等时可有进行绘图
            if (YPoints.Count == XPoints.Count)
            {
                DrawContent(ref objGraphics, clrsCurveColors[1]);
            }
            return objBitmap;
        }

        private float fYMinSlice;

        /// <summary>
        /// 添加坐标
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        public void DrawPoint (float x, float y )
        {
            XPoints.Add(x);
            YPoints.Add(y);
            // Each added point repaints the whole image, so the redraw cost grows with the number
            // of points; the image shown before is released.
            Image shown = PB.Image;
            PB.Image = CreateImage();
            if (shown != null)
                shown.Dispose();
        }

        private void wtcurve_Load(object sender, EventArgs e)
        {
            MyPoints.Add(new Point(0,50));
            MyPoints.Add(new Point(60, 50));
            MyPoints.Add(new Point(70, 50));
            MyPoints.Add(new Point(90, 60));
            MyPoints.Add(new Point(120, 60));
            MyPoints.Add(new Point(150, 70));
            MyPoints.Add(new Point(180, 70));
            MyPoints.Add(new Point(210, 80));
            MyPoints.Add(new Point(240, 80));
            MyPoints.Add(new Point(270, 90));
            MyPoints.Add(new Point(300, 90));
            MyPoints.Add(new Point(330, 100));
            MyPoints.Add(new Point(360, 100));
            InitPaint(MyPoints, 5, 30, 100);


            DrawPoint(0, 30);
        }
    }
}
