/*
 * Defines the row type that VOCSqlite's select methods fill with the id, time, name, value and
 * area read from EntityRecord.
 */
namespace SQLiteOperate
{
    public class ReturnType
    {
        public int id
        {
            get;
            set;
        }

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
