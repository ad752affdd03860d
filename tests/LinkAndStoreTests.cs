/*
 * Tests storage and links: VOCSqlite inserts and queries, and ModbusLib's TcpSlave answering raw
 * Modbus TCP frames. It also covers TcpService pushing framed records to a connected client and
 * the LogOperate trace listener writing OperLog. FreePort is also used by LibraryTests, so each
 * socket test gets its own loopback port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LogOperate;
using ModbusLib;
using SQLiteOperate;
using Xunit;

namespace GCAnalyzer.Tests
{
    public class LinkAndStoreTests
    {
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The port is read back and the listener
            // released so the caller can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void VOCSqlite_selects_inserted_rows_by_name_and_time_range()
        {
            var db = new VOCSqlite(TestData.TempDir());
            Assert.True(db.open());
            Assert.Equal(1, db.Insert("2026-12-01 10:00:00", "CH4", 1.5));
            db.Insert("2026-12-01 11:00:00", "CH4", 2.5);
            db.Insert("2026-12-01 10:30:00", "NMHC", 0.7);

            // Only the CH4 row at 10:00 lies between 09:00 and 10:45. The 11:00 CH4 row is left
            // out by time and the NMHC row by name.
            db.select("2026-12-01 09:00:00", "2026-12-01 10:45:00", "CH4");
            var row = Assert.Single(db.ReturnData);
            Assert.Equal(1.5, row.value);
            db.selectTimes("2026-12-01 10:00:00", "2026-12-01 11:00:00");
            // Both ends of the range are inclusive, so the rows at 10:00, 10:30 and 11:00 make
            // three.
            Assert.Equal(3, db.ReturnData.Count);

            // A batch with a row that cannot be stored is undone, and later inserts still land.
            db.InsertTran(new List<TranType> {
                new TranType { Time = "2026-12-01 12:00:00", name = "CH4", value = 3.5 },
                new TranType { Time = "2026-12-01 12:00:00", name = null, value = 4.5 } });
            db.Insert("2026-12-01 13:00:00", "CH4", 5.5);
            // Closing and reopening checks what was actually stored. The undone batch's 3.5 row
            // must be absent, which leaves 5.5 alone between 11:30 and 14:00.
            db.close();
            db.open();
            db.select("2026-12-01 11:30:00", "2026-12-01 14:00:00", "CH4");
            Assert.Equal(5.5, Assert.Single(db.ReturnData).value);
            db.close();
        }

        [Fact]
        public void TcpSlave_answers_a_function_3_read_of_register_0_with_ValueState()
        {
            int port = FreePort();
            var slave = new TcpSlave();
            slave.tcpStart("127.0.0.1", port);
            Globaldata.ValueState = 0x1234;
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var s = client.GetStream();
                    // This is a Modbus TCP request: a 7-byte MBAP header with transaction id 1 and
                    // unit 1, then function 3 reading one register from address 0.
                    byte[] req = { 0, 1, 0, 0, 0, 6, 1, 3, 0, 0, 0, 1 };
                    s.Write(req, 0, req.Length);
                    s.ReadTimeout = 5000;
                    byte[] resp = new byte[11];
                    int n = 0;
                    while (n < resp.Length) n += s.Read(resp, n, resp.Length - n);
                    // The reply repeats the header, then carries function 3, a byte count of 2 and
                    // the register value high byte first, so 0x1234 arrives as 0x12, 0x34.
                    Assert.Equal(3, resp[7]);
                    Assert.Equal(2, resp[8]);
                    Assert.Equal(0x12, resp[9]);
                    Assert.Equal(0x34, resp[10]);

                    // A read past the register image gets an exception reply with the MBAP header.
                    byte[] bad = { 0, 2, 0, 0, 0, 6, 1, 3, 0, 200, 0, 1 };
                    s.Write(bad, 0, bad.Length);
                    byte[] err = new byte[9];
                    n = 0;
                    while (n < err.Length) n += s.Read(err, n, err.Length - n);
                    // The reply keeps transaction id 2 and has length 3. It carries function 0x83,
                    // which is 3 with the high bit set, and exception code 2.
                    Assert.Equal(new byte[] { 0, 2, 0, 0, 0, 3, 1, 0x83, 2 }, err);
                }
            }
            finally { slave.Stop(); }
        }

        [Fact]
        public void TcpService_pushes_a_framed_concentration_record_to_a_client_until_stopped()
        {
            int port = FreePort();
            var service = new TcpService();
            service.tcpStart("127.0.0.1", port);
            lock (Globaldata.tcpGlobaldata)
            {
                Globaldata.tcpGlobaldata.ispudata = false;
                Globaldata.tcpGlobaldata.warningcount.AddRange(new byte[] { 7, 9 });
            }
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var s = client.GetStream();
                    s.ReadTimeout = 5000;
                    byte[] buf = new byte[512];
                    // This first read takes whatever the service has sent so far, which must be at
                    // least one frame that opens with 0x7D 0x7B and closes with 0x7D 0x7D.
                    int n = s.Read(buf, 0, buf.Length);
                    Assert.True(n > 8);
                    Assert.Equal(new byte[] { 0x7D, 0x7B }, buf.Take(2).ToArray());
                    Assert.Equal(new byte[] { 0x7D, 0x7D }, buf.Skip(n - 2).Take(2).ToArray());

                    // A second later the temperature frame carries the pending warnings whole.
                    int m = 0;
                    while (m < 71) m += s.Read(buf, m, 71 - m);
                    // The 71-byte frame is read whole before its header, its warning bytes at
                    // offset 64 and its end marker at offset 69 are checked.
                    Assert.Equal(new byte[] { 0x7D, 0x7B, 0x08, 0x66 }, buf.Take(4).ToArray());
                    Assert.Equal(new byte[] { 2, 7, 9 }, buf.Skip(64).Take(3).ToArray());
                    Assert.Equal(new byte[] { 0x7D, 0x7D }, buf.Skip(69).Take(2).ToArray());
                }
                service.Stop();
                Thread.Sleep(2500);  // past the 2 s after which a failed listener is reopened
                // After Stop, the port accepts no connection even once the reopen delay has
                // passed.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
            }
            finally { service.Stop(); }
        }

        [Fact]
        public void LogTraceListener_writes_the_sys_category_into_OperLog()
        {
            string dir = TestData.TempDir();
            LogInit.Instance.path = dir;
            LogInit.Instance.Init();
            Trace.WriteLine("started", "sys");
            // The pause gives the listener time to write its file before the directory is
            // searched.
            Thread.Sleep(300);
            string log = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => f.Contains("OperLog")).Select(File.ReadAllText).FirstOrDefault();
            // The listeners are cleared before the asserts, so a failure here does not leave this
            // listener writing during later tests.
            Trace.Listeners.Clear();
            Assert.NotNull(log);
            Assert.Contains("started", log);
        }
    }
}
