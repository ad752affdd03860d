using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using ZalriRa.Voc.VOCEntitys;

namespace TelveZa
{
    /// <summary>
    /// 程序用到的通用函数：目录、标志位、最小二乘、分段标定和计算表达式
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// 目录不存在时创建
        /// </summary>
        public static void CreateFloder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 读取第 bit 位，bit 31 为符号位
        /// </summary>
        public static bool GetbitValue(int value, int bit)
        {
            return ((value >> bit) & 1) == 1;
        }

        /// <summary>
        /// 置位或清零第 bit 位，返回新值
        /// </summary>
        public static int SetbitValue(int value, int bit, bool flag)
        {
            int mask = 1 << bit;
            return flag ? (value | mask) : (value & ~mask);
        }

        /// <summary>
        /// Least squares of column 2 (y) on column 1 (x): beta0 is the slope, beta1 the intercept,
        /// as AdjustSectionPoint stores them in BValue and CValue; R2 is the coefficient of
        /// determination.
        /// </summary>
        public static void LinearRegOLS(DataTable data, out float beta0, out float beta1, out float R2)
        {
            int n = data.Rows.Count;
            double sx = 0, sy = 0;
            foreach (DataRow row in data.Rows)
            {
                sx += Convert.ToDouble(row[0]);
                sy += Convert.ToDouble(row[1]);
            }
            double mx = sx / n, my = sy / n;
            double sxx = 0, sxy = 0, syy = 0;
            foreach (DataRow row in data.Rows)
            {
                double dx = Convert.ToDouble(row[0]) - mx;
                double dy = Convert.ToDouble(row[1]) - my;
                sxx += dx * dx;
                sxy += dx * dy;
                syy += dy * dy;
            }
            // 所有 x 相同时斜率无从计算
            double slope = sxx == 0 ? 0 : sxy / sxx;
            beta0 = (float)slope;
            beta1 = (float)(my - slope * mx);
            R2 = (float)(syy == 0 || sxx == 0 ? 0 : sxy * sxy / (sxx * syy));
        }

        /// <summary>
        /// Rebuilds the compound's SegmentPoint from its checked calibration points, paired as
        /// AdjustSection.GlobalSection pairs them: the first segment runs from (0, 0), each later
        /// one from the previous checked point. Returns false when no segment can be built.
        /// </summary>
        public static bool SegmentQuery(VOCEntity vocen)
        {
            vocen.SegmentPoint.Clear();
            AdjustPoint last = null;
            foreach (AdjustPoint point in vocen.AdjustPoint)
            {
                if (!point.Checked)
                {
                    continue;
                }
                DataTable dataTemp = new DataTable();
                dataTemp.Columns.Add("column1", typeof(float));//保存实际测量量
                dataTemp.Columns.Add("column2", typeof(float));//保存实际浓度量
                dataTemp.Rows.Add(last == null ? 0f : last.Measured, last == null ? 0f : last.Value);
                dataTemp.Rows.Add(point.Measured, point.Value);

                float beta0, beta1, R2;
                LinearRegOLS(dataTemp, out beta0, out beta1, out R2);
                adjustSegment segment = new adjustSegment();
                segment.Startpoint = last == null ? 0f : last.Measured;
                segment.Endpoint = point.Measured;
                segment.BValue = beta0;
                segment.CValue = beta1;
                vocen.SegmentPoint.Add(segment);
                last = point;
            }
            return vocen.SegmentPoint.Count > 0;
        }

        /// <summary>
        /// Evaluates a compound expression with value in place of x, e.g. "x*2+1"; an empty
        /// expression leaves the value unchanged.
        /// </summary>
        public static double Calculation(string expression, double value)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return value;
            }
            try
            {
                string exp = expression.Replace("x", "(" + value.ToString("R", CultureInfo.InvariantCulture) + ")");
                return Convert.ToDouble(new DataTable().Compute(exp, ""));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return value;
            }
        }
    }
}
