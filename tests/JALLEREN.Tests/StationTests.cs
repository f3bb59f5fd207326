/*
 * Drives StationControlPageBLL end to end over a serial cable whose far end is a TotalStation
 * object, and also checks its station-setting geometry, angle texts and point files without any
 * connection. Bench routes the page's message-box, STR-change and measurement events into locked
 * lists and opens the page the way ConnectStationBLL's settings do. Because answers arrive
 * asynchronously, the tests poll those lists with WaitFor. Station-side assertions read the
 * commands the station received (Received) and the state it was left in (Har, Var, Mode, Laser,
 * PrismType). The geometry tests share two known points whose observations are worked out by hand
 * from a station at (100, 200, 50).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using JALLEREN.Module;
using JALLEREN.Tool;
using JALLEREN.UserPageBLL;
using JALLEREN.WindowPageBLL;
using Station;
using TOUModel;
using TOUPublic.Protocol;
using Xunit;

namespace JALLEREN.Tests
{
    public class StationTests
    {
        /// <summary>
        /// The station page connected as the windows do it (ConnectStationBLL's settings → Open) to the total-station
        /// stand-in on the far end of a socat cable; records the page's message boxes, status texts and measurements.
        /// </summary>
        private sealed class Bench : IDisposable
        {
            /// <summary>
            /// The page opens PortA and the TotalStation sits on PortB. The cable is disposed last
            /// in Dispose, after both its users.
            /// </summary>
            public readonly SerialCable Cable = new SerialCable();
            public readonly TotalStation Station;
            public readonly StationControlPageBLL Page = new StationControlPageBLL();
            /// <summary>
            /// The event handlers fill these lists and the test thread reads them, so every access
            /// locks on the list itself.
            /// </summary>
            private readonly List<string> boxes = new List<string>();
            private readonly List<string> texts = new List<string>();
            private readonly List<double[]> points = new List<double[]>();

            public Bench(double sd, double har = 0, double var = 90)
            {
                // TimeOut is static, so this value holds for every later test in the run. It is
                // set here, before the page is opened.
                SokiaBLL.TimeOut = 400;
                // If the station can't be built, the cable is disposed before the exception is
                // rethrown, so no cable is left open.
                try { Station = new TotalStation(Cable.PortB, sd, har, var); }
                catch { Cable.Dispose(); throw; }
                // The handlers are attached before Initialize, so nothing the page raises from
                // Initialize onward is missed.
                Page.MessageBoxBroadCastEvent += (s, m) => { lock (boxes) boxes.Add(m); };
                // Only changes of STR are recorded, each as the value read at the time of the
                // event, so later status texts add to the list instead of replacing earlier ones.
                Page.PropertyChanged += (s, e) => { if (e.PropertyName == "STR") lock (texts) texts.Add(Page.STR); };
                // Each measurement is stored as {h, v, d}, and Point() returns only the latest.
                Page.updatepoints_even += (h, v, d) => { lock (points) points.Add(new[] { h, v, d }); };
                Page.Initialize();
            }

            /// <summary>
            /// Builds the connection parameters as the connection window's settings would, with the
            /// port name swapped for the cable's A end, and returns what Open reports.
            /// </summary>
            public bool Connect()
            {
                var connect = new ConnectStationBLL();
                // Initialize fills BaudRate, DataBits, Parity and StopBits with the defaults
                // checked in Connect_OpensLinkTestsAndCloses. They are then copied one by one into
                // spParam.
                connect.Initialize();
                connect.PortName = Cable.PortA;
                connect.spParam.PortName = connect.PortName;
                connect.spParam.BaudRate = connect.BaudRate;
                connect.spParam.DataBits = connect.DataBits;
                connect.spParam.Parity = connect.Parity;
                connect.spParam.StopBits = connect.StopBits;
                return Page.Open(connect.spParam);
            }

            /// <summary>
            /// Asserts that Open succeeded, then waits for the link test's notice, so that exchange
            /// is over before the test sends its own commands.
            /// </summary>
            public void Connected()
            {
                Assert.True(Connect());
                WaitFor(() => Box("Success"), "link test");
            }

            public bool Box(string m) { lock (boxes) return boxes.Contains(m); }
            public bool Text(Func<string, bool> f) { lock (texts) return texts.Any(f); }
            /// <summary>
            /// Returns null until the first measurement event, which is what the tests' WaitFor
            /// conditions look for.
            /// </summary>
            public double[] Point() { lock (points) return points.LastOrDefault(); }

            /// <summary>
            /// Close is called only when connected, since Close without a connection posts a notice
            /// (see WithoutConnection_ReportsNoConnection). The cable goes last because the station
            /// and the page use its two ends.
            /// </summary>
            public void Dispose()
            {
                if (Page.IsConnect)
                    Page.Close();
                Station.Dispose();
                Cable.Dispose();
            }
        }

        /// <summary>
        /// Polls up to 250 times with 20 ms sleeps, about 5 s in all. It then checks once more, so
        /// a condition met during the last sleep still passes. A false result fails the test with
        /// the given name.
        /// </summary>
        private static void WaitFor(Func<bool> done, string what)
        {
            for (int i = 0; i < 250 && !done(); i++)
                Thread.Sleep(20);
            Assert.True(done(), "waited in vain for " + what);
        }

        // ---- 1. connect ----

        [Fact]
        public void Connect_OpensLinkTestsAndCloses()
        {
            var connect = new ConnectStationBLL();
            connect.Initialize();
            // The defaults are 9600 baud, 8 data bits, the shown parity text and one stop bit. The
            // port list must already be in sorted order.
            Assert.Equal(new object[] { 9600, 8, "无", "1" }, new object[] { connect.BaudRate, connect.DataBits, connect.Parity, connect.StopBits });
            Assert.Equal(connect.PortNameDS.OrderBy(p => p), connect.PortNameDS);

            using (var bench = new Bench(25))
            {
                // Open's notice is posted before it returns, but the link test's answer has to be
                // waited for.
                Assert.True(bench.Connect());
                Assert.True(bench.Box("成功"));
                Assert.True(bench.Page.IsConnect);
                WaitFor(() => bench.Box("Success"), "link test");
                // The link test is the TEST command as the station received it.
                Assert.Contains("TEST", bench.Station.Received);

                // Close posts its notice and clears IsConnect before returning, so no wait is
                // needed.
                bench.Page.Close();
                Assert.True(bench.Box("已断开"));
                Assert.False(bench.Page.IsConnect);
            }
        }

        [Fact]
        public void Open_PortThatIsNotThere_Fails()
        {
            var page = new StationControlPageBLL();
            // A GUID-named path in the temp folder means no device of that name exists, so Open
            // must fail.
            var param = new TOUPublic.Communication.SerialPortParmeter() { PortName = Path.Combine(Path.GetTempPath(), "no-such-port-" + Guid.NewGuid().ToString("N")) };
            Assert.False(page.Open(param));
            Assert.False(page.IsConnect);

            // the laser command can't be written: one notice, not an endless resend
            var boxes = new List<string>();
            page.MessageBoxBroadCastEvent += (s, m) => boxes.Add(m);
            page.LightOn(null, false);
            Assert.Equal(new[] { "打开激光失败" }, boxes);
        }

        [Theory]
        [InlineData("Close")]
        [InlineData("TurnTo")]
        [InlineData("GetStationNEZ")]
        public void WithoutConnection_ReportsNoConnection(string call)
        {
            var page = new StationControlPageBLL();
            var boxes = new List<string>();
            page.MessageBoxBroadCastEvent += (s, m) => boxes.Add(m);
            // Each of the three calls, made on a page that was never opened, posts only the
            // no-connection notice and nothing else.
            if (call == "Close") page.Close();
            else if (call == "TurnTo") page.TurnTo(10.5, 90);
            else page.GetStationNEZ();
            Assert.Equal(new[] { "连接不存在" }, boxes);
        }

        // ---- 2. measure ----

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Measure_ShowsTheStationsReading(bool knownPoint)
        {
            // the stand-in points at 123°45'30" / 87°15'00", 25.1234 m, battery 87 %
            using (var bench = new Bench(25.1234, 123 + 45 / 60.0 + 30 / 3600.0, 87.25))
            {
                // Battery is set before connecting. The page shows it as "87%" in QEC_Show.
                bench.Station.Battery = 87;
                bench.Connected();
                // Both calls take the number of tries first (3 here). SetPoint leaves
                // IsKnowMeasure true and GetSD leaves it false.
                if (knownPoint) bench.Page.SetPoint(3, null, false, "", "", "", "", "");
                else bench.Page.GetSD(3, null, false, "", "", "", "", "");
                WaitFor(() => bench.Point() != null, "updatepoints_even");

                double[] p = bench.Point();
                Assert.Equal(123.758333, p[0], 5);   // 123 + 45/60 + 30/3600
                Assert.Equal(87.25, p[1], 6);
                Assert.Equal(25.1234, p[2], 6);
                // The Show texts are degrees.minutesseconds, so 87.25° is 87°15'00" and reads
                // "87.1500". A single MEAS means a reply on the first try causes no resend.
                Assert.Equal("123.4530", bench.Page.Har_Show);
                Assert.Equal("87.1500", bench.Page.Var_Show);
                Assert.Equal("25.1234", bench.Page.SD_Show);
                Assert.Equal("87%", bench.Page.QEC_Show);
                Assert.Equal("1", bench.Page.SearchState_Show);
                Assert.Equal(knownPoint, bench.Page.IsKnowMeasure);
                Assert.Equal(1, bench.Station.Received.Count(c => c == "MEAS"));
            }
        }

        [Fact]
        public void Measure_NoTarget_ReportsAndGivesZeros()
        {
            // With a slope distance of 0, the page posts its not-found notice, raises the
            // measurement event with 0, 0, 0 and sets SearchState_Show to "0".
            using (var bench = new Bench(0, 10, 90))
            {
                bench.Connected();
                bench.Page.GetSD(1, null, false, "", "", "", "", "");
                WaitFor(() => bench.Point() != null, "updatepoints_even");
                Assert.True(bench.Box("未搜索到目标"));
                Assert.Equal(new double[] { 0, 0, 0 }, bench.Point());
                Assert.Equal("0", bench.Page.SearchState_Show);
            }
        }

        [Fact]
        public void Measure_SilentStation_EndsAfterTheRetries()
        {
            using (var bench = new Bench(25))
            {
                bench.Connected();
                // Silent is switched on only after the link test, so the connection succeeds and
                // only the measurement goes unanswered.
                bench.Station.Silent = true;
                bench.Page.SetPoint(2, null, false, "", "", "", "", "");
                // When the retries run out, the page still raises the measurement event with
                // zeros, and that is what ends the wait.
                WaitFor(() => bench.Point() != null, "the end of the retries");
                Assert.Equal(new double[] { 0, 0, 0 }, bench.Point());
                Assert.True(bench.Text(t => t.EndsWith("number<0")));
                // SetPoint(2) → number 1 and 0 are sent, −1 ends
                Assert.Equal(2, bench.Station.Received.Count(c => c == "MEAS"));
            }
        }

        // ---- 3. commands ----

        [Fact]
        public void Commands_ReachTheStationAndAreAnswered()
        {
            using (var bench = new Bench(30))
            {
                // These are the coordinates the station returns for GetStationNEZ, checked later
                // in STR to four decimals.
                bench.Station.N = 1000.5; bench.Station.E = 2000.25; bench.Station.Z = 30.125;
                bench.Connected();

                // GoTo 45°15'30" / 85°30'00", then the next measurement reads the new angles
                bench.Page.GoTo(3, "0451530", "0853000", null, false);
                WaitFor(() => bench.Box("完成"), "GoTo");
                Assert.Equal(45.258333, bench.Station.Har, 5);
                Assert.Equal(85.5, bench.Station.Var, 6);
                bench.Page.GetSD(1, null, false, "", "", "", "", "");
                WaitFor(() => bench.Page.Har_Show == "45.1530" && bench.Page.Var_Show == "85.3000", "measurement after GoTo");

                // TurnTo(10.0625°, 95.5°) writes GOTO,0100345,0953000; the answer arrives as a status text
                bench.Page.TurnTo(10.0625, 95.5);
                // The status text shows the answer in degrees.minutesseconds, 10.0625° being
                // 10°03'45".
                WaitFor(() => bench.Page.STR == "GOTO,10.0345,95.3000", "TurnTo");
                Assert.Equal(10.0625, bench.Station.Har, 6);

                // Mode 1 is sent with its name, and the station stores the number in Mode.
                bench.Page.SetX(1, "重复精测", null, false);
                WaitFor(() => bench.Box("设置成功"), "SetX");
                Assert.Equal(1, bench.Station.Mode);

                bench.Page.LightOn(null, false);
                WaitFor(() => bench.Box("打开激光"), "LightOn");
                Assert.True(bench.Station.Laser);
                bench.Page.LightOff(null, false);
                WaitFor(() => bench.Box("关闭激光"), "LightOff");
                Assert.False(bench.Station.Laser);

                // Stop is confirmed by a status text ending in its own name, while SetRefresh is
                // confirmed by a notice.
                bench.Page.Stop(3, null, false);
                WaitFor(() => bench.Text(t => t.EndsWith(": 停止马达")), "Stop");
                bench.Page.SetRefresh(3, "2", "0", null, false);
                WaitFor(() => bench.Box("设置棱镜常数成功"), "SetRefresh");

                // These two post no notice. Their answer is the STR text, which lists N, E, Z, and
                // then the angles left by TurnTo.
                bench.Page.GetStationNEZ();
                WaitFor(() => bench.Page.STR == "NEZ,1000.5000,2000.2500,30.1250", "GetStationNEZ");
                bench.Page.GetSetTelescopeAngle();
                WaitFor(() => bench.Page.STR == "ANG,10.0345,95.3000", "GetSetTelescopeAngle");
                // three tries were allowed, yet each command went once after it succeeded (GOTO: GoTo and TurnTo)
                Assert.Equal(new[] { 2, 1, 1 }, new[] { "GOTO", "STOP", "PRISM" }.Select(c => bench.Station.Received.Count(r => r == c)));
            }
        }

        [Theory]
        [InlineData("0", "-30", "棱镜")]
        [InlineData("1", "0", "反射片")]
        [InlineData("2", "0", "无棱镜")]
        [InlineData("3", "23.1", "360棱镜")]
        public void SetRefresh_SetsThePrism(string code, string constant, string type)
        {
            using (var bench = new Bench(30))
            {
                bench.Connected();
                // One try is enough. The code selects RefreshType, and the station keeps it as
                // PrismType. The constant is parsed with the invariant culture, so "23.1" and
                // "-30" read the same on any machine.
                bench.Page.SetRefresh(1, code, constant, null, false);
                WaitFor(() => bench.Box("设置棱镜常数成功"), "SetRefresh");
                Assert.Equal(type, bench.Page.RefreshType);
                Assert.Equal(double.Parse(constant, System.Globalization.CultureInfo.InvariantCulture), bench.Page.RefreshValue, 9);
                Assert.Equal(int.Parse(code), bench.Station.PrismType);
            }
        }

        [Fact]
        public void SetX_ModeTheStationRefuses_FailsAfterTheRetries()
        {
            using (var bench = new Bench(30))
            {
                bench.Connected();
                // Mode 7 with two tries: MODE is sent twice, only the failure notice appears, and
                // Mode stays at its initial 0.
                bench.Page.SetX(2, "7", null, false);
                WaitFor(() => bench.Box("设置失败"), "SetX failure");
                Assert.False(bench.Box("设置成功"));
                Assert.Equal(2, bench.Station.Received.Count(c => c == "MODE"));
                Assert.Equal(0, bench.Station.Mode);
            }
        }

        // ---- 4. station setting ----

        // Station S = (100, 200, 50), orientation Z0 = 30° (azimuth = Har + Z0, azimuth = atan2(dy, dx)).
        // P1 = (130, 240, 53): dx 30, dy 40, D 50, azimuth 53.130102° → Har 23.130102°, Var = 90° − atan(3/50) = 86.566370°, SD √2509
        // P2 = (60, 230, 48): dx −40, dy 30, D 50, azimuth 143.130102° → Har 113.130102°, Var = 90° + atan(2/50) = 92.290610°, SD √2504
        private static StaPointManager Known(string name, double x, double y, double z, double har, double var, double sd)
        {
            // Only the name, coordinates and observation are filled. Other members keep their
            // defaults, such as the ID 0 that WritePoint_SavesTheMeasuredPoints writes for P1.
            return new StaPointManager() { name = name, x = x, y = y, z = z, Har = har, Var = var, SD = sd };
        }

        /// <summary>
        /// Shared by several tests that only read them. WritePoint sets an ID on its own M1 point,
        /// not on these.
        /// </summary>
        private static readonly StaPointManager P1 = Known("P1", 130, 240, 53, 23.130102, 86.566370, Math.Sqrt(2509));
        private static readonly StaPointManager P2 = Known("P2", 60, 230, 48, 113.130102, 92.290610, Math.Sqrt(2504));

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BuildStation_FromKnownPoints(bool stationGiven)
        {
            var page = new StationControlPageBLL();
            var boxes = new List<string>();
            page.MessageBoxBroadCastEvent += (s, m) => boxes.Add(m);
            // The input is either two observed points, or P1 plus the station itself given by
            // coordinates with zero observations. Both must give the same station and a 30°
            // orientation, and in both cases the station is named S.
            var lsp = stationGiven
                ? new List<StaPointManager> { P1, Known("S", 100, 200, 50, 0, 0, 0) }
                : new List<StaPointManager> { P1, P2 };
            page.BuildStation(lsp);
            Assert.Equal(new[] { "建站完成" }, boxes);
            Assert.Equal(100, page.StaX, 4);
            Assert.Equal(200, page.StaY, 4);
            Assert.Equal(50, page.StaZ, 4);
            Assert.Equal(30, page.StaPoint.TranAngle, 4);
            Assert.Equal("S", page.StaPoint.name);
        }

        [Fact]
        public void BuildStation_TwoPointsInLineWithTheStation()
        {
            // both behind the station along the tunnel, the far distance 1 mm long
            var page = new StationControlPageBLL();
            // A at x = 40 and B at x = 20 lie on the line y = 200. With distances 60 and 80.001
            // the station comes out at x = 100, and the 1 mm mismatch stays within 0.002.
            page.BuildStation(new List<StaPointManager> { Known("A", 40, 200, 50, 150, 90, 60), Known("B", 20, 200, 50, 150, 90, 80.001) });
            Assert.Equal(new[] { 100.0, 200, 50 }, new[] { page.StaX, page.StaY, page.StaZ }, new Near(0.002));
        }

        [Fact]
        public void BuildStation_OnePoint_AsksForTwo()
        {
            var page = new StationControlPageBLL();
            var boxes = new List<string>();
            page.MessageBoxBroadCastEvent += (s, m) => boxes.Add(m);
            // A single point posts only the notice asking for two.
            page.BuildStation(new List<StaPointManager> { P1 });
            Assert.Equal(new[] { "必须有两个已知点才可进行建站" }, boxes);
        }

        [Fact]
        public void GetXYZ_GetHVS_CalculatePoint_AreEachOthersInverse()
        {
            var page = new StationControlPageBLL();
            page.BuildStation(new List<StaPointManager> { P1, P2 });
            // The station built from P1 and P2 is the one set out above Known, so all three
            // conversions can be checked against P1 and P2.
            StaMessage sta = page.StaPoint;

            // GetHVS goes from coordinates to an observation, while GetXYZ and CalculatePoint go
            // the other way. CalculatePoint uses the page's own station and names its result M.
            page.GetHVS(60, 230, 48, sta, out double har, out double var, out double sd);
            Assert.Equal(P2.Har, har, 5);
            Assert.Equal(P2.Var, var, 5);
            Assert.Equal(P2.SD, sd, 6);

            page.GetXYZ(P1.Har, P1.Var, P1.SD, sta, out double x, out double y, out double z);
            Assert.Equal(new[] { 130.0, 240.0, 53.0 }, new[] { x, y, z }, new Near(1e-4));

            StaMessage m = page.CalculatePoint(P2.Har, P2.Var, P2.SD);
            Assert.Equal(new[] { 60.0, 230.0, 48.0 }, new[] { m.x, m.y, m.z }, new Near(1e-4));
            Assert.Equal("M", m.name);
        }

        [Fact]
        public void BuildXYZ_FreeStationFromFourPoints()
        {
            // station (100, 200, 50), orientation 250° (Har = azimuth − 250°); observations with a few mm and arc seconds of noise
            double[][] xyz = { new double[] { 130, 240, 53 }, new double[] { 60, 230, 48 }, new double[] { 80, 170, 51 }, new double[] { 140, 180, 49 } };
            // Noise is in metres for sd and in arc seconds for the angles; the angles are divided
            // by 3600 below to reach degrees.
            double[] dsd = { 0.001, -0.001, 0.0005, -0.0005 }, dhar = { 2, -1, -2, 1 }, dvar = { -1, 2, 1, -2 };
            var lsp = new List<StaPoint>();
            for (int i = 0; i < 4; i++)
            {
                double dx = xyz[i][0] - 100, dy = xyz[i][1] - 200, dz = xyz[i][2] - 50, d = Math.Sqrt(dx * dx + dy * dy);
                double azimuth = Math.Atan2(dy, dx) * 180 / Math.PI;
                // har reduces azimuth − 250 into 0–360 with two % steps, because C#'s % keeps the
                // sign. P1's azimuth 53.130102 gives −196.869898, then 163.130102. var is the
                // zenith angle, 90° minus the elevation.
                lsp.Add(new StaPoint()
                {
                    x = xyz[i][0], y = xyz[i][1], z = xyz[i][2],
                    har = ((azimuth - 250) % 360 + 360) % 360 + dhar[i] / 3600,
                    var = 90 - Math.Atan2(dz, d) * 180 / Math.PI + dvar[i] / 3600,
                    sd = Math.Sqrt(d * d + dz * dz) + dsd[i],
                });
            }
            // sta is a 4×1 column holding X, Y, Z and the orientation, checked to three decimals
            // despite the noise.
            new Calculate().BuildXYZ(lsp, out double[,] sta);
            Assert.Equal(100, sta[0, 0], 3);
            Assert.Equal(200, sta[1, 0], 3);
            Assert.Equal(50, sta[2, 0], 3);
            Assert.Equal(250, sta[3, 0], 3);

            // one point gives no pair to start from: the result is NaN, and the orientation's reduction to 0–360° ends
            new Calculate().BuildXYZ(lsp.Take(1).ToList(), out double[,] none);
            Assert.True(double.IsNaN(none[3, 0]));

            // two targets in line with the station, ahead and behind in the tunnel, one distance 1 mm short
            var line = new List<StaPoint>();
            // Azimuths are 10° and 190.01° at 50 m. har = azimuth + 110 equals azimuth − 250
            // modulo 360, so 10 gives 120 and 190.01 gives 300.01.
            foreach (var t in new[] { new[] { 10.0, -0.001 }, new[] { 190.01, 0 } })
            {
                double a = t[0] * Math.PI / 180;
                line.Add(new StaPoint { x = 100 + 50 * Math.Cos(a), y = 200 + 50 * Math.Sin(a), z = 50, har = (t[0] + 110) % 360, var = 90, sd = 50 + t[1] });
            }
            new Calculate().BuildXYZ(line, out double[,] inLine);
            // The near-collinear pair still gives the station and the 250° orientation within
            // 0.05.
            Assert.Equal(new[] { 100.0, 200, 50, 250 }, new[] { inLine[0, 0], inLine[1, 0], inLine[2, 0], inLine[3, 0] }, new Near(0.05));
        }

        [Fact]
        public void MatrixMidivide_SolvesWhenThePivotRowsComeInACycle()
        {
            // x2 = 1, x0 = 2, x1 = 3: the pivots of columns 0, 1, 2 are rows 1, 2, 0
            MathMethor.MatrixMidivide(new double[,] { { 0, 0, 1 }, { 1, 0, 0 }, { 0, 1, 0 } }, new double[,] { { 1 }, { 2 }, { 3 } }, out double[,] x);
            // The system has exact solutions, so the values are compared without a tolerance.
            Assert.Equal(new double[] { 2, 3, 1 }, new[] { x[0, 0], x[1, 0], x[2, 0] });
        }

        [Fact]
        public void WritePoint_SavesTheMeasuredPoints()
        {
            // The files are written into a fresh temporary folder from TestFolder.
            string root = TestFolder.Use();
            var lp = new List<StaPointManager> { P1, Known("M1", 1234.5, 2, 3, 4.5, 90, 10.25) };
            lp[1].ID = 7;
            string bit = Path.Combine(root, "points.bit"), txt = Path.Combine(root, "points.txt");
            WriteToFile.WritePoint_bit(lp, bit);
            WriteToFile.WritePoint_txt(lp, txt);

            // The binary file holds a header string and an Int32 count, then for each point a name
            // string, six doubles and an Int32 ID. The first point is read over and the second is
            // checked field by field.
            using (var r = new BinaryReader(File.OpenRead(bit), Encoding.Default))
            {
                Assert.Equal("Point.NameXYZABSId.sddddddi", r.ReadString());
                Assert.Equal(2, r.ReadInt32());
                r.ReadString(); for (int i = 0; i < 6; i++) r.ReadDouble(); r.ReadInt32();
                Assert.Equal("M1", r.ReadString());
                Assert.Equal(new[] { 1234.5, 2, 3, 4.5, 90, 10.25 }, Enumerable.Range(0, 6).Select(i => r.ReadDouble()));
                Assert.Equal(7, r.ReadInt32());
            }
            // There is one line per point: the name, six values to four decimals, then the ID.
            // P1's √2509 m shows as 50.0899 and its unset ID as 0.
            Assert.Equal(new[] { "P1 130.0000 240.0000 53.0000 23.1301 86.5664 50.0899 0", "M1 1234.5000 2.0000 3.0000 4.5000 90.0000 10.2500 7" },
                File.ReadAllLines(txt));
        }

        // ---- 5. angle texts ----

        [Theory]
        [InlineData("123.4530", 123.758333)]   // 123 + 45/60 + 30/3600
        [InlineData("-5.3000", -5.5)]
        [InlineData("0.0036", 0.01)]           // 36″
        public void DFMtoDeg_ReadsDegreesMinutesSeconds(string dfm, double deg)
        {
            // The input is degrees.minutesseconds, and a leading minus applies to the whole angle,
            // so "-5.3000" is −5.5, not −4.5.
            Assert.Equal(deg, new StationControlPageBLL().DFMtoDeg(dfm), 6);
        }

        [Theory]
        [InlineData("DHIRange", "90.5", "0903000")]
        [InlineData("DHIRange", "-12.75", "-0124500")]
        [InlineData("DHIRange", "370.125", "0100730")]       // 360° off, 0.125° = 7′30″
        [InlineData("DoubleToString", "10.0625", "0100345")] // 0.0625° = 3′45″
        [InlineData("DfmToString", "123.453", "1234530")]
        [InlineData("DfmToString", "0.29", "0002900")]
        [InlineData("DHAPosition", "123.4530", "1234530")]
        [InlineData("DHAPosition", "5.0710", "0050710")]
        public void AngleTexts(string call, string input, string text)
        {
            var page = new StationControlPageBLL();
            double v = double.Parse(input, System.Globalization.CultureInfo.InvariantCulture);
            // DHIRange and DoubleToString turn decimal degrees into DDDMMSS text; DHIRange also
            // reduces modulo 360 and keeps a minus sign. DfmToString takes a
            // degrees.minutesseconds number and pads dropped trailing zeros (123.453 → 1234530).
            // DHAPosition does the same from text.
            string got = call == "DHIRange" ? page.DHIRange(v)
                : call == "DoubleToString" ? page.DoubleToString(v)
                : call == "DfmToString" ? page.DfmToString(v)
                : page.DHAPosition(input);
            Assert.Equal(text, got);
        }

        /// <summary>
        /// Compares doubles within a fixed tolerance, for Assert.Equal on sequences.
        /// </summary>
        private sealed class Near : IEqualityComparer<double>
        {
            private readonly double tol;
            public Near(double tol) { this.tol = tol; }
            public bool Equals(double a, double b) { return Math.Abs(a - b) <= tol; }
            /// <summary>
            /// A constant hash is consistent with Equals for any two values within the tolerance.
            /// </summary>
            public int GetHashCode(double a) { return 0; }
        }
    }
}
