/*
 * Keeps process-wide shared state in static fields: a list of named single values, a list of named
 * two-value coefficients, and flags, paths and counters for controlling a run. Nothing here
 * synchronizes access, so all readers and writers share the same fields.
 */
using System.Collections.Generic;

namespace SharedSpace
{
  public  class Data
    {
        public static List<DataType> listValue = new List<DataType>();
        /// <summary>
        /// Each entry carries a name with two separate doubles.
        /// </summary>
        public static List<AdjustCoef> listCoef = new List<AdjustCoef>();
        public static bool change = false;
        public static bool ReadChange = false;
        public static int typesint = 0;

    }
    public class DataType
    {
        public string name { get; set; }
        public double vale { get; set; }
    }

    public class AdjustCoef
    {
        public string name { get; set; }
        public double Bvale { get; set; }
        public double Cvale { get; set; }

    }

  public   class MControl
  {
      public static bool SetOut=false;
      public static string path = "";
      public static string Name = "";
      public static bool SetRun = false;
      public static bool IsEnd = false;
      public static string defaultPath = "";
      public static string defaultName = "";
      public static int runcount = 7;
      /// <summary>
      /// Starts as null rather than an empty string.
      /// </summary>
      public static string errstr = null;
      public static bool forceEnd = false;
      public static int MethodType = 0;
      /// <summary>
      /// These two have no initializer, so they start at 0.
      /// </summary>
      public static int dateend;
      public static int zhouqi;
  }
}
