/*
 * Provides a five-point smoothing helper for time/value series that leaves the time column as it
 * is.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;

namespace ZalriRa
{
    public class Utility
    {
        /// <summary>
        /// Five-point smoothing of the value column into a copy, so every point is smoothed from
        /// the original values and the caller's data is left unchanged.
        /// </summary>
        public static List<double[]> linearSmooth(List<double[]> smoothdata)
        {
            // Clone copies each point array, so writes to curve never touch smoothdata. A null
            // list throws here, outside the try, and lists of five points or fewer come back as
            // unchanged copies.
            List<double[]> curve = smoothdata.ConvertAll(s => (double[])s.Clone());
            try
            {
                if (smoothdata.Count > 5)
                {
                    // The end weights sum to 5 or 10, so constants and straight lines pass through
                    // unchanged: the values 0 to 5 give 0 and 1 at the front, 2 and 3 inside, and
                    // 4 and 5 at the back.
                    curve[0][1] = (3 * smoothdata[0][1] + 2 * smoothdata[1][1] + smoothdata[2][1] - smoothdata[4][1]) / 5;

                    curve[1][1] = (4 * smoothdata[0][1] + 3 * smoothdata[1][1] + 2 * smoothdata[2][1] + smoothdata[3][1]) / 10;

                    for (int i = 2; i <= smoothdata.Count - 3; i++)
                        curve[i][1] = (smoothdata[i - 2][1] + smoothdata[i - 1][1] + smoothdata[i][1] + smoothdata[i + 1][1] + smoothdata[i + 2][1]) / 5;

                    curve[smoothdata.Count - 2][1] = (4 * smoothdata[smoothdata.Count - 1][1] + 3 * smoothdata[smoothdata.Count - 2][1] + 2 * smoothdata[smoothdata.Count - 3][1] + smoothdata[smoothdata.Count - 4][1]) / 10;

                    curve[smoothdata.Count - 1][1] = (3 * smoothdata[smoothdata.Count - 1][1] + 2 * smoothdata[smoothdata.Count - 2][1] + smoothdata[smoothdata.Count - 3][1] - smoothdata[smoothdata.Count - 5][1]) / 5;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            return curve;
        }
    }
}
