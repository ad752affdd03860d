/*
 * Builds a derivative-like series with one output point per input point, each keeping its input
 * time. Values span GlobalComponent.deriv1 samples, the last deriv1 points are copied unchanged,
 * and the method returns null if anything throws.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;

namespace ZalriRa
{
    public class Derivative
    {

        public static List<double[]> Deriv(List<double[]> data)
        {
            List<double[]> derivData = new List<double[]>();
            try
            {
                int n = GlobalComponent.deriv1;
                for (int i = 0; i < data.Count; i++)
                {
                    if (i + n < data.Count)
                    {
                        // The difference quotient is of value times time, rounded to two decimals:
                        // t=1, v=2 and t=3, v=4 give (12 - 2) / 2 = 5.
                        derivData.Add(new double[2] { data[i][0], Math.Round ((data[i + n][1] * data[i + n][0] - data[i][1]*data[i][0]) / (data[i + n][0] - data[i][0]), 2) });
                    }
                    else
                    {
                        derivData.Add(new double[2] { data[i][0], data[i][1] });
                    }
                }
                return derivData;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return null;
            }
        }

    }
}
