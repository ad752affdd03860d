using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JalroDex;
using LorvaDex;
using ModbusLib;
using SQLiteOperate;
using SpaceM;
using ZalriRa;
using Xunit;

namespace GCAnalyzer.Tests
{
    /// <summary>
    /// The libraries the program does not run itself: LorvaDex, ZalriRa's AlgorithmProcess,
    /// SQLiteOperate's backup and queries, JalroDex on the LibModbus stand-in.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void wtcurve_sets_its_scale_on_load_and_draws_points()
        {
            using (var form = new Form())
            {
                var curve = new wtcurve();
                form.Controls.Add(curve);
                form.Show();
                // Showing the form and pumping messages raises the control's Load, and the
                // temperature labels checked next get their text there.
                Application.DoEvents();
                Assert.Equal("30-", curve.Controls.Find("MinTemp", true)[0].Text);
                Assert.Equal("80-", curve.Controls.Find("MidTemp", true)[0].Text);
                Assert.Equal("130-", curve.Controls.Find("MaxTemp", true)[0].Text);
                curve.DrawPoint(40, 60);
                var picture = curve.Controls.Find("Drawboard", true)[0].Controls.OfType<PictureBox>().Single();
                Assert.NotNull(picture.Image);
                // Each point draws a new image and releases the one shown before.
                Image shown = picture.Image;
                curve.DrawPoint(50, 70);
                Assert.NotSame(shown, picture.Image);
                // A disposed GDI+ Image throws ArgumentException when a property is read, so this
                // proves the earlier image was released.
                Assert.Throws<ArgumentException>(() => shown.Width);
            }
        }

        [Fact]
        public void AlgorithmProcess_finds_both_peaks_and_refuses_short_data_or_a_window_past_it()
        {
            GlobalComponent.init();
            GlobalComponent.timeStart = 0.1;
            GlobalComponent.timeEnd = 2.9;
            var data = TestData.Signal(3, new[] { 0.8, 5.0 }, new[] { 1.8, 3.0 });
            var process = new AlgorithmProcess();
            // The window 0.1 to 2.9 lies inside the data. Both peaks come back in retention order,
            // and the first one is the taller.
            Assert.True(process.process(data));
            Assert.Equal(2, process.Recomponent.Count);
            Assert.InRange(process.Recomponent[0].Rtime, 0.77, 0.83);
            Assert.InRange(process.Recomponent[1].Rtime, 1.77, 1.83);
            Assert.True(process.Recomponent[0].PeakH > process.Recomponent[1].PeakH);

            // 49 points are too few to process, and a window ending at 3.5 reaches past the last
            // sample, so both calls return false.
            Assert.False(new AlgorithmProcess().process(data.Take(49).ToList()));
            GlobalComponent.timeEnd = 3.5;
            Assert.False(new AlgorithmProcess().process(data));
        }

        [Fact]
        public void AlgorithmProcess_run_again_keeps_earlier_results_and_slicing_mode_2_ends_in_the_full_data()
        {
            GlobalComponent.init();
            GlobalComponent.timeStart = 0.1;
            GlobalComponent.timeEnd = 2.9;
            GlobalComponent.peakslicing = 2;
            var data = TestData.Signal(3, new[] { 0.8, 5.0 }, new[] { 1.8, 3.0 });
            var process = new AlgorithmProcess();
            Assert.True(process.process(data));
            // A second process call on the same object appends its results. The two peaks become
            // four entries, and entries 2 and 3 repeat entries 0 and 1.
            Assert.True(process.process(data));
            Assert.Equal(4, process.Recomponent.Count);
            for (int i = 0; i < 2; i++)
            {
                ReComponent first = process.Recomponent[i], again = process.Recomponent[i + 2];
                Assert.Equal(new[] { first.startP, first.peakP, first.endP }, new[] { again.startP, again.peakP, again.endP });
                // peakP indexes the full data list, not the window, so the time at that index
                // matches Rtime within 0.01.
                Assert.InRange(data[first.peakP][0], first.Rtime - 0.01, first.Rtime + 0.01);
                // With peakslicing 2, the drawn end point is the peak's own end point.
                Assert.Equal(first.endP, first.drawP2);
            }
        }

        [Fact]
        public void VOCSqlite_backs_up_finds_by_id_and_clears()
        {
            string dir = TestData.TempDir();
            var db = new VOCSqlite(dir);
            Assert.True(db.open());
            // The two rows get ids 1 and 2 in this fresh database, and the selectid(2) call below
            // depends on that.
            db.InsertTran(new[] { 1.5, 2.5 }.Select(v => new TranType { Time = "2026-12-01 10:00:00", name = "CH4", value = v, area = v * 1000 }).ToList());

            db.DbBackPath(dir);
            db.backtoDB();
            string backup = Assert.Single(Directory.GetFiles(dir, "cemsRecord*.db"));
            string copydir = Directory.CreateDirectory(Path.Combine(dir, "copy")).FullName;
            // Moving the backup into its own folder under the name Record2.db lets a second
            // VOCSqlite open it. That proves the backup holds both rows.
            File.Move(backup, Path.Combine(copydir, "Record2.db"));
            var copy = new VOCSqlite(copydir);
            Assert.True(copy.open());
            copy.select("select * from EntityRecord");
            Assert.Equal(new[] { 1.5, 2.5 }, copy.ReturnData.Select(r => r.value));
            copy.close();

            db.selectid(2);
            Assert.Equal(2500, Assert.Single(db.ReturnData).area);
            db.clearDB();
            db.select("select * from EntityRecord");
            Assert.Empty(db.ReturnData);
            db.close();
        }

        [Fact]
        public void SpaceM_lists_the_day_folders_the_program_writes_and_deletes_one()
        {
            string root = TestData.TempDir() + "/";
            // Day folders use the year/month/day layout with the 年, 月 and 日 suffixes, and the test
            // creates today's folder.
            string old = root + DateTime.Now.ToString("yyyy年/MM月/dd日");
            TestData.WriteRawFile(old + "/run.txt", TestData.Signal(0.1));
            var pr = new process();
            // Called with a second argument of 1 and called without it, the listing finds only
            // today's folder and gives its path in filestr.
            SpaceInfo day = Assert.Single(pr.GetDirectoryTwoTime(root, 1));
            Assert.Equal(old, day.filestr);
            Assert.Equal(old, Assert.Single(pr.GetDirectoryTwoTime(root)).filestr);
            pr.DelFile(day.filestr);
            Assert.False(Directory.Exists(old));

            // SpaceStop ends the clean-up thread, and SpaceStart runs a new one.
            var space = new SpaceThread(root, 500, 3);
            // SThread is private, so reflection reads it. That lets the test check that the thread
            // really ends after SpaceStop and that SpaceStart starts a live one again.
            var field = typeof(SpaceThread).GetField("SThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            space.SpaceStart();
            var monitor = (Thread)field.GetValue(space);
            space.SpaceStop();
            Assert.True(monitor.Join(2000));
            space.SpaceStart();
            Assert.True(((Thread)field.GetValue(space)).IsAlive);
            space.SpaceStop();
        }

        [Fact]
        public void TCPMaster_reads_ValueState_from_TcpSlave_and_fails_on_a_closed_port()
        {
            // FreePort returns a port with nothing listening on it, and the slave then binds that
            // port.
            int port = LinkAndStoreTests.FreePort();
            var slave = new TcpSlave();
            slave.tcpStart("127.0.0.1", port);
            Globaldata.ValueState = 4321;
            try
            {
                var master = new TCPMaster();
                ushort[] buf = new ushort[1];
                // A read of one register returns 1, and register 1 holds ValueState.
                Assert.Equal(1, master.ReadHoldingReg(1, 1, "127.0.0.1", (ushort)port, ref buf));
                Assert.Equal(4321, buf[0]);
                // Input registers take the same 1-based address and the count asked for.
                ushort[] inputs = { 9, 9 };
                Assert.Equal(2, master.ReadInputReg(1, 2, "127.0.0.1", (ushort)port, ref inputs));
                Assert.Equal(new ushort[] { 4321, 0 }, inputs);
                // A second free port has no listener, so the connection fails and the read returns
                // -1.
                Assert.Equal(-1, master.ReadHoldingReg(1, 1, "127.0.0.1", (ushort)LinkAndStoreTests.FreePort(), ref buf));
            }
            finally { slave.Stop(); }
        }

        [Fact]
        public void RTUMaster_write_reaches_the_RTUSlave_callback_over_a_socat_pair()
        {
            // The serial link names come from this variable, with %d replaced by the port number,
            // so ports 1 and 2 map to /tmp/gctest-com1 and /tmp/gctest-com2.
            Environment.SetEnvironmentVariable("LIBMODBUS_SERIAL", "/tmp/gctest-com%d");
            File.Delete("/tmp/gctest-com1");
            File.Delete("/tmp/gctest-com2");
            // An open that fails while the port is missing is tried again by the next one.
            var master = new RTUMaster(1, 9600, 0, 1000);
            Assert.Equal(-1, master.ModbusOpen());
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=/tmp/gctest-com1 pty,raw,echo=0,link=/tmp/gctest-com2") { UseShellExecute = false });
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // The slave's callback writes from its own thread: reads take the writer's lock.
            TextWriter sync = TextWriter.Synchronized(output);
            Func<string> text = () => { lock (sync) return output.ToString(); };
            try
            {
                for (int i = 0; i < 50 && !File.Exists("/tmp/gctest-com2"); i++) Thread.Sleep(100);
                var slave = new RTUSlave(2, 9600);
                slave.CModbusSlave485Init(0, 100, 0, 100);
                Assert.Equal(0, master.ModbusOpen());
                Console.SetOut(sync);
                Assert.Equal(1, master.WriteHoldingReg(1, 5, 777));
                for (int i = 0; i < 20 && !text().Contains("value:777"); i++) Thread.Sleep(100);
                // Register 5 written by the master appears as adder:4 in the callback, and
                // register 6 below appears as adder:5.
                Assert.Contains("adder:4 value:777", text());

                // A closed slave gives the port up to the next one.
                slave.CModbusSlave485Close();
                // The pause lets the closed slave release serial port 2 before a new RTUSlave
                // opens it.
                Thread.Sleep(500);
                var next = new RTUSlave(2, 9600);
                next.CModbusSlave485Init(0, 100, 0, 100);
                Assert.Equal(1, master.WriteHoldingReg(1, 6, 778));
                for (int i = 0; i < 20 && !text().Contains("value:778"); i++) Thread.Sleep(100);
                master.ModbusClose();
                next.CModbusSlave485Close();
                Assert.Contains("adder:5 value:778", text());
            }
            finally
            {
                Console.SetOut(console);
                socat.Kill();
            }
        }
    }
}
