/*
 * Plain data holders. AutoAdjustlistdata keeps two lists of doubles along with averaging fields.
 * AutoAdjustTwo holds a name with BValue, which starts at 1, CValue, which starts at 0, and RsdV.
 * AutoAdjustValue pairs a name with one value.
 */
using System.Collections.Generic;

namespace TelveZa
{
    public class AutoAdjustlistdata
    {
        private List<double> data;
        private List<double> fdata;
        public string name { get; set; }
        /// <summary>
        /// The list is created on first read, so callers always get a non-null list and fill it in
        /// place; there is no setter to replace it.
        /// </summary>
        public List<double> vale { get { if (data == null) data = new List<double>(); return data; } }
        public List<double> fengares { get { if (fdata == null) fdata = new List<double>(); return fdata; } }
        public double Avg { get; set; }
        public double biaozhun { get; set; }
        public double Avgf { get; set; }
    }
    public class AutoAdjustTwo
    {
        public string name { get; set; }
        public double BValue { get; set; }
        public double CValue { get; set; }
        public double RsdV { get; set; }
        public AutoAdjustTwo()
        {
            this.BValue = 1;
            this.CValue = 0;
        }
    }
    public class AutoAdjustValue
    {
        public string name { get; set; }
        public double biaozhun { get; set; }
    }
}
