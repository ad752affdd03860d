/*
 * Unit tests for the Utility helpers and CRC: bit setting including the sign bit, an ordinary
 * least squares line fit, piecewise calibration segments, expression evaluation, and CRC agreement
 * with two fixed FID frames.
 */
using System.Data;
using ModbusLib;
using TelveZa;
using Xunit;

namespace GCAnalyzer.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void Bits_are_set_read_and_cleared_including_the_sign_bit()
        {
            // Bit 31 is the sign bit of an int, so the value turns negative.
            int v = Utility.SetbitValue(0, 31, true);
            v = Utility.SetbitValue(v, 27, true);
            Assert.True(v < 0);
            Assert.True(Utility.GetbitValue(v, 31));
            Assert.True(Utility.GetbitValue(v, 27));
            Assert.False(Utility.GetbitValue(v, 30));
            v = Utility.SetbitValue(v, 31, false);
            // Clearing bit 31 leaves only bit 27, that is 134217728.
            Assert.Equal(1 << 27, v);
        }

        /// <summary>
        /// Takes x, y pairs in order and builds rows in the two float columns the regression reads.
        /// </summary>
        static DataTable Table(params float[] xy)
        {
            var t = new DataTable();
            t.Columns.Add("column1", typeof(float));
            t.Columns.Add("column2", typeof(float));
            for (int i = 0; i < xy.Length; i += 2)
                t.Rows.Add(xy[i], xy[i + 1]);
            return t;
        }

        [Fact]
        public void LinearRegOLS_gives_slope_first_then_intercept()
        {
            float b0, b1, r2;
            // For (10, 25) and (30, 65), the slope is 40 / 20 = 2 and the intercept is 25 − 2 × 10
            // = 5; b0 is the slope.
            Utility.LinearRegOLS(Table(10, 25, 30, 65), out b0, out b1, out r2);
            Assert.Equal(2f, b0, 4);
            Assert.Equal(5f, b1, 4);
            Assert.Equal(1f, r2, 4);

            // Means are 2 and 2, Sxy = 1, Sxx = 2 and Syy = 2, so the slope is 0.5, the intercept
            // is 2 − 0.5 × 2 = 1 and r² is 1 / (2 × 2) = 0.25.
            Utility.LinearRegOLS(Table(1, 1, 2, 3, 3, 2), out b0, out b1, out r2);
            Assert.Equal(0.5f, b0, 4);
            Assert.Equal(1f, b1, 4);
            Assert.Equal(0.25f, r2, 4);
        }

        [Fact]
        public void SegmentQuery_starts_at_zero_and_shares_edges_between_checked_points()
        {
            var voc = new VOCEntity { Name = "CH4" };
            voc.AdjustPoint.Add(new AdjustPoint { Checked = true, Measured = 10, Value = 1 });
            voc.AdjustPoint.Add(new AdjustPoint { Checked = false, Measured = 20, Value = 9 });
            voc.AdjustPoint.Add(new AdjustPoint { Checked = true, Measured = 30, Value = 5 });
            // The unchecked point is skipped. The segments run from (0, 0) to (10, 1), with slope
            // 0.1, and from (10, 1) to (30, 5), with slope 0.2 and intercept 1 − 0.2 × 10 = −1.
            Assert.True(Utility.SegmentQuery(voc));
            Assert.Equal(2, voc.SegmentPoint.Count);
            Assert.Equal(0, voc.SegmentPoint[0].Startpoint);
            Assert.Equal(10, voc.SegmentPoint[0].Endpoint);
            Assert.Equal(0.1, voc.SegmentPoint[0].BValue, 5);
            Assert.Equal(10, voc.SegmentPoint[1].Startpoint);
            Assert.Equal(30, voc.SegmentPoint[1].Endpoint);
            Assert.Equal(0.2, voc.SegmentPoint[1].BValue, 5);
            Assert.Equal(-1, voc.SegmentPoint[1].CValue, 5);

            voc.AdjustPoint.ForEach(p => p.Checked = false);
            // With no checked point, the call returns false and leaves no segments.
            Assert.False(Utility.SegmentQuery(voc));
            Assert.Empty(voc.SegmentPoint);
        }

        [Fact]
        public void Calculation_puts_the_value_in_place_of_x()
        {
            // 3 × 2 + 1.5 = 7.5; an empty expression returns the input unchanged.
            Assert.Equal(7.5, Utility.Calculation("x*2+1.5", 3), 6);
            Assert.Equal(-4, Utility.Calculation("x*2", -2), 6);
            Assert.Equal(3.25, Utility.Calculation("", 3.25), 6);
        }

        [Theory]
        [InlineData("7d 7b 01 f5 01 f3 33 66 00 01 00 d7 04 7d 7d")]
        [InlineData("7d 7b 01 f5 01 f3 3f 55 00 01 04 c9 82 7d 7d")]
        public void CalculateCrc_matches_the_fixed_FID_frames(string frame)
        {
            // Spaces become dashes for the hex parser.
            byte[] b = FIDSerialPort.Instance.HexStringToBytes(frame.Replace(' ', '-'));
            // The count argument is Length − 5, which is 10 for these 15-byte frames, starting at
            // index 2; the two result bytes are compared with those at Length − 4 and Length − 3.
            byte[] crc = CRC.CalculateCrc(b, 2, b.Length - 5);
            Assert.Equal(b[b.Length - 4], crc[0]);
            Assert.Equal(b[b.Length - 3], crc[1]);
        }
    }
}
