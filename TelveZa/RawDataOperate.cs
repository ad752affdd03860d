using System;
using System.Collections.Generic;
using System.IO;
using ZalriRa;

namespace TelveZa
{
    /// <summary>
    /// 一次分析的原始数据文件经算法分析后的结果
    /// </summary>
    public class RawData
    {
        /// <summary>
        /// 每个找到的峰一个组分
        /// </summary>
        public List<VOCEntity> vocentity { get; set; }
    }

    /// <summary>
    /// 读取原始数据文件（每行 时间\t信号，CDAfile 读取、FIDSerialPort 写出的格式）
    /// </summary>
    public class RawDataOperate
    {
        /// <summary>
        /// Reads the file's points and analyses them (see analysis); null when the file holds no
        /// point.
        /// </summary>
        public static RawData read(string file)
        {
            // 空文件不交给 CDAfile，以免弹出提示框
            if (!File.Exists(file) || new FileInfo(file).Length == 0)
            {
                return null;
            }
            List<double[]> points = new List<double[]>();
            CDAfile cda = new CDAfile();
            cda.setFileName(file);
            cda.openFile();
            cda.readData(ref points);
            return analysis(points);
        }

        /// <summary>
        /// Analyses one run's points over the configured compound windows with a new VOCAlgorithm
        /// and returns one VOCEntity per result; null when there is no point.
        /// </summary>
        public static RawData analysis(List<double[]> points)
        {
            if (points == null || points.Count == 0)
            {
                return null;
            }

            VOCAlgorithm algorithm = new VOCAlgorithm();
            foreach (VOCEntity voc in GlobalJALVEDOR.vocparamlist)
            {
                Component cp = new Component();
                cp.name = voc.Name;
                cp.startTime = Math.Round(voc.StartTime, 3);
                cp.endTime = Math.Round(voc.EndTime, 3);
                algorithm.addComponet(cp);
            }
            algorithm.analysis(points);

            RawData rawdata = new RawData();
            rawdata.vocentity = new List<VOCEntity>();
            foreach (ReComponent rc in algorithm.Recomponent)
            {
                VOCEntity conf = GlobalJALVEDOR.vocparamlist.Find(s => s.Name == rc.name);
                VOCEntity voc = Peak(rc);
                voc.StartTime = conf.StartTime;
                voc.EndTime = conf.EndTime;
                voc.ColorR = conf.ColorR;
                voc.ColorG = conf.ColorG;
                voc.ColorB = conf.ColorB;
                voc.Visible = conf.Visible;
                voc.FIDUnit = conf.FIDUnit;
                voc.FIDPeakUnit = conf.FIDPeakUnit;
                voc.PeakAreaUnit = conf.PeakAreaUnit;
                voc.PeakHeightUnit = conf.FIDPeakUnit;
                voc.ValueUnit = conf.ValueUnit;
                rawdata.vocentity.Add(voc);
            }
            return rawdata;
        }

        /// <summary>
        /// A compound holding one analysis result: its name, peak bounds, area, height and
        /// retention time.
        /// </summary>
        public static VOCEntity Peak(ReComponent rc)
        {
            VOCEntity voc = new VOCEntity();
            voc.Name = rc.name;
            voc.XPeakStart = rc.startTime;
            voc.XPeakEnd = rc.endTime;
            voc.PeakArea = (float)rc.area;
            voc.PeakHeight = (float)rc.PeakH;
            voc.Rtime = rc.Rtime;
            return voc;
        }
    }
}
