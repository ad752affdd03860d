/*
 * Turns raw peak measurements of named entries in the shared GlobalJALVEDOR.vocparamlist into
 * adjusted values and writes them back into that list. Each calculation finds the entry by Name.
 * Its AdjustType picks a linear or segmented formula, and its CountType picks which input that
 * formula uses. CValue stores its result in Value. TCValue also runs unit expressions and an
 * adjustTwo correction, then stores TValue. The getValue overloads read the figures back out of
 * any entity list. Every method reads or mutates static shared state, so callers see each other's
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriRa.Voc.VOCEntitys;

using SharedSpace;
using SQLiteOperate;

namespace TelveZa
{
    /// <summary>
    /// Holds only static methods and keeps no instance state.
    /// </summary>
    public class VOCEntityOperate
    {
        /// <summary>
        /// Records area, height and half-width on the named entry as floats and copies its Visible
        /// flag out through visshow. It computes a value only for the linear adjust type, as B·x +
        /// C, where x is area, height or half-width for CountType 0, 1 or 2. Any other AdjustType
        /// or CountType leaves the result 0. The exact double is returned while Value keeps its
        /// float rounding; for example, B=0.5, C=2, CountType 1 and height 10 give 7.
        /// </summary>
        public static double CValue(string name, double area, double height, double halfWidth, ref bool visshow)
        {
            double tval = 0;
            // FindIndex returns -1 when no entry has this exact, case-sensitive name, and the
            // indexer below then throws ArgumentOutOfRangeException.
            int index = GlobalJALVEDOR.vocparamlist.FindIndex((VOCEntity s) => s.Name == name);
            GlobalJALVEDOR.vocparamlist[index].PeakArea = (float)area;
            GlobalJALVEDOR.vocparamlist[index].PeakHeight = (float)height;
            GlobalJALVEDOR.vocparamlist[index].PeakHalfWidth = (float)halfWidth;
            visshow = GlobalJALVEDOR.vocparamlist[index].Visible;
            switch (GlobalJALVEDOR.vocparamlist[index].AdjustType)
            {
                case 1:
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Linear:
                    switch (GlobalJALVEDOR.vocparamlist[index].CountType)
                    {
                        case 0:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * area + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        case 1:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * height + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        case 2:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * halfWidth + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        default:
                            break;
                    }
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Segment:
                    break;
                default:
                    break;
            }
            GlobalJALVEDOR.vocparamlist[index].Value = (float)tval;
            return tval;
        }

        /// <summary>
        /// Computes from two inputs: val for CountType 0 and valH for CountType 1 and 2. It handles
        /// both the linear and the segmented type, then passes the result through the entry's
        /// compound input expression if one exists. Unlike the five-argument overload, it does not
        /// update the stored peak figures.
        /// </summary>
        public static double CValue(string name, double val, double valH)
        {
            double tval = 0;
            int index = GlobalJALVEDOR.vocparamlist.FindIndex((VOCEntity s) => s.Name == name);
            switch (GlobalJALVEDOR.vocparamlist[index].AdjustType)
            {
                case 1:
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Linear:
                    switch (GlobalJALVEDOR.vocparamlist[index].CountType)
                    {
                        case 0:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * val + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        case 1:
                        case 2:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * valH + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        default:
                            break;
                    }
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Segment:
                    switch (GlobalJALVEDOR.vocparamlist[index].CountType)
                    {
                        case 0:
                            // Every segment is checked, and a later match overwrites an earlier
                            // one, so with overlapping ranges the last containing segment wins;
                            // with no match the result stays 0.
                            for (int i = 0; i < GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count; i++)
                            {
                                adjustSegment tSegment = GlobalJALVEDOR.vocparamlist[index].SegmentPoint[i];
                                // Segments are open intervals, so the input must lie strictly
                                // between Startpoint and Endpoint. Beyond the last segment its
                                // formula is extrapolated; for example, last segment (10,20) with
                                // B=2, C=1 and val 25 gives 51. A value on a shared boundary, such
                                // as 10 between (0,10) and (10,20), matches neither and yields 0.
                                if (val > tSegment.Startpoint && val < tSegment.Endpoint)
                                {
                                    tval = tSegment.BValue * val + tSegment.CValue;
                                }
                                else if (val > tSegment.Startpoint && val >= tSegment.Endpoint && i == GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count - 1)
                                {
                                    tval = tSegment.BValue * val + tSegment.CValue;
                                }
                            }
                            break;
                        case 1:
                        case 2:
                            for (int i = 0; i < GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count; i++)
                            {
                                adjustSegment tSegment = GlobalJALVEDOR.vocparamlist[index].SegmentPoint[i];
                                // Uses the same open-interval search and last-segment
                                // extrapolation as above, applied to valH.
                                if (valH > tSegment.Startpoint && valH < tSegment.Endpoint)
                                {
                                    tval = tSegment.BValue * valH + tSegment.CValue;
                                }
                                else if (valH > tSegment.Startpoint && valH >= tSegment.Endpoint && i == GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count - 1)
                                {
                                    tval = tSegment.BValue * valH + tSegment.CValue;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // Only the first expression registered under this name is applied, with the adjusted
            // value passed to Utility.Calculation. Where followed by ToList never yields null, so
            // only the count test decides.
            List<CompoundExpression> tCps = GlobalJALVEDOR.cpdExpressions.Where(n => n.Name == name).ToList();
            if (tCps != null && tCps.Count > 0)
            {
                tval = Utility.Calculation(tCps[0].IExpression, tval);
            }
            GlobalJALVEDOR.vocparamlist[index].Value = (float)tval;
            // The return value is read back from the float field, so it carries float rounding
            // rather than the full double.
            return GlobalJALVEDOR.vocparamlist[index].Value;
        }

        /// <summary>
        /// Extends the two-input CValue pipeline with an output-unit expression and a second linear
        /// correction from adjustTwo, and stores the outcome in TValue while leaving Value alone.
        /// Each step feeds the next in a fixed order: adjust formula, input expression, output
        /// expression, adjustTwo.
        /// </summary>
        public static double TCValue(string name, double val, double valH)
        {
            double tval = 0;
            int index = GlobalJALVEDOR.vocparamlist.FindIndex((VOCEntity s) => s.Name == name);
            switch (GlobalJALVEDOR.vocparamlist[index].AdjustType)
            {
                case 1:
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Linear:
                    switch (GlobalJALVEDOR.vocparamlist[index].CountType)
                    {
                        case 0:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * val + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        case 1:
                        case 2:
                            tval = GlobalJALVEDOR.vocparamlist[index].BValue * valH + GlobalJALVEDOR.vocparamlist[index].CValue;
                            break;
                        default:
                            break;
                    }
                    break;
                case (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Segment:
                    switch (GlobalJALVEDOR.vocparamlist[index].CountType)
                    {
                        case 0:
                            for (int i = 0; i < GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count; i++)
                            {
                                adjustSegment tSegment = GlobalJALVEDOR.vocparamlist[index].SegmentPoint[i];
                                if (val > tSegment.Startpoint && val < tSegment.Endpoint)
                                {
                                    tval = tSegment.BValue * val + tSegment.CValue;
                                }
                                else if (val > tSegment.Startpoint && val >= tSegment.Endpoint && i == GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count - 1)
                                {
                                    tval = tSegment.BValue * val + tSegment.CValue;
                                }
                            }
                            break;
                        case 1:
                        case 2:
                            for (int i = 0; i < GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count; i++)
                            {
                                adjustSegment tSegment = GlobalJALVEDOR.vocparamlist[index].SegmentPoint[i];
                                if (valH > tSegment.Startpoint && valH < tSegment.Endpoint)
                                {
                                    tval = tSegment.BValue * valH + tSegment.CValue;
                                }
                                else if (valH > tSegment.Startpoint && valH >= tSegment.Endpoint && i == GlobalJALVEDOR.vocparamlist[index].SegmentPoint.Count - 1)
                                {
                                    tval = tSegment.BValue * valH + tSegment.CValue;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            List<CompoundExpression> tCps = GlobalJALVEDOR.cpdExpressions.Where(n => n.Name == name).ToList();
            if (tCps != null && tCps.Count > 0)
            {
                tval = Utility.Calculation(tCps[0].IExpression, tval);
            }

            // The output expression converts to the output unit, so it applies where that differs
            // from the input unit.
            List<CompoundExpression> tCps2 = GlobalJALVEDOR.cpdExpressions.Where(n => n.Name == name && n.IUnit != n.OUnit).ToList();
            int ti = -1;
            if (tCps2 != null && tCps2.Count > 0)
            {
                // The filter already requires IUnit to differ from OUnit, so this loop leaves ti
                // at the last entry, and the last such expression registered is the one applied.
                for (int i = 0; i < tCps2.Count; i++)
                {
                    if (tCps2[i].IUnit != tCps2[i].OUnit)
                    {
                        ti = i;
                    }
                }

                if (ti > -1)
                {
                    tval = Utility.Calculation(tCps2[ti].OExpression, tval);
                }
            }

            // With no adjustTwo entry the value passes through unchanged; otherwise, for example,
            // tval 11 with B=1.5 and C=-1 gives TValue 15.5.
            int adjust2Index = GlobalJALVEDOR.adjustTwo.FindIndex(s => s.name == name);
            if (adjust2Index != -1)
            {
                GlobalJALVEDOR.vocparamlist[index].TValue = (float)(tval * GlobalJALVEDOR.adjustTwo[adjust2Index].BValue + GlobalJALVEDOR.adjustTwo[adjust2Index].CValue);
            }
            else
            {
                GlobalJALVEDOR.vocparamlist[index].TValue = (float)tval;
            }
            return GlobalJALVEDOR.vocparamlist[index].TValue;
        }
        

        /// <summary>
        /// Copies the raw peak area, height and half-width of the named entity from the given list,
        /// which need not be the shared one; an unknown name makes the indexer throw.
        /// </summary>
        public static void getValue(List<VOCEntity> voc, string name, ref double area, ref double height, ref double halfWidth)
        {
            int vindex = voc.FindIndex((VOCEntity s) => s.Name == name);
            area = voc[vindex].PeakArea;
            height = voc[vindex].PeakHeight;
            halfWidth = voc[vindex].PeakHalfWidth;
        }

        /// <summary>
        /// Performs the same lookup, also returns Value, and rounds each float to three decimals,
        /// so a stored 1.23456 comes back as 1.235.
        /// </summary>
        public static void getValue(List<VOCEntity> voc, string name, ref double area, ref double height, ref double halfWidth, ref double value)
        {
            int vindex = voc.FindIndex((VOCEntity s) => s.Name == name);
            area = Math.Round((double)voc[vindex].PeakArea, 3);
            height = Math.Round((double)voc[vindex].PeakHeight, 3);
            halfWidth = Math.Round((double)voc[vindex].PeakHalfWidth, 3);
            value = Math.Round((double)voc[vindex].Value, 3);
        }
    }
}
