/*
 * Defines calibration data holders and builds segmented calibration lines from them. AdjustPoint
 * and AdjustPointEx each carry a concentration value, a measured value and source-file details,
 * plus an OrigData list that is created empty on first read. AdjustSection.GlobalSection walks the
 * global compound list. For each compound set to segmented calibration, it fits one line per
 * checked calibration point and appends the result as an AdjustSectionPoint to
 * GlobalJALVEDOR.adjustsplist. A compound's segments are chained, so each one starts at the
 * checked point where the previous one ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;

namespace TelveZa
{
    /// <summary>
    /// Groups named thresholds, each made of a numeric value with its own bool switch; nothing in
    /// this file reads them or checks the pairs against each other.
    /// </summary>
    public class AdjustASEx
    {
        public string name { get; set; }

        public bool Iszero { get; set; }

        public double zero { get; set; }

        public bool IsFull { set; get; }

        public double Full { get; set; }

        public bool IsMinArea { set; get; }
        public double MinArea { get; set; }

        public bool IsMinPeakH { get; set; }
        public double MinPeakH { get; set; }

       
    }
    /// <summary>  
    /// 校正参数 标定点
    /// </summary>
    [Serializable]
    public class AdjustPoint
    {
        /// <summary>
        /// Backing field for OrigData; it stays null until the getter first runs.
        /// </summary>
        private List<AdjustPoint> origdata;

        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }

        public string Name { get; set; }
        public bool Checked { get; set; }

        /// <summary>
        /// 对应组分浓度值
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// 该点处组分浓度值的标准单位
        /// 整数类型，枚举值
        /// 20230605 添加 参考PPB单位
        /// </summary>
        public int StdGUnti { get; set; }

        /// <summary>
        /// 对应组分浓度值的单位
        /// </summary>
        public string ValueUnit { get; set; }

        /// <summary>
        /// 测量值
        /// </summary>
        public float Measured { get; set; }

        /// <summary>
        /// 测量方式
        /// </summary>
        public int MsMode { get; set; }

        /// <summary>
        /// 浓度单位
        /// </summary>
        public string MeasuredUnit { get; set; }

        /// <summary>
        /// 标定点上位机文件路径，标定时使用此值读取本地文件，若文件不存在则提示用户选择
        /// </summary>
        public string FilePath { get; set; }


        /// <summary>
        /// 标定点上位机文件名称，标定时显示的名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Get-only and never returns null: the first read creates an empty list and later reads
        /// return that same instance, so callers fill it with Add rather than replacing it.
        /// </summary>
        public List<AdjustPoint> OrigData
        {
            get
            {
                if (origdata== null)
                {
                    origdata = new List<AdjustPoint>();
                }
                return origdata;
            }
        }

    }

    public class AdjustPointEx
    {
        /// <summary>
        /// Lazily created like the AdjustPoint field, and this list also holds AdjustPoint items,
        /// not AdjustPointEx.
        /// </summary>
        private List<AdjustPoint> origdata;
      
        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 该点处的组分峰高
        /// </summary>
        public float peakHeight { get; set; }

        /// <summary>
        /// 该点处的组分峰面积
        /// </summary>
        public float PeakArea { get; set; }


        /// <summary>
        /// 该点处的组分保留时间 单位分
        /// </summary>
        public double Rtiem { get; set; }

        /// <summary>
        /// 标定数据，转换之后的峰面积或者浓度的单位
        /// </summary>
        public string FIDUnit { get; set; }

        /// <summary>
        /// FID浓度单位 整数类型，枚举值 
        /// 20230605 添加 参考PPB单位
        /// </summary>
        public int FidUnitC { get; set; }


        /// <summary>
        /// FID峰面积单位
        /// </summary>
        public string FIDPeakUnit { get; set; }

     


        public bool Checked { get; set; }
        /// <summary>
        /// 该点处真实浓度值，用来保存或者查看，标定数据
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// 该点处真实浓度值，用来保存或者查看，标定数据
        /// </summary>
        public float mgm3Value { get; set; }
        
        /// <summary>
        /// 该点处组分浓度值的标准单位
        /// 整数类型，枚举值
        /// 20230605 添加 参考PPB单位
        /// </summary>
        public int StdGUnti { get; set; }

        /// <summary>
        /// 对应组分浓度值的单位
        /// </summary>
        public string ValueUnit { get; set; }

        /// <summary>
        /// 浓度，可以是峰面积，或基线数据区数值，看测量方式
        /// </summary>
        public float Measured { get; set; }

        /// <summary>
        /// 测量方式
        /// </summary>
        public int MsMode { get; set; }

        /// <summary>
        /// 浓度单位
        /// </summary>
        public string MeasuredUnit { get; set; }

        /// <summary>
        /// 标定点上位机文件路径，标定时使用此值读取本地文件，若文件不存在则提示用户选择
        /// </summary>
        public string FilePath { get; set; }
        

        /// <summary>
        /// 标定点上位机文件名称，标定时显示的名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Works like AdjustPoint.OrigData: an empty list is created on first read, and the same
        /// instance is returned after that.
        /// </summary>
        public List<AdjustPoint> OrigData
        {
            get
            {
                if (origdata== null)
                {
                    origdata = new List<AdjustPoint>();
                }
                return origdata;
            }
        }
    }
    /// <summary>
    /// One fitted segment produced by GlobalSection; start and end hold the Measured values of the
    /// two endpoints used for the fit.
    /// </summary>
    public class AdjustSectionPoint
    {
        /// <summary>
        /// 组份名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 当前测量值起始量程
        /// </summary>
        public float start { get; set; }

        /// <summary>
        /// 当前测量值终止量程
        /// </summary>
        public float end { get; set; }

        /// <summary>
        /// 归一化系数
        /// </summary>
        public float NormalizeXiShu { get; set; }

        /// <summary>
        /// 计算的斜率值
        /// </summary>
        public float BValue { get; set; }

        /// <summary>
        /// 计算的截距值
        /// </summary>
        public float CValue { get; set; }
    }

    public class AdjustSection
    {
        #region  全局分段标定情况
        /// <summary>
        /// 全局分段标定情况
        /// </summary>
        public bool GlobalSection()
        {
           
            try
            {

                // Each compound in the global parameter list is handled on its own. An exception
                // stops the whole pass, and segments already added to GlobalJALVEDOR.adjustsplist stay
                // there, and false is returned.
                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    // Only compounds whose AdjustType equals AFT_Segment get segments; others are
                    // skipped and leave the list untouched.
                    VOCEntity vocen = GlobalJALVEDOR.vocparamlist[i];
                    if (vocen.AdjustType == (int)GlobalJALVEDOR.AdjsutFunctionType.AFT_Segment)
                    {
                        // Counts the checked points seen so far for this compound; while it is
                        // zero, the next checked point starts its segment from the origin.
                        int qiditag = 0;
                        // Holds the index of the last checked point, so unchecked points in
                        // between are passed over when segments are chained.
                        int zhongdintag = 0;

                        for (int j = 0; j < vocen.AdjustPoint.Count; j++)
                        {
                            // Unchecked points produce no segment and are never used as endpoints.
                            if (vocen.AdjustPoint[j].Checked)
                            {
                                AdjustSectionPoint point = new AdjustSectionPoint();

                                // A fresh two-row table is built for each segment, with column1
                                // taking Measured and column2 taking Value, so the regression runs
                                // on just these two points.
                                DataTable dataTemp = new DataTable();
                                dataTemp.Columns.Add("column1", System.Type.GetType(" System.Single"));//保存实际测量量
                                dataTemp.Columns.Add("column2", System.Type.GetType(" System.Single"));//保存实际浓度量

                                // Example: checked points (Measured 10, Value 5) and (30, 20),
                                // with an unchecked point between them, give the segment
                                // (0,0)-(10,5) with start 0 and end 10, then (10,5)-(30,20) with
                                // start 10 and end 30.
                                if (qiditag == 0)
                                {
                                    System.Data.DataRow dr0 = dataTemp.NewRow();
                                    dr0[0] = 0f;
                                    dr0[1] = 0f;
                                    dataTemp.Rows.Add(dr0);
                                    point.start = 0f;
                                }
                                else
                                {// 以上一个启用的标定点作为起始点
                                    System.Data.DataRow dr1 = dataTemp.NewRow();
                                    dr1[0] = vocen.AdjustPoint[zhongdintag].Measured;
                                    dr1[1] = vocen.AdjustPoint[zhongdintag].Value;
                                    point.start = vocen.AdjustPoint[zhongdintag].Measured;
                                    dataTemp.Rows.Add(dr1);
                                }

                                System.Data.DataRow dr2 = dataTemp.NewRow();
                                dr2[0] = vocen.AdjustPoint[j].Measured;
                                dr2[1] = vocen.AdjustPoint[j].Value;
                                point.end = vocen.AdjustPoint[j].Measured;
                                dataTemp.Rows.Add(dr2);

                                // These two are updated only after both rows are written, because
                                // the next checked point must see this one as its starting
                                // endpoint.
                                qiditag += 1;
                                zhongdintag = j;

                                float beta0 = 0;
                                float beta1 = 0;
                                float R2 = 0;
                                // Fits the two rows, and the results come back only through the
                                // out parameters.
                                Utility.LinearRegOLS(dataTemp, out beta0, out beta1, out R2);

                                point.name = vocen.Name;
                                // beta0 goes to BValue, beta1 to CValue and R2 to NormalizeXiShu
                                // exactly as returned, with no conversion here.
                                point.BValue = beta0;
                                point.CValue = beta1;
                                point.NormalizeXiShu = R2;
                                // Segments are appended; nothing in this method clears
                                // adjustsplist first, so a second call adds another full set.
                                GlobalJALVEDOR.adjustsplist.Add(point);
                            }
                        }
                    }
                }

               
                
                // True means every compound was processed without an exception, even when no
                // segment was added.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is only traced, so the caller sees nothing but false.
                Trace.WriteLine(ex);
                return false;
            }
        }
        #endregion
    }
}
