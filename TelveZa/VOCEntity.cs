/*
 * Holds one compound in three roles: its configured integration window, colours and weights; its
 * calibration settings with calibration points and fitted segments; and the peak and concentration
 * results of one analysis. The largest EndTime among configured compounds decides when a live run
 * ends. Two comparers sort compounds by window start and ingredients by id.
 */
using System;
using System.Collections.Generic;
using ZalriRa.Voc.VOCEntitys;

namespace TelveZa
{
    /// <summary>
    /// 组分实体：组分配置（SpectralDefault.comp）、标定参数（Calibrationdel.std）和一次分析的峰结果
    /// </summary>
    public class VOCEntity
    {
        /// <summary>
        /// Backing lists are created on first read and have no setter, so callers always get the
        /// same list and change it in place, as SegmentQuery clears and refills SegmentPoint.
        /// </summary>
        private List<AdjustPoint> adjustpoint;
        private List<adjustSegment> segmentpoint;

        #region 组分配置
        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 积分窗口起始时间 单位分
        /// </summary>
        public float StartTime { get; set; }

        /// <summary>
        /// 积分窗口终止时间 单位分
        /// </summary>
        public float EndTime { get; set; }

        public int Integration { get; set; }

        public bool IsInterration { get; set; }

        /// <summary>
        /// Colours, Visible and units are copied from the configured compound onto each analysis
        /// result by RawDataOperate.analysis.
        /// </summary>
        public int ColorR { get; set; }

        public int ColorG { get; set; }

        public int ColorB { get; set; }

        /// <summary>
        /// 报警值
        /// </summary>
        public double WaringValue { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// 分子量
        /// </summary>
        public float MWeight { get; set; }

        /// <summary>
        /// 原子量
        /// </summary>
        public float AtomicWeight { get; set; }
        #endregion

        #region 标定参数
        /// <summary>
        /// 计算方式 0峰面积 1峰高 2半峰宽
        /// </summary>
        public int CountType { get; set; }

        /// <summary>
        /// 标定曲线类型，见 GlobalJALVEDOR.AdjsutFunctionType
        /// </summary>
        public int AdjustType { get; set; }

        public float AValue { get; set; }

        /// <summary>
        /// 斜率
        /// </summary>
        public float BValue { get; set; }

        /// <summary>
        /// 截距
        /// </summary>
        public float CValue { get; set; }

        /// <summary>
        /// 过零点
        /// </summary>
        public bool ZeroCross { get; set; }

        public bool Average { get; set; }

        public int Normalize { get; set; }

        public float NormalizeXiShu { get; set; }

        public string FIDUnit { get; set; }

        public int FIDUnitC { get; set; }

        public string FIDPeakUnit { get; set; }

        public string PeakAreaUnit { get; set; }

        /// <summary>
        /// RawDataOperate.analysis fills a result's PeakHeightUnit from the configured FIDPeakUnit.
        /// </summary>
        public string PeakHeightUnit { get; set; }

        public string ValueUnit { get; set; }

        public int StdGUnti { get; set; }

        /// <summary>
        /// 测量方式
        /// </summary>
        public int MsMode { get; set; }

        /// <summary>
        /// Only points with Checked set feed Utility.SegmentQuery, which turns them, in list order,
        /// into consecutive segments starting from (0, 0).
        /// </summary>
        public List<AdjustPoint> AdjustPoint
        {
            get
            {
                if (adjustpoint == null)
                {
                    adjustpoint = new List<AdjustPoint>();
                }
                return adjustpoint;
            }
        }

        /// <summary>
        /// 分段标定的各段，由 Utility.SegmentQuery 重建；created on first read.
        /// </summary>
        public List<adjustSegment> SegmentPoint
        {
            get
            {
                if (segmentpoint == null)
                {
                    segmentpoint = new List<adjustSegment>();
                }
                return segmentpoint;
            }
        }
        #endregion

        #region 分析结果
        /// <summary>
        /// Peak area and height are set as floats from the algorithm's double results by
        /// RawDataOperate.Peak.
        /// </summary>
        public float PeakArea { get; set; }

        public float PeakHeight { get; set; }

        public float PeakHalfWidth { get; set; }

        /// <summary>
        /// 保留时间 单位分
        /// </summary>
        public double Rtime { get; set; }

        /// <summary>
        /// 峰起点时间
        /// </summary>
        public double XPeakStart { get; set; }

        /// <summary>
        /// 峰终点时间
        /// </summary>
        public double XPeakEnd { get; set; }

        /// <summary>
        /// 浓度
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// 二次校准后的浓度
        /// </summary>
        public float TValue { get; set; }

        /// <summary>
        /// EndRun sets this to the run's start time, not the time the result was computed.
        /// </summary>
        public DateTime ValueTime { get; set; }
        #endregion
    }

    /// <summary>
    /// Orders compounds by StartTime only, like ZalriRa.ComponentComparer.
    /// </summary>
    public class VOCEntityComparer : IComparer<VOCEntity>
    {
        /// <summary>
        /// Compounds with equal StartTime compare as 0, and List.Sort is unstable, so their order
        /// after sorting is not fixed.
        /// </summary>
        public int Compare(VOCEntity x, VOCEntity y)
        {
            return x.StartTime.CompareTo(y.StartTime);
        }
    }

    /// <summary>
    /// Orders ingredients by id.
    /// </summary>
    public class IngredientCongComparer : IComparer<IngredientCong>
    {
        /// <summary>
        /// Ingredients compare by id alone; equal ids compare as 0.
        /// </summary>
        public int Compare(IngredientCong x, IngredientCong y)
        {
            return x.id.CompareTo(y.id);
        }
    }
}
