/*
 * Finds peaks in a time/value series between GlobalComponent.timeStart and timeEnd and appends one
 * ReComponent per accepted peak to a list kept across calls. process filters the window and takes
 * first and second differences through Derivative.Deriv. trendprocess scans the first-difference
 * series through pointTrend for turning-point times, peakprocess groups those times four at a time
 * into Peak ranges, and algorithm measures each range against a straight baseline. process then
 * drops small peaks, sets draw bounds and shifts indices to the full series. StateFlag and
 * stateTime carry over between windows and between process calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

namespace ZalriRa
{
    public class AlgorithmProcess
    {
        /// <summary>
        /// Results accumulate across process calls until CleaReComponet clears them; Recomponent
        /// returns this same list.
        /// </summary>
        private List<ReComponent> rcp = new List<ReComponent>();

        /// <summary>
        /// pointTrend's state: 0 after a window with a fall, 1 after the first window with none, 2
        /// while such windows continue, and 3 when a fall follows state 2. stateTime is the time
        /// noted with states 1 and 3.
        /// </summary>
        private int StateFlag = 0;
        private double stateTime = 0;

        public List<ReComponent> Recomponent
        {
            get
            {
                return rcp;
            }
        }

        public void CleaReComponet()
        {
            rcp.Clear();
        }

        /// <summary>
        /// Returns true once the whole pipeline finishes, even if the thresholds drop every peak.
        /// It returns false when work is off, data has under 50 points, a window bound lies past
        /// the last time, fewer than four turning points are found, or any step throws.
        /// </summary>
        public bool process(List<double[]> data)
        {
            try
            {
                bool flag = false;

                if (GlobalComponent.work)
                {
                    if (data == null || data.Count < 50)
                    {
                        return false;
                    }

                    // If end comes before start, GetRange throws and the catch returns false;
                    // equal bounds, as after init, give an empty window.
                    int start = data.FindIndex(s => s[0] >= GlobalComponent.timeStart);
                    int end = data.FindIndex(s => s[0] >= GlobalComponent.timeEnd);

                    if (start == -1 || end == -1)
                    {
                        return false;
                    }

                    MedFilter medFilter = new MedFilter();
                    MAFilter maFilter = new MAFilter();

                    List<double[]> orlData = data.GetRange(start, end - start);
                    List<double[]> filter = maFilter.returnFilter(orlData);

                    List<double[]> filterD1 = medFilter.returnFilter(Derivative.Deriv(filter));
                    List<double[]> filterD2 = medFilter.returnFilter(Derivative.Deriv(filterD1));


                    // A null from trendprocess makes ptime.Count throw into the catch; four times
                    // are needed because each Peak spans four turning points.
                    List<double> ptime = this.trendprocess(filterD1);
                    if (ptime.Count < 4)
                    {
                        return false;
                    }
                    List<Peak> pData = this.peakprocess(ptime, filter, filterD1);

                    // All indices produced here are relative to orlData; they are shifted by start
                    // only in the loop below, which takes only this call's results from first on.
                    int first = rcp.Count;
                    this.algorithm(pData, filterD2, orlData);

                    // Walks backward so RemoveAt never shifts an entry that has not been checked
                    // yet.
                    for (int i = rcp.Count-1; i >= first; i--)
                    {
                        if (rcp[i].PeakH < GlobalComponent.peakH || rcp[i].area < GlobalComponent.peakA)
                        {
                            rcp.RemoveAt(i);
                        }
                    }

                    for (int i = first; i < rcp.Count; i++)
                    {
                        // Values other than 1 and 2, such as init's 3, draw from startP to endP.
                        // Indices are still window-relative here, so start is added explicitly and
                        // the shift waits until after the switch.
                        switch (GlobalComponent.peakslicing)
                        {
                            case 1:
                                rcp[i].drawP1 = rcp[i].startP + start;
                                // Case 1 keeps the start. It ends at the last point from the peak
                                // on, leaving out filter's final point, whose value exactly equals
                                // the value at startP; when none matches it ends at endP.
                                List<double[]> posdata = filter.GetRange(rcp[i].peakP, filter.Count - rcp[i].peakP - 1);
                                // FindLastIndex returns an index inside posdata, so peakP and the
                                // start offset are added to reach the full data.
                                rcp[i].drawP2 = posdata.FindLastIndex(s => s[1] == filter[rcp[i].startP][1]);
                                if (rcp[i].drawP2 == -1)
                                {
                                    rcp[i].drawP2 = rcp[i].endP + start;
                                }
                                else
                                {
                                    rcp[i].drawP2 += rcp[i].peakP + start;
                                }
                                break;
                            case 2:
                                // Case 2 keeps the end and starts at the earliest point before the
                                // peak whose value exactly equals the value at endP. For peakP 5,
                                // negdata holds originals 4,3,2,1,0; matches at originals 1 and 3
                                // sit at reversed 3 and 1, FindLastIndex gives 3, and 5 - 3 - 1 =
                                // 1.
                                List<double[]> negdata = filter.GetRange(0, rcp[i].peakP);
                                negdata.Reverse();
                                int neg = negdata.FindLastIndex(s => s[1] == filter[rcp[i].endP][1]);
                                if (neg == -1)
                                {
                                    rcp[i].drawP1 = rcp[i].startP + start;
                                }
                                else
                                {
                                    rcp[i].drawP1 = negdata.Count - neg - 1 + start;
                                }
                                rcp[i].drawP2 = rcp[i].endP + start;
                                break;
                            default:
                                rcp[i].drawP1 = rcp[i].startP+start;
                                rcp[i].drawP2 = rcp[i].endP+start;
                                break;
                        }

                        rcp[i].startP += start;
                        rcp[i].endP += start;
                        rcp[i].peakP += start;
                    }

                    flag = true;
                }
                return flag;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Takes the lowest second-difference point in each Peak's range as its apex and measures
        /// height and area above the line joining the range ends in dataA. An empty range makes Min
        /// throw, and the catch then ends the loop, keeping what was already added.
        /// </summary>
        private void algorithm(List<Peak> data, List<double[]> dataD2, List<double[]> dataA)
        {
            try
            {
               for (int i = 0; i < data.Count; i++)
                    {
                        ReComponent t = new ReComponent();
                        double slope = 0;
                        double peakHeight = 0;
                        double area = 0;
                        double temp = 0;

                        List<double[]> signal = dataD2.GetRange(data[i].startcount, data[i].endcount - data[i].startcount);
                        double minD2 = signal.Min(s => s[1]);
                        int minD2n = signal.FindIndex(s => s[1] == minD2);
                        t.name = null;
                        t.startP = data[i].startcount;
                        t.startTime = data[i].starttime;
                        t.endP = data[i].endcount;
                        t.endTime = data[i].endtime;
                        t.peakP = minD2n + data[i].startcount;
                        t.Rtime = signal[minD2n][0];

                        // For ends (t=0, v=1) and (t=2, v=3) the slope is 1, so an apex at t=1,
                        // v=4 sits 2 above the baseline value of 2.
                        slope = (dataA[t.endP][1] - dataA[t.startP][1]) / (dataA[t.endP][0] - dataA[t.startP][0]);

                        temp = slope * (dataA[t.peakP][0] - dataA[t.startP][0]) + dataA[t.startP][1];
                        peakHeight = dataA[t.peakP][1] - temp;

                        // Each interior point adds its excess over the baseline times the time
                        // step back to the previous point times 60, so that apex with step 1 adds
                        // 120. Points below the line subtract.
                        for (int j = t.startP + 1; j < t.endP; j++)
                        {
                            temp = slope * (dataA[j][0] - dataA[t.startP][0]) + dataA[t.startP][1];
                            temp = dataA[j][1] - temp;
                            area += (dataA[j][0] - dataA[j - 1][0]) * 60 * temp;
                        }
                        t.PeakH = peakHeight;
                        t.area = area;
                        rcp.Add(t);
                    }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// Maps each time to the index in filter with exactly that time and skips misses. It then
        /// builds a Peak from any four consecutive points whose first-difference values each differ
        /// from the next by more than peakX; with peakX 3, the values 0, 5, -1, 6 qualify. The scan
        /// resumes after the fourth point, so peaks share no points. Returns null on any throw.
        /// </summary>
        private List<Peak> peakprocess(List<double> ptime,List<double[]> filter,List<double[]> filterD1)
        {
            try{
                List<Peak> peakS = new List<Peak>();
                List<peakpoint> peakPoints = new List<peakpoint>();
                for (int i = 0; i < ptime.Count; i++)
                {
                    int index = filter.FindIndex(s => s[0] == ptime[i]);
                    if (index == -1)
                        continue;

                    peakpoint p;
                    p.count = index;
                    p.timecount = ptime[i];
                    p.peakcount = filter[index][1];
                    p.peakDcount = filterD1[index][1];
                    p.trend = 0;
                    peakPoints.Add(p);
                }

                for (int i = 0; i < peakPoints.Count - 3; i++ )
                {
                    if (Math.Abs (peakPoints[i].peakDcount - peakPoints[i+1].peakDcount) > GlobalComponent.peakX)
                    {
                        if(Math.Abs (peakPoints[i+1].peakDcount - peakPoints[i+2].peakDcount) > GlobalComponent.peakX)
                        {
                            if(Math.Abs (peakPoints[i+2].peakDcount - peakPoints[i+3].peakDcount) > GlobalComponent.peakX)
                            {
                                Peak pk = new Peak();
                                pk.startcount = peakPoints[i].count;
                                pk.endcount = peakPoints[i+3].count;
                                pk.endtime = peakPoints[i + 3].timecount;
                                pk.endvalue = peakPoints[i + 3].peakcount;
                                pk.starttime = peakPoints[i].timecount;
                                pk.startvalue = peakPoints[i].peakcount;

                                peakS.Add(pk);

                                i = i + 3;
                            }
                        }
                    }
                }

           
                return peakS;
                 
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Slides a peakwindow-point window along data and keeps stateTime whenever pointTrend
        /// returns true in state 1 or 3. It then jumps so the next window starts just after this
        /// one: with peakwindow 15, a hit at i = 100 resumes at 115. Data no longer than peakwindow
        /// gives an empty list.
        /// </summary>
        private List<double> trendprocess(List<double[]> data)
        {
            try
            {

                List<double> pdata = new List<double>();
               List<double[]> list = new List<double[]>();
                for (int i = 0; i < data.Count - GlobalComponent.peakwindow; i++)
                {
                    list.Clear();
                    for (int j = 0; j < GlobalComponent.peakwindow; j++)
                    {
                        list.Add(data[i + j]);
                    }
                    if (this.pointTrend(list))
                    {
                        if (StateFlag == 1)
                        {
                            i = i + GlobalComponent.peakwindow - 1;
                            pdata.Add(stateTime);
                        }

                        if (StateFlag == 3)
                        {
                            i = i + GlobalComponent.peakwindow - 1;
                            pdata.Add(stateTime);
                        }
                    }
                }
                return pdata;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Each non-decreasing step adds to k, while a fall resets k and the state to 0. The
        /// exception is a first fall in state 2, which notes the time of the point before it and
        /// returns true in state 3. A window with no fall moves state 0 to 1, noting its first
        /// time, and any other state to 2. Otherwise it returns whether the last step was
        /// non-decreasing.
        /// </summary>
        private bool pointTrend(List<double[]> data)
        {
            try
            {
                bool flag = false;
                int k =0;
                for (int i = 0; i < data.Count-1; i++)
                {
                    if (data[i][1] <= data[i + 1][1])
                    {
                        k++;
                        flag = true;
                    }
                    else
                    {
                        if (StateFlag == 2)
                        {
                            // On entering state 2 no fall has come yet in this window, so k equals
                            // i and data[k] is the top before the fall.
                            stateTime = data[k][0];
                            k = 0;
                            StateFlag = 3;
                            return true;
                        }
                        k = 0;
                        StateFlag = 0;
                        flag = false;
                    }
                }

                if (StateFlag == 0 && k >= data.Count - 1)
                {
                    StateFlag = 1;
                    stateTime = data[0][0];
                }
                else if (k >= data.Count - 1)
                {
                    StateFlag = 2;
                }

                return flag;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return false;
            }
        }
    }

    /// <summary>
    /// A range built by peakprocess; startcount and endcount index the filtered window, not the
    /// full series.
    /// </summary>
    public class Peak
    {
        public int startcount { get; set; }

        public int endcount { get; set; }

        public double starttime { get; set; }

        public double endtime { get; set; }

        public double startvalue { get; set; }

        public double endvalue { get; set; }
    }
}
