namespace ZalriRa.Voc.VOCEntitys
{
    /// <summary>
    /// 分段标定的一段：测量值在 Startpoint 与 Endpoint 之间时按 BValue * x + CValue 计算浓度
    /// </summary>
    public class adjustSegment
    {
        /// <summary>
        /// 段起始测量值
        /// </summary>
        public double Startpoint { get; set; }

        /// <summary>
        /// 段终止测量值
        /// </summary>
        public double Endpoint { get; set; }

        /// <summary>
        /// 斜率
        /// </summary>
        public double BValue { get; set; }

        /// <summary>
        /// 截距
        /// </summary>
        public double CValue { get; set; }
    }
}
