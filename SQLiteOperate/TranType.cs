/*
 * Defines one item of the batch that VOCSqlite.InsertTran writes; it has no id because the
 * database assigns one.
 */
namespace SQLiteOperate
{
    public class TranType
    {
        public string Time
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public double value
        {
            get;
            set;
        }


        public double area
        {
            get;
            set;
        }
    }
}
