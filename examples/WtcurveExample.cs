using System;
using System.Windows.Forms;
using LorvaDex;

namespace Examples
{
    /// <summary>
    /// A window with a wtcurve: the grey temperature programme and the red measured curve, one
    /// point added every 100 ms as the oven follows the programme with a lag.
    /// </summary>
    static class WtcurveExample
    {
        public static void Run()
        {
            Form form = new Form { Text = "wtcurve", Width = 560, Height = 180 };
            wtcurve curve = new wtcurve { Dock = DockStyle.Fill };
            form.Controls.Add(curve);
            float x = 0, temp = 30;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (x >= 440) { timer.Stop(); return; }
                x += 4;
                // The programme holds 50 degrees, then climbs 10 degrees every 60 px to 100.
                float target = Math.Min(100, x < 70 ? 50 : 50 + (x - 70) / 6);
                temp += (target - temp) * 0.15f;
                curve.DrawPoint(x, temp);
            };
            form.Shown += (s, e) => timer.Start();
            Application.Run(form);
        }
    }
}
