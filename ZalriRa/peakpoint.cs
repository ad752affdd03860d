namespace ZalriRa
{
    /// <summary>
    /// 极值点
    /// </summary>
    public struct peakpoint
    {
        /// <summary>
        /// 波动趋势
        /// </summary>
        public int trend;
        /// <summary>
        /// 段内个数
        /// </summary>
        public int count;
        /// <summary>
        /// 段内时间轴累计
        /// </summary>
        public double timecount;
        /// <summary>
        /// 段内峰值点指数值累计
        /// </summary>
        public double peakcount;
        /// <summary>
        /// 段内峰值点一阶导数值累计
        /// </summary>
        public double peakDcount;
    }
    /// <summary>
    /// 极值点总体趋势
    /// </summary>
    public struct pointTrend
    {
        /// <summary>
        /// 段内时间轴累计
        /// </summary>
        public double timecount;
        /// <summary>
        /// 段内峰值点一阶导数值累计
        /// </summary>
        public double peakDcount;
    }
}
