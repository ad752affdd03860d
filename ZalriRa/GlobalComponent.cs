/*
 * Holds process-wide settings as static properties, several of which the peak code reads. Until
 * init runs they hold their type defaults, so work is false and AlgorithmProcess.process returns
 * false.
 */
namespace ZalriRa
{
    public static class GlobalComponent
    {
        public static int filter1 { get; set; }

        public static int filter2 { get; set; }

        public static int filter3 { get; set; }

        public static int filter4 { get; set; }
        
        public static int filter5 { get; set; }

        public static int deriv1 { get; set; }

        public static int deriv2 { get; set; }

        public static double peakH { get; set; }

        public static double peakW { get; set; }

        public static double peakA { get; set; }

        public static double peakX { get; set; }

        public static int peakslicing { get; set; }

        public static double timeStart { get; set; }

        public static double timeEnd { get; set; }

        public static bool work { get; set; }

        public static int peakwindow { get; set; }

        /// <summary>
        /// Sets the defaults. deriv1 20 is the difference span, peakwindow 15 the trend window, and
        /// peakX 3.0 the jump a peak needs. peakslicing 3 selects the default draw bounds, and
        /// equal timeStart and timeEnd leave process an empty window.
        /// </summary>
        public static void init()
        {
            filter1 = 10;
            filter2 = 10;
            filter3 = 0;
            filter4 = 0;
            filter5 = 0;
            deriv1 = 20;
            deriv2 = 10;
            peakH = 0.0;
            peakW = 0.0;
            peakA = 0.0;
            peakX = 3.0;
            peakslicing = 3;
            timeEnd = 0.0;
            timeStart = 0.0;
            work = true;
            peakwindow = 15;
        }
    }
}
