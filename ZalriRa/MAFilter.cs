/*
 * Smooths series of [time, value] pairs, keeping each time and replacing each value with a trimmed
 * mean of recent values. The returnFilter overloads build a fresh local queue on every call, so a
 * list's result does not depend on earlier calls. ReturnPoint and ReturnPointList push points one
 * at a time through the shared myq, so smoothing continues across calls until ClearQueue. Both
 * paths share the trimming and averaging in MAValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ZalriRa
{
    /// <summary>
    /// Moving filter over the last m + 1 values that drops one maximum and one minimum before
    /// averaging when more than two are held.
    /// </summary>
    public class MAFilter
    {
        /// <summary>
        /// Window length; the queue holds up to m + 1 values, so m = 0 returns each value
        /// unchanged.
        /// </summary>
        private int m;
        /// <summary>
        /// myq keeps state between ReturnPoint calls; ClearQueue resets it.
        /// </summary>
        private Queue<double> myq = new Queue<double>();
        private List<double[]> maFilterData = new List<double[]>();

        public MAFilter(int n)
        {
            m = n;
        }

        public MAFilter()
        {
            // GlobalComponent.filter1 is read once here, so later changes to it do not affect this
            // instance.
            m = GlobalComponent.filter1;
        }

        public void ClearQueue()
        {
            myq.Clear();
        }

        private double MAValue(double[] value)
        {
            try
            {
                double sum = 0;
                for (int i = 0; i < value.Length; i++)
                {
                    sum += value[i];
                }
                return sum / value.Length;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// With three or more values the extremes are removed; for example 1, 2, 9 average to 2.
        /// </summary>
        private double MAValue(Queue<double> value)
        {
            try
            {
                List<double> temp = value.ToList();
                if (temp.Count > 2)
                {
                    // Remove drops only the first match, so with 5, 5, 1 one 5 and the 1 are
                    // removed and the result is 5.
                    temp.Remove(temp.Max());
                    temp.Remove(temp.Min());
                }
                // The queue is never empty here because a value is always enqueued before this
                // call, so Average does not meet an empty list.
                return temp.Average();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<double[]> returnFilter(List<double[]> filterValue)
        {
            try
            {
                List<double[]> maData = new List<double[]>();
                Queue<double> qMA = new Queue<double>();
                // A negative window length falls back to 10.
                if (m < 0)
                {
                    m = 10;
                }
                for (int i = 0; i < filterValue.Count; i++)
                {
                    // The queue is trimmed to m before adding, so it holds up to m + 1 values.
                    if (qMA.Count > m)
                    {
                        // Dequeues the oldest values until m remain; the queue grows by one per
                        // step, so one value is removed each time.
                        int j = qMA.Count;
                        for (int k = 0; k < j - m; k++)
                            qMA.Dequeue();
                    }

                    qMA.Enqueue(filterValue[i][1]);

                    // Early outputs average fewer values: the first point keeps its own value, and
                    // the second is a plain mean of two because trimming needs three.
                    maData.Add(new double[2] { filterValue[i][0], MAValue(qMA) });
                }
                return maData;
            }
            catch (Exception e)
            {
                throw e;

            }
        }

        /// <summary>
        /// Same filter with n as the length for this call only; m is unchanged.
        /// </summary>
        public List<double[]> returnFilter(List<double[]> filterValue, int n)
        {
            try
            {
                List<double[]> maData = new List<double[]>();
                Queue<double> qMA = new Queue<double>();

                for (int i = 0; i < filterValue.Count; i++)
                {
                    // Unlike the other overload, n is used as given, with no fallback for negative
                    // values.
                    if (qMA.Count > n)
                    {
                        int j = qMA.Count;
                        for (int k = 0; k < j - n; k++)
                            qMA.Dequeue();
                    }

                    qMA.Enqueue(filterValue[i][1]);

                    maData.Add(new double[2] { filterValue[i][0], MAValue(qMA) });
                }
                return maData;
            }
            catch (Exception e)
            {
                throw e;

            }
        }

        public double[] ReturnPoint(double x, double y)
        {
            // The fallback to 10 changes m for all later calls on this instance.
            if (m < 0)
            {
                m = 10;
            }

            if (myq.Count > m)
            {
                int j = myq.Count;
                for (int k = 0; k < j - m; k++)
                    myq.Dequeue();
            }

            // The result depends on every value pushed since the last ClearQueue.
            myq.Enqueue(y);
            double[] data = new double[2] { x, MAValue(myq) };

            return data;
        }

        public double[] ReturnPoint(double[] point)
        {
            if (m < 0)
            {
                m = 10;
            }

            if (myq.Count > m)
            {
                int j = myq.Count;
                for (int k = 0; k < j - m; k++)
                    myq.Dequeue();
            }

            myq.Enqueue(point[1]);
            double[] data = new double[2] { point[0], MAValue(myq) };

            return data;
        }


        public List<double[]> ReturnPointList(List<double[]> data)
        {
            List<double[]> returnData = new List<double[]>();
            try
            {
                foreach (double[] d in data)
                {
                    returnData.Add(this.ReturnPoint(d));
                }
            }
            catch (Exception e)
            {
                // On an exception the points smoothed before the failing one are still returned.
                Trace.WriteLine(e);
            }
            return returnData;
        }

        
    }
}
