using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalriRa;

namespace Examples
{
    /// <summary>
    /// Reads a raw data file (time TAB value per line), runs AlgorithmProcess over it with the
    /// window from GlobalComponent and prints every peak found.
    /// </summary>
    static class PeaksExample
    {
        public static int Run(string file)
        {
            List<double[]> data = new List<double[]>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] cols = line.Split('\t');
                data.Add(new[] { double.Parse(cols[0], CultureInfo.InvariantCulture), double.Parse(cols[1], CultureInfo.InvariantCulture) });
            }
            GlobalComponent.init();
            // The window leaves 0.1 min at both ends, where the filters have no full span.
            GlobalComponent.timeStart = data[0][0] + 0.1;
            GlobalComponent.timeEnd = data[data.Count - 1][0] - 0.1;
            AlgorithmProcess process = new AlgorithmProcess();
            if (!process.process(data))
            {
                Console.WriteLine("no peaks");
                return 1;
            }
            Console.WriteLine("start\tend\tretention\theight\tarea");
            foreach (ReComponent peak in process.Recomponent)
            {
                Console.WriteLine("{0:0.000}\t{1:0.000}\t{2:0.000}\t{3:0.00}\t{4:0.00}", peak.startTime, peak.endTime, peak.Rtime, peak.PeakH, peak.area);
            }
            return 0;
        }
    }
}
