/*
 * Measures one peak per registered Component inside that component's time window and appends a
 * ReComponent for it. analysis filters the whole series, takes first and second differences with
 * Derivative.Deriv and locates the steepest rise and fall in the window. PeakStart and PeakEnd
 * then set rough bounds, which are pulled to nearby minima before integrating above a straight
 * baseline. PeakStart writes detection and PeakEnd reads it, so they must run in that order.
 * IsAnalyzer marks a component done, so repeated calls on growing data pick up components whose
 * window was not covered before.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriRa
{
    public class VOCAlgorithm
    {
        /// <summary>
        /// Components stay listed until CleaComponet clears them; ClearIsAnalyzer makes every one
        /// eligible again.
        /// </summary>
        private List<Component> cp = new List<Component>();
        /// <summary>
        /// Results accumulate across analysis calls until CleaReComponet clears them; Recomponent
        /// returns this same list.
        /// </summary>
        private List<ReComponent> rcp = new List<ReComponent>();
        /// <summary>
        /// When true, the end search starts from the window's last point rather than the point of
        /// steepest fall.
        /// </summary>
        public bool Forceintegral = false;
        /// <summary>
        /// Noise level written by PeakStart and read by PeakEnd, which compares against half of it.
        /// </summary>
        double detection=0;
        public void addComponet(Component c)
        {
            if (cp == null)
            {
                cp = new List<Component>();
            }
            cp.Add(c);
        }

        public void SortComponet()
        {

        }

        public void CleaComponet()
        {
            cp.Clear();
        }

        public void CleaReComponet()
        {
            rcp.Clear();
        }

        public void ClearIsAnalyzer()
        {
            if (cp != null)
            {
                foreach (var v in cp)
                {
                    v.IsAnalyzer = false;
                }
            }
        }
        public List<ReComponent> Recomponent
        {
            get 
            {
                return rcp;
            }
        }

        /// <summary>
        /// Returns true if any component was measured in this call. Components whose window the
        /// data has not reached, or that span under 10 points, are skipped and retried later. The
        /// catch is outside the loop, so one throw ends the call with false even after results were
        /// added.
        /// </summary>
        public bool analysis(List<double[]> data)
        {
            bool flag = false;
            try
            {
                if (cp.Count > 0)
                {
                    for (int i = 0; i < cp.Count; i++)
                    {        
                        if (!cp[i].IsAnalyzer)
                        {
                            string name = cp[i].name;
                            double timestart = cp[i].startTime;
                            double timeend = cp[i].endTime;
                            int indexstart = TimeIndex(data, timestart);
                            int indexend = TimeIndex(data, timeend);
                            if (indexstart == -1 || indexend == -1 || indexend - indexstart < 10)
                            {
                                continue;
                            }

                            MedFilter medFilter = new MedFilter(20);
                            MAFilter maFilter = new MAFilter(5);
                            MAFilter maFilter20 = new MAFilter(20);

                            // Both filterings rerun over the whole series for each component;
                            // filter20 feeds the differences and filterA is the measured signal.
                            List<double[]> filter20 = maFilter20.returnFilter(data);
                            List<double[]> filterA = maFilter.returnFilter(data);

                            List<double[]> filterD1 = medFilter.returnFilter(Derivative.Deriv(filter20));
                            List<double[]> filterD2 = medFilter.returnFilter(Derivative.Deriv(filterD1));

                            int max = 0;
                            int id1 = 0;
                            int id2 = 0;

                            double threshold = this.Threshold(filterD1);

                            List<double[]> orgList = filterA.GetRange(indexstart, indexend - indexstart);
                            List<double[]> filterD11 = filterD1.GetRange(indexstart, indexend - indexstart);
                            List<double[]> filterD22 = filterD2.GetRange ( indexstart, indexend - indexstart);
                            if (filterD11.Count < 10 || filterD22.Count < 10)
                            {
                                continue;
                            }

                            // max and minD1n are the first points of steepest rise and steepest
                            // fall in the window, and maxn is the first apex of the filtered
                            // signal.
                            double maxD1 = filterD11.Max(s => s[1]);
                            max = filterD11.FindIndex(s => s[1] == maxD1);

                            double minD1 = 0;
                            int minD1n = 0;
                            if(Forceintegral)
                            {
                                minD1 = filterD11[filterD11.Count - 1][1];
                                minD1n =  filterD11.Count-1;
                            }else
                            {
                            minD1 = filterD11.Min(s => s[1]);
                            minD1n = filterD11.FindIndex(s => s[1] == minD1);
                            }

                            double maxD = orgList.Max(s => s[1]);
                           
                            int maxn = orgList.FindIndex(s => s[1] == maxD);

                            // Only the stretch before the steepest rise is searched. If fewer than
                            // 30 points lie there, id1 is 0 and the noise level is averaged from
                            // what is there, which is 0 when the stretch is empty.
                            List<double[]> start = filterD22.GetRange(0, max);
                            id1 = this.PeakStart(start);

                            if (id1 < 0)
                                id1 = 0;
                            List<double[]> end = filterD22.GetRange(minD1n, filterD22.Count - minD1n);
                            // PeakEnd adds minD1n back, so id2 is a window index no greater than
                            // the last one.
                            id2 = this.PeakEnd(end, minD1n);

                            // Pulls id1 to the lowest filtered value before the apex, and below
                            // pulls id2 to the lowest value between the steepest fall and it; ties
                            // take the first.
                            if ((maxn - id1) > 0)
                            {
                                start = orgList.GetRange(id1, maxn - id1);
                                minD1 = start.Min(s => s[1]);
                                
                                //刨除头部为峰的情况
                                id1 = id1 + start.FindIndex(s => s[1] == minD1);
                                if (id1 == -1)
                                {
                                    id1 = 0;
                                }
                            }

                            if ((id2 - minD1n) > 0)
                            {
                                end = orgList.GetRange(minD1n, id2 - minD1n);
                                minD1 = end.Min(s => s[1]);
                                id2 = minD1n + end.FindIndex(s => s[1] == minD1);
                                if (id2 == -1)
                                {
                                    id2 = orgList.Count - 1;
                                }
                            }


                            // From (t=1, v=0.2) to (t=3, v=0.4) the slope is 0.1, so an apex at
                            // t=2, v=0.5 is 0.2 above the baseline of 0.3, a height of 200.
                            double slop = (orgList[id2][1] - orgList[id1][1]) / (orgList[id2][0] - orgList[id1][0]);
                            double temp = slop * (orgList[maxn][0] - orgList[id1][0]) + orgList[id1][1];
                            double peakHeight = Math.Round(( orgList[maxn][1] - temp)*1000, 2);
                            double area = 0;
                            double part = 0;


                            int i1 = id1;
                            int i2 = id2;

                            // Heights of 100 or less are reported as zero, with both bounds at the
                            // window start.
                            if (peakHeight > 100)
                            {
                                // Each term is step times 60 times excess times 1000. A negative
                                // term before the apex restarts the integral there and re-aims the
                                // baseline from that point to i2. The first non-positive term
                                // after the apex ends the integral, and the apex's own term is
                                // added whenever it is reached.
                                for (int j = id1 + 1; j < id2; j++)
                                {
                                    part = slop * (orgList[j][0] - orgList[i1][0]) + orgList[i1][1];
                                    part = orgList[j][1] - part;
                                    temp = (orgList[j][0] - orgList[j - 1][0]) * 60 * part*1000;
                                    if (temp < 0 && j<maxn)
                                    {
                                        i1 = j;
                                        temp = 0;
                                        area = 0;
                                        slop = (orgList[i2][1] - orgList[i1][1]) / (orgList[i2][0] - orgList[i1][0]);
                                       
                                    }
                                    else if (temp <= 0 && j > maxn)
                                    {
                                        i2 = j;
                                        break;
                                    }
                                    else
                                        area += temp;
                                }
                                area = Math.Round(area, 2);

                                // The reported start is one point before the final anchor, unless
                                // that anchor is point 0.
                                if (i1 > 0)
                                {
                                    id1 = i1 - 1;
                                }else
                                {
                                    id1 = i1;
                                }

                                id2 = i2;

                                if (area <= 0)
                                {
                                    area = 0;
                                }
                            }
                            else
                            {
                                peakHeight = 0;
                                area = 0;
                                id1 = 0;
                                id2 = 0;
                            }
                            ReComponent t = new ReComponent();

                            t.name = name;
                            t.startP =indexstart+id1;
                            t.startTime = orgList[id1][0];
                            t.endP = indexstart + id2;
                            t.endTime = orgList[id2][0];
                            t.peakP = indexstart+maxn;
                            t.PeakH = peakHeight;
                            t.area = area;
                            t.Rtime =  orgList[maxn][0];

                            rcp.Add(t);

                            flag = true;

                            // Marked only after a result is stored, so skipped components are
                            // tried again on the next call.
                            cp[i].IsAnalyzer = true;
                        }
                    }
                }else
                    flag = false;
            
                return flag;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// First index whose time is at least n, or -1 if the series has not reached n yet.
        /// </summary>
        private int TimeIndex(List<double[]> data, double n)
        {
            return data.FindIndex(s => s[0] >= n);
        }

        /// <summary>
        /// Largest entry in the value column; Datamin mirrors it with the smallest. Both throw on
        /// an empty list.
        /// </summary>
        private double Datamax(List<double[]> data)
        {
            double max = data[0][1];
            for (int i = 0; i < data.Count; i++)
            {
                if (max < data[i][1])
                    max = data[i][1];
            }
            return max;
        }

        private double Datamin(List<double[]> data)
        {
            double min = data[0][1];
            for (int i = 0; i < data.Count; i++)
            {
                if (min > data[i][1])
                    min = data[i][1];
            }
            return min;
        }

        /// <summary>
        /// Population standard deviation of the value column, dividing by Count; an empty list
        /// gives NaN.
        /// </summary>
        private double Threshold(List<double[]> data)
        {
            double sum = 0;

            for (int i = 0; i < data.Count; i++)
            {
                sum += data[i][1];
            }
            sum = sum / data.Count;

            double sum2 = 0;
            for (int j = 0; j < data.Count; j++)
            {
                sum2 += Math.Pow((data[j][1] - sum), 2);
            }
            sum2 = sum2 / data.Count;

            return Math.Pow(sum2, 0.5);
        }

        /// <summary>
        /// Reverses data in place, which changes the caller's list, and returns one past the last
        /// non-positive value in original order, or 0 if there is none. With 10 points and the last
        /// such value at index 6, reversed index 3 gives 10 - 3 = 7.
        /// </summary>
        private int PeakStart(List<double[]> data, int n)
        {
            data.Reverse();
            int id = data.FindIndex(s => s[1] <=0);
            if (id == -1)
                id = 0;
            else {
                id = data.Count - id;
            }
            return id;
        }

        /// <summary>
        /// Uses the mean of the first 20 values as a noise level and returns where a run of 12
        /// non-decreasing values above it begins; lists under 30 points give 0, their noise level
        /// taken from the values there are.
        /// </summary>
        private int PeakStart( List<double[]> data)
        {
            if (data.Count < 30)
            {
                detection = Math.Round(data.Take(20).Select(s => s[1]).DefaultIfEmpty(0).Average(), 3);
                return 0;
            }
            try{
            int end = 0;
            int i = 0;
            double dtctn = 0;
            for (int j = 0; j < 20; j++)
            {
                dtctn += data[j][1];
            }
            detection = Math.Round(dtctn / 20    ,3);

            // A value under detection resets the run before the rise test. If points 40 to 51 are
            // at or above it and each is no greater than the next, i hits 12 at j = 51 and 51 - 12
            // + 1 = 40 is returned.
            for (int j=0;j< data.Count-1;j++)
            {
                if (data[j][1] < detection)
                {
                    i = 0;
                    continue;
                }
                if(data[j][1]<= data[j+1][1])
                {
                    i++;
                }else
                {
                    i = 0;
                }

                if(i>=12)
                {
                    end = j;
                    break;
                }
            }
            if (i >= 12)
                return end-i+1;
            else
                return 0;

            }catch(Exception e)
            {
                         System.Diagnostics.Trace.WriteLine(e);
                         return 0;
            }


        }

        /// <summary>
        /// Smooths a copy of data, then finds where the curve stays at or below half the noise
        /// level for 32 samples; n converts the result back to window coordinates.
        /// </summary>
        private int PeakEnd( List<double[]> data, int n)
        {
            data = Utility.linearSmooth(data);
            // Returns the last sample of the first 32-long run at or below half the noise level,
            // plus n. With no such value or run, it returns the last index plus n. A first hit at
            // 10 followed by only low values stops at 41.
            int id = data.FindIndex(s => s[1] <= (detection/2));
            int i = 0;
            if (id == -1)
                id = data.Count - 1;
            else
            {
                for (; id < data.Count-1; id++)
                {
                    if (data[id][1] <= (detection / 2)) i++; else i = 0;
                    if (i >= 32) break;
                }
            }
            return id+n;
        }
    }

    /// <summary>
    /// A named time window to measure; analysis sets IsAnalyzer once it stores a result for it.
    /// </summary>
    public class Component
    {

        public string name { get; set; }

        public double startTime { get; set; }

        public double endTime { get; set; }

        private bool isAnalyzer = false;
        public bool IsAnalyzer
        {
            get
            {
                return isAnalyzer;
            }
            set
            {
                isAnalyzer = value;
            }
        }
    }

    /// <summary>
    /// Orders by ascending startTime; equal or NaN times compare as 0.
    /// </summary>
    public class ComponentComparer : IComparer<Component>
    {
        public int Compare(Component x, Component y)
        {
            if (x.startTime < y.startTime)
            {
                return -1;
            }
            else if (x.startTime > y.startTime)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

    }

    /// <summary>
    /// One measured peak with full-series indices. AlgorithmProcess fills drawP1 and drawP2 and
    /// keeps PeakH raw. VOCAlgorithm.analysis leaves the draw points at 0 and scales PeakH by 1000,
    /// rounded.
    /// </summary>
    public class ReComponent
    {
        public string name { get; set; }

        public int startP { get; set; }

        public double startTime { get; set; }

        public int endP { get; set; }

        public double endTime { get; set; }

        public int peakP { get; set; }

        public double PeakH { get; set; }

        public double area { get; set; }

        public double Rtime { get; set; }

        public int drawP1 { get; set; }

        public int drawP2 { get; set; }
    }
}
