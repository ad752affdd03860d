using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TelveZa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GCAnalyzer.Tests
{
    /// <summary>
    /// Synthetic chromatograms and the compound list the tests configure.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// 1200 points a minute with Gaussian peaks (retention time, height in mV, sigma 0.02 min)
        /// on a 0.2 mV baseline with a little fixed noise.
        /// </summary>
        public static List<double[]> Signal(double minutes, params double[][] peaks)
        {
            var points = new List<double[]>();
            var noise = new Random(1);
            for (int i = 0; i < minutes * 1200; i++)
            {
                double t = i * 0.000833333;
                double v = 0.2 + (noise.NextDouble() - 0.5) * 0.01 + peaks.Sum(p => p[1] * Math.Exp(-Math.Pow(t - p[0], 2) / (2 * 0.02 * 0.02)));
                points.Add(new[] { t, v });
            }
            return points;
        }

        public static string WriteRawFile(string file, List<double[]> points)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0.000000}\t{1:0.000000}", p[0], p[1])));
            return file;
        }

        /// <summary>
        /// xunit's AppDomain base directory has no trailing separator, while the program joins
        /// BaseDirectory + "CKVsys.ini": the shipped files are copied to those joined names.
        /// </summary>
        public static void ShippedFiles()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string name in new[] { "CKVsys.ini", "COMFID.config" })
                if (!dir.EndsWith("/")) File.Copy(Path.Combine(dir, name), dir + name, true);
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gc-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Two linear compounds by area, windows 0.6-1.1 and 1.5-2.2, as vocinit would load them.
        /// </summary>
        public static void Compounds()
        {
            GlobalJALVEDOR.PcVersion = (int)GlobalJALVEDOR.Version.WindowsCE;
            ZalriRa.GlobalComponent.init();
            GlobalJALVEDOR.vocparamlist.Clear();
            GlobalJALVEDOR.cpdExpressions.Clear();
            GlobalJALVEDOR.adjustTwo.Clear();
            GlobalJALVEDOR.vocparamlist.Add(new VOCEntity { ID = 1, Name = "CH4", StartTime = 0.6f, EndTime = 1.1f, Visible = true, ColorR = 255, AdjustType = 2, BValue = 0.001f, CValue = 0.5f, FIDUnitC = 1000 });
            GlobalJALVEDOR.vocparamlist.Add(new VOCEntity { ID = 2, Name = "NMHC", StartTime = 1.5f, EndTime = 2.2f, Visible = true, ColorB = 255, AdjustType = 2, BValue = 0.002f, FIDUnitC = 1000 });
        }
    }
}
