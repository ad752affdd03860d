/*
 * Runs FIDSerialPort.Instance against socat pty pairs. One test reads a simulated FID run through
 * GetPoint and checks the point spacing, the peak and what Stop does. The other records the bytes
 * the program sends to a sampler that never answers. Both use the shared singleton, so each
 * finally block calls Stop before the processes are killed, which ends polling in every outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TelveZa;
using Xunit;

namespace GCAnalyzer.Tests
{
    /// <summary>
    /// FIDSerialPort against the FID stand-in on the socat pair that the shipped COMFID.config
    /// names; the test command preloads stubs/libptyioctl.so so that Mono can open the pty.
    /// </summary>
    public class FIDSerialPortTests
    {
        static Process Run(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        }

        [Fact]
        public void Start_polls_the_sampler_and_Stop_ends_the_polling()
        {
            TestData.ShippedFiles();
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            // The device link left by an earlier run is removed, so the wait below only ends once
            // this socat has made the link.
            File.Delete("/tmp/gcfid-device");
            Process socat = Run("socat", "pty,raw,echo=0,link=/tmp/gcfid-program pty,raw,echo=0,link=/tmp/gcfid-device");
            for (int i = 0; i < 50 && !File.Exists("/tmp/gcfid-device"); i++) Thread.Sleep(100);
            Process fid = Run(Path.Combine(stubs, "fidsim"), "/tmp/gcfid-device 20 2.2 0.8:5");
            try
            {
                FIDSerialPort.Instance.Start();
                Assert.True(FIDSerialPort.Instance.Port.IsOpen);
                var points = new List<double[]>();
                DateTime until = DateTime.Now.AddSeconds(40);
                // Reading goes on until the latest point passes 0.9 or 40 s elapse. A null from
                // GetPoint means nothing is queued yet and only costs a 100 ms pause.
                while (DateTime.Now < until && (points.Count == 0 || points.Last()[0] < 0.9))
                {
                    double[] p = FIDSerialPort.Instance.GetPoint();
                    if (p == null) Thread.Sleep(100); else points.Add(p);
                }
                // Points 0.000833 apart need 1080 of them to cover 0.9 (1080 × 0.000833 ≈ 0.9).
                // More than 1080 points therefore means none were dropped on the way to 0.9.
                Assert.True(points.Count > 1080);
                Assert.Equal(0.000833, points[1][0] - points[0][0], 5);
                double[] top = points.OrderByDescending(p => p[1]).First();
                Assert.InRange(top[0], 0.79, 0.81);
                Assert.InRange(top[1], 4.9, 5.4);
                Assert.InRange(points[100][1], 0.15, 0.25);

                // Points polled just before Stop may still be queued. The queue is drained after a
                // pause and then left alone for another 1.5 s, so a final null shows that no new
                // points arrive.
                FIDSerialPort.Instance.Stop();
                Thread.Sleep(1500);
                while (FIDSerialPort.Instance.GetPoint() != null) { }
                Thread.Sleep(1500);
                Assert.Null(FIDSerialPort.Instance.GetPoint());
            }
            finally
            {
                FIDSerialPort.Instance.Stop();
                fid.Kill();
                socat.Kill();
            }
        }

        [Fact]
        public void A_second_Start_keeps_one_poller_which_goes_on_past_a_silent_sampler()
        {
            TestData.ShippedFiles();
            // An instance that was never started has no point to return.
            Assert.Null(new FIDSerialPort().GetPoint());
            string sent = Path.Combine(TestData.TempDir(), "sent.bin");
            File.Delete("/tmp/gcfid-program");
            // The sampler end only records what the program sends and never answers.
            Process socat = Run("socat", "-u pty,raw,echo=0,link=/tmp/gcfid-program CREATE:" + sent);
            for (int i = 0; i < 50 && !File.Exists("/tmp/gcfid-program"); i++) Thread.Sleep(100);
            try
            {
                FIDSerialPort.Instance.Start();
                FIDSerialPort.Instance.Start();
                // The 4.5 s give the poller time to move past the unanswered first frame and send
                // the second one.
                Thread.Sleep(4500);
                FIDSerialPort.Instance.Stop();
                Thread.Sleep(500);
                string hex = BitConverter.ToString(File.ReadAllBytes(sent));
                // The first two start-up frames, each sent once: the gas settings, then carrier 1.
                Assert.Single(Regex.Matches(hex, "7D-7B-01-F5-01-F3-31-66").Cast<Match>());
                Assert.Single(Regex.Matches(hex, "7D-7B-01-F5-01-F3-32-66").Cast<Match>());
            }
            finally
            {
                FIDSerialPort.Instance.Stop();
                socat.Kill();
            }
        }
    }
}
