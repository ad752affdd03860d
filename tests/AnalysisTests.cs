/*
 * Tests the path from raw files to peaks and concentrations: RawDataOperate.read,
 * FromAdjustAdd.Getajpex, ZalriRa's VOCAlgorithm and linearSmooth, and VOCEntityOperate's CValue
 * and TCValue. Most tests first call TestData.Compounds, and the assertions depend on its compound
 * settings, with CH4 first and NMHC second. Some tests add entries to the shared GlobalJALVEDOR
 * lists after that call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelveZa;
using Xunit;

namespace GCAnalyzer.Tests
{
    public class AnalysisTests
    {
        [Fact]
        public void RawDataOperate_read_finds_the_peak_in_its_window()
        {
            TestData.Compounds();
            string file = TestData.WriteRawFile(Path.Combine(TestData.TempDir(), "run.txt"),
                TestData.Signal(2.5, new[] { 0.8, 5.0 }));

            RawData raw = RawDataOperate.read(file);

            // Assert.Single also fails if CH4 is reported twice. The start and end bounds must
            // bracket the retention near 0.8.
            VOCEntity ch4 = Assert.Single(raw.vocentity, v => v.Name == "CH4");
            Assert.InRange(ch4.Rtime, 0.79, 0.81);
            Assert.InRange(ch4.PeakHeight, 4500, 5500);
            Assert.InRange(ch4.PeakArea, 12000, 18000);
            Assert.True(ch4.XPeakStart < 0.8 && ch4.XPeakEnd > 0.8);
            Assert.Equal(255, ch4.ColorR);
        }

        [Fact]
        public void RawDataOperate_read_of_an_empty_file_is_null()
        {
            TestData.Compounds();
            string file = Path.Combine(TestData.TempDir(), "empty.txt");
            File.WriteAllText(file, "");
            Assert.Null(RawDataOperate.read(file));
            // The calibration entries still come one per compound, with no peak.
            List<AdjustPointEx> entries = FromAdjustAdd.Getajpex(file, "");
            Assert.Equal(new[] { "CH4", "NMHC" }, entries.Select(a => a.Name));
            Assert.All(entries, a => Assert.Equal(0f, a.PeakArea));
        }

        [Fact]
        public void VOCAlgorithm_gives_a_compound_the_same_peak_whatever_was_analysed_before_it()
        {
            ZalriRa.GlobalComponent.init();
            var data = TestData.Signal(2.5, new[] { 0.8, 5.0 }, new[] { 1.8, 3.0 });
            // Component B has the same window in both runs. Any difference in its end point or
            // area could therefore only come from A having been analysed first in the same
            // VOCAlgorithm.
            var both = new ZalriRa.VOCAlgorithm();
            both.addComponet(new ZalriRa.Component { name = "A", startTime = 0.7, endTime = 1.1 });
            both.addComponet(new ZalriRa.Component { name = "B", startTime = 1.75, endTime = 2.2 });
            Assert.True(both.analysis(data));
            var alone = new ZalriRa.VOCAlgorithm();
            alone.addComponet(new ZalriRa.Component { name = "B", startTime = 1.75, endTime = 2.2 });
            Assert.True(alone.analysis(data));
            Assert.Equal(alone.Recomponent[0].endP, both.Recomponent[1].endP);
            Assert.Equal(alone.Recomponent[0].area, both.Recomponent[1].area);
        }

        [Fact]
        public void linearSmooth_averages_the_original_values_and_leaves_them_unchanged()
        {
            var points = new List<double[]>();
            foreach (double v in new double[] { 0, 0, 0, 10, 0, 0, 0, 0 }) points.Add(new[] { points.Count, v });
            List<double[]> smooth = ZalriRa.Utility.linearSmooth(points);
            // Interior points are the mean of five original values. For example, index 2 is
            // (0+0+0+10+0)/5 = 2 and index 5 is (10+0+0+0+0)/5 = 2. The two points at each end
            // take other weights, giving 0, 1 and 0, -2.
            Assert.Equal(new double[] { 0, 1, 2, 2, 2, 2, 0, -2 }, smooth.Select(p => p[1]).ToArray());
            Assert.Equal(10, points[3][1]);
        }

        [Fact]
        public void CValue_is_linear_by_area_or_by_height()
        {
            TestData.Compounds();
            bool visshow = false;
            // With CountType as TestData leaves it, the area 10000 drives the result. The call
            // also sets visshow and writes the area back into the first compound's PeakArea.
            Assert.Equal(10.5, VOCEntityOperate.CValue("CH4", 10000, 4000, 0, ref visshow), 4);
            Assert.True(visshow);
            Assert.Equal(10000f, GlobalJALVEDOR.vocparamlist[0].PeakArea);

            GlobalJALVEDOR.vocparamlist[0].CountType = 1;
            // CountType 1 switches to the height argument 4000, which gives 4.5 for the same
            // compound.
            Assert.Equal(4.5, VOCEntityOperate.CValue("CH4", 10000, 4000), 4);
        }

        [Fact]
        public void TCValue_applies_the_secondary_correction()
        {
            TestData.Compounds();
            GlobalJALVEDOR.adjustTwo.Add(new AutoAdjustTwo { name = "CH4", BValue = 1.1, CValue = -0.2 });
            // The secondary correction works on the first-stage value of 10.5: 10.5 × 1.1 − 0.2 =
            // 11.35. NMHC has no correction added here and keeps its value.
            Assert.Equal(11.35, VOCEntityOperate.TCValue("CH4", 10000, 0), 4);
            Assert.Equal(2.0, VOCEntityOperate.TCValue("NMHC", 1000, 0), 4);

            // An expression into another unit converts the value after the input expression.
            GlobalJALVEDOR.cpdExpressions.Add(new CompoundExpression { Name = "NMHC", IUnit = "ppm", OUnit = "mg/m3", IExpression = "x", OExpression = "x*1.5" });
            // The output expression multiplies the 2.0 from above by 1.5, giving 3.0.
            Assert.Equal(3.0, VOCEntityOperate.TCValue("NMHC", 1000, 0), 4);
        }
    }
}
