/*
 * Reads the text file named by fileName and collects every non-empty space-separated token from
 * its ninth and tenth lines into a comma-terminated string. XYPoint holds four double bounds.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace TelveZa
{
    public class XHUReportAnalyzer
    {
        public string fileName
        {
            get;
            set;
        }

        public void analyzerCSV()
        {
            try
            {
                // Without a file name, nothing is read.
                if (fileName == null)
                    return;
                string[] sstr = File.ReadAllLines(fileName);

                string concentration = null;
                // Indices 8 and 9 are read; a missing file or one shorter than ten lines throws,
                // the exception goes to Trace, and the method returns normally.
                for (int i = 8; i < 10; i++)
                {
                    string t = sstr[i];
                    string[] tt = t.Split(' ');
                    foreach (string bt in tt)
                    {
                        if (bt != "")
                            concentration += bt + ",";
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }
    }

    class XYPoint
    {
        public double Xmax
        {
            get;
            set;
        }

        public double Ymax
        {
            get;
            set;
        }
        public double Xmin
        {
            get;
            set;
        }

        public double Ymin
        {
            get;
            set;
        }
    }
}
