/*
 * Median-smooths lists of two-element points, keeping each point's first element and replacing its
 * second with a median of nearby second elements. The returnFilter overloads work on a whole list,
 * with a window centred on each point. ReturnPoint works one point at a time over a queue of
 * recent values that persists between calls until ClearQueue empties it. Both paths share the
 * window length m, which either path may overwrite, and both compute medians through MedValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ZalriRa
{
    public class MedFilter
    {
        /// <summary>
        /// Window length. A negative value is replaced with 5 by returnFilter and with 10 by
        /// ReturnPoint, and the replacement stays in the field.
        /// </summary>
        private int m;
        public MedFilter(int n)
        {
            //中位滤波长度
            m = n;
        }
        public MedFilter() 
        {
            //中位滤波长度
            m = GlobalComponent.filter2;
        }
        /// <summary>
        /// Recent second elements for ReturnPoint, oldest first.
        /// </summary>
        Queue<double> myq = new Queue<double>();
        public void ClearQueue()
        {
            myq.Clear();
        }
        //中位值函数 参数必须是不为空的
        private double MedValue(double[] value)
        {
            try
            {
                if (value.Length == 0)
                    return 0;
                // Sorts the caller's array in place, so callers pass a scratch copy.
                Array.Sort(value);
                double a;
                // An odd length takes the middle element: 5 values give index (5+1)/2-1 = 2. An
                // even length averages the two middle ones: 4 values average indices 1 and 2.
                if ((value.Length & 0x1)>0)
                {
                    a = value[(value.Length + 1) / 2 - 1];
                }
                else
                {
                    a = (value[value.Length / 2 - 1] + value[value.Length / 2]) / 2;
                }
                return a;
            }
            catch (Exception ext)
            {
                Trace.WriteLine(ext);
                throw ;
            }
        }
        //返回中位滤波值
        public List<double[]> returnFilter(List<double[]> filterValue)
        {
            try
            {
                List<double[]> listvalue = new List<double[]>();
                if (m < 0)
                {
                    m = 5;
                }
                for (int i = 0; i < filterValue.Count; i++)
                {
                    // The window runs from i - m/2 to i + m/2 inclusive, clipped to the list, so
                    // an even m spans m+1 points. With m = 5 and 10 points, i = 0 uses indices
                    // 0..2 and i = 3 uses 1..5. With m = 0, each value comes back unchanged.
                    int minnumber = (i - m / 2 < 0) ? 0 : (i - m / 2);
                    int manynumber = (i + m / 2 + 1 > filterValue.Count) ? filterValue.Count : (i + m / 2 + 1);
                    double[] tem = new double[manynumber - minnumber];
                    int j = 0;
                    for (int ii = 0; ii < tem.Length; ii++)
                    {
                        tem[j++] = filterValue[minnumber + ii][1];
                    }
                    listvalue.Add(new double[2] { filterValue[i][0], MedValue(tem) });
                }

                return listvalue;
            }
            catch (Exception ext)
            {
                Trace.WriteLine(ext);
                throw;
            }
        }
        public List<double[]> returnFilter(List<double[]> filterValue, int n)
        {
            try
            {
                List<double[]> listvalue = new List<double[]>();
                // The new length stays in m and affects later calls of the other overload and of
                // ReturnPoint.
                m = n;
                if (m < 0)
                {
                    m = 5;
                }
                for (int i = 0; i < filterValue.Count; i++)
                {
                    int minnumber = (i - m / 2 < 0) ? 0 : (i - m / 2);
                    int manynumber = (i + m / 2 + 1 > filterValue.Count) ? filterValue.Count : (i + m / 2 + 1);
                    double[] tem = new double[manynumber - minnumber];
                    int j = 0;
                    for (int ii = 0; ii < tem.Length; ii++)
                    {
                        tem[j++] = filterValue[minnumber + ii][1];
                    }
                    listvalue.Add(new double[2] { filterValue[i][0], MedValue(tem) });
                }

                return listvalue;
            }
            catch (Exception ext)
            {
                Trace.WriteLine(ext);
                throw;
            }
        }
        private double MeValueQ(Queue<double> value)
        {
            try
            {
                // MedValue needs an array and sorts it, so the median is taken on this copy and
                // the queue's order is kept.
                double[] valuetemp = new double[value.Count];
                int i = 0;
                foreach (double v in value)
                {
                    valuetemp[i] = v;
                    i++;
                }
                return  MedValue(valuetemp);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
        public double[] ReturnPoint(double[] point)
        {
            if (m < 0)
            {
                m = 10;
            }

            double[] value;
            // Trimming to m happens before the enqueue, so the median covers up to m+1 latest
            // values. With m = 3, a fourth value joins three kept ones, and the next call drops
            // the oldest before adding.
            if (myq.Count > m)
            {
                int count = myq.Count;
                for (int i = 0; i < count - m; i++) myq.Dequeue();
            }
            myq.Enqueue(point[1]);
            value = new double[2] { point[0], MeValueQ(myq) };
            return value;
        }
        //返回多个点的中位滤波值
        public List<double[]> ReturnPointList(List<double[]> data)
        {
            List<double[]> listvalue = new List<double[]>();
            try
            {
                // Points pass through ReturnPoint in order, so results carry on from whatever the
                // queue held before this call.
                foreach (double[] d in data)
                {
                    listvalue.Add(ReturnPoint(d));
                }
                returnFilter(data);
            }
            catch (Exception m)
            {
                // On an exception, the results built so far are returned instead of being
                // rethrown.
                Trace.WriteLine(m);
            }
            return listvalue;
        }
    }
}
