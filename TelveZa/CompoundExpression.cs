namespace TelveZa
{
    /// <summary>
    /// 化合物定量计算表达式，readcpdexp 从表达式文件逐项读入
    /// </summary>
    public class CompoundExpression
    {
        public string Name { get; set; }

        /// <summary>
        /// 输入单位
        /// </summary>
        public string IUnit { get; set; }

        /// <summary>
        /// 输出单位
        /// </summary>
        public string OUnit { get; set; }

        public string TranUnit { get; set; }

        public string UExpression { get; set; }

        /// <summary>
        /// 输入表达式，x 为标定得到的浓度
        /// </summary>
        public string IExpression { get; set; }

        /// <summary>
        /// 输出表达式，x 为输入表达式的结果
        /// </summary>
        public string OExpression { get; set; }
    }
}
