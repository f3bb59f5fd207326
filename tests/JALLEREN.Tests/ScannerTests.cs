/*
 * Tests the scanner side through ScanControlPageBLL. It saves and lists scanner records and
 * connects to a scanner. It drives initialise, start, pause and stop, with status lines and
 * message boxes captured by Listen. The geometry code is also covered: finding target balls in a
 * synthetic panorama, matching scanned ball centres to control points, recovering and applying a
 * rotation plus translation, writing a transformed grid, sphere fitting, and angle and mileage
 * formatting. SavedScanner writes ScannerKey.tou in the test folder and opens a new page over it.
 * The geometry tests share the points in Scan and the transform in Move, so target coordinates are
 * computed rather than typed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JALLEREN.Module;
using JALLEREN.Tool;
using JALLEREN.UserPageBLL;
using JALLEREN.WindowPageBLL;
using SYVIREN_ZY.FlyGo;
using TOUModel;
using TOUPublic.Public.Tool;
using Xunit;

namespace JALLEREN.Tests
{
    public class ScannerTests
    {
        // 状态栏消息（静态广播）与消息框（页面广播）
        sealed class Listen : IDisposable
        {
            /// <summary>
            /// Status lines and message-box texts are stored separately. Both handlers lock their
            /// list, because a connect can report from a pool thread.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public readonly List<string> Boxes = new List<string>();
            /// <summary>
            /// Box is set on every message box, so a test can wait for an asynchronous connect to
            /// finish.
            /// </summary>
            public readonly ManualResetEventSlim Box = new ManualResetEventSlim();
            public Listen(NotityHelper page)
            {
                // The status event is static and outlives the test, so Dispose removes this
                // handler. The page handler stays on the page, which the test discards.
                NotityHelper.MsgBroadCastWithoutSenderEvent += OnLine;
                page.MessageBoxBroadCastEvent += (s, m) => { lock (Boxes) Boxes.Add(m); Box.Set(); };
            }
            void OnLine(string m) { lock (Lines) Lines.Add(m); }
            public void Dispose() => NotityHelper.MsgBroadCastWithoutSenderEvent -= OnLine;
        }

        // 像添加扫描仪窗口那样收集一台扫描仪，存进 ScannerKey.tou，再由新打开的扫描页读出并选中
        static ScanControlPageBLL SavedScanner(string key, string ip)
        {
            // Ini on AddScannerBLL supplies Type, which is not set here. One page writes the
            // record with UpdateScanner, and a second page reads it back in Ini, so the file is
            // the only link between them.
            var add = new AddScannerBLL();
            add.Ini();
            add.ScannerName = "隧道1号";
            add.Key = key;
            add.IP = ip;
            var writer = new ScanControlPageBLL();
            writer.LSP.Add(new ScannerConnectParam { ID = 1, ScannerName = add.ScannerName, Type = add.Type, Key = add.Key, IP = add.IP });
            writer.UpdateScanner();
            var page = new ScanControlPageBLL();
            page.Ini();
            // The second entry of Scanner_TypeDs is selected after Ini.
            page.Scanner_Type = ScannerType.Linux;
            return page;
        }

        [Fact]
        public void ScanPage_Ini_ListsTheSavedScanners()
        {
            TestFolder.Use();
            var page = SavedScanner("K-1", "127.0.0.1");
            Assert.True(File.Exists(PublicResource.DataPath + "ScannerKey.tou"));
            Assert.Equal(new[] { ScannerType.BIM360, ScannerType.Linux }, page.Scanner_TypeDs.ToArray());
            Assert.Equal(new[] { "隧道1号" }, page.ScannerNameDs);
            Assert.Equal("隧道1号", page.ScannerName);
            var sp = Assert.Single(page.LSP);
            Assert.Equal(("K-1", "127.0.0.1", 1), (sp.Key, sp.IP, sp.ID));

            // 一条编号不是数字的记录不列出，后面的照读
            string file = PublicResource.DataPath + "ScannerKey.tou";
            // TrimStart('[') drops the opening bracket of the saved array. Adding the new record
            // and a comma in front keeps the file one Json array. The new first record has a
            // non-numeric ID; ReadScanner must skip it and still read the record after it.
            File.WriteAllText(file, "[{\"ID\":\"x\",\"IP\":\"127.0.0.2\",\"Key\":\"K-2\",\"ScannerName\":\"坏\",\"Type\":1}," + File.ReadAllText(file).Trim().TrimStart('['));
            page.ReadScanner();
            Assert.Equal(new[] { "隧道1号" }, page.LSP.Select(x => x.ScannerName));
        }

        [Fact]
        public void ScanPage_UnknownScanner_SaysItDoesNotExist()
        {
            TestFolder.Use();
            var page = SavedScanner("K-1", "127.0.0.1");
            // A name not in the list makes both connect methods raise the same message and leave
            // isConnect false.
            page.ScannerName = "没有这台";
            using (var l = new Listen(page))
            {
                page.ConnectScaner();
                page.ConnectScaner_must();
                Assert.Equal(new[] { "扫描仪不存在，请重新选择", "扫描仪不存在，请重新选择" }, l.Boxes);
                Assert.False(page.isConnect);
            }
        }

        /// <summary>
        /// ConnectScaner returns before the connection is made. The test waits for the message box
        /// and then checks the status lines, including the code line. On failure, the 连接失败 line
        /// must come after the code line.
        /// </summary>
        [Theory]
        [InlineData("K-1", "127.0.0.1", "连接成功", true)]
        [InlineData("", "127.0.0.1", "Unknown Key", false)]        // 空密钥：SDK 代码 22
        [InlineData("K-1", "scanner-1", "Not Connected", false)]   // 不是地址：SDK 代码 3
        public void ScanPage_Connect_RunsOnThePoolAndReports(string key, string ip, string codeLine, bool connected)
        {
            TestFolder.Use();
            var page = SavedScanner(key, ip);
            using (var l = new Listen(page))
            {
                page.ConnectScaner();
                // Wait returns false after 5 s, failing the test instead of letting it hang.
                Assert.True(l.Box.Wait(5000));
                Assert.Equal(connected ? "连接成功" : "连接失败", Assert.Single(l.Boxes));
                Assert.Equal(connected, page.isConnect);
                // Lines are written from the pool thread, so reading them takes the same lock that
                // OnLine uses.
                lock (l.Lines)
                {
                    Assert.Contains("正在连接，请等待...", l.Lines);
                    Assert.Contains(codeLine, l.Lines);
                    if (!connected)
                        Assert.True(l.Lines.IndexOf("连接失败") > l.Lines.IndexOf(codeLine));
                }
            }
        }

        [Fact]
        public void ScanPage_ConnectMust_MarksConnected_AndTheScanCanStart()
        {
            TestFolder.Use();
            // The saved key and IP are empty. ConnectScaner_must still marks the page connected,
            // writing one status line and one message box.
            var page = SavedScanner("", "");
            using (var l = new Listen(page))
            {
                page.ConnectScaner_must();
                Assert.True(page.isConnect);
                Assert.Equal(new[] { "手动连接" }, l.Lines);
                Assert.Equal(new[] { "手动连接成功" }, l.Boxes);
                page.InitializeParam = new Faro_Control.InitializeParam { RemoteScanStoragePath = "D:\\Scans", ScanBaseName = "Tunnel" };
                page.Faro_Initialize_onekey();
                page.Start_onekey();
                // Status lines are compared by their endings only, since a line may carry text
                // before the message. The file path is the storage path, the base name and
                // 001.fls.
                string[] ends = { "手动连接", "初始化成功", "    文件路径：D:\\Scans\\Tunnel001.fls", "成功启动镜头", "正在启动扫描..." };
                Assert.Equal(ends.Length, l.Lines.Count);
                for (int i = 0; i < ends.Length; i++)
                    Assert.EndsWith(ends[i], l.Lines[i]);
            }
        }

        [Fact]
        public void ScanPage_Scan_ShowsItsStatusLines()
        {
            TestFolder.Use();
            var page = SavedScanner("K-1", "127.0.0.1");
            using (var l = new Listen(page))
            {
                page.Faro_Initialize_onekey();                 // 没有初始化参数：什么都不做
                // Connect with key and IP reports synchronously here: its line comes first, ahead
                // of the initialise lines.
                page.Connect("K-1", "127.0.0.1");
                page.InitializeParam = new Faro_Control.InitializeParam { RemoteScanStoragePath = "D:\\Scans", ScanBaseName = "Tunnel" };
                page.Faro_Initialize_onekey();
                page.Start_onekey();
                page.Pause();
                page.Stop();
                // Pause and Stop each add one line after the start lines.
                string[] ends = { "连接成功", "初始化成功", "    文件路径：D:\\Scans\\Tunnel001.fls", "成功启动镜头", "正在启动扫描...", "暂停扫描", "停止扫描" };
                Assert.Equal(ends.Length, l.Lines.Count);
                for (int i = 0; i < ends.Length; i++)
                    Assert.EndsWith(ends[i], l.Lines[i]);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ScanPage_AfterShutDownOrDispose_StartFailsAfterThreeTries(bool shutDown)
        {
            TestFolder.Use();
            var page = SavedScanner("K-1", "127.0.0.1");
            page.Connect("K-1", "127.0.0.1");
            page.InitializeParam = new Faro_Control.InitializeParam { RemoteScanStoragePath = "D:\\Scans", ScanBaseName = "Tunnel" };
            using (var l = new Listen(page))
            {
                // Both ShutDown and Dispose must leave the page unable to initialise. Start then
                // tries three times in all, an initial attempt and two retries, before reporting
                // failure, for four lines together with the initialise failure.
                if (shutDown)
                    page.ShutDown();
                else
                    page.Dispose();
                page.Faro_Initialize_onekey();
                page.Start_onekey();
                string[] ends = { "初始化失败", "无响应...第1次重新启动镜头", "无响应...第2次重新启动镜头", "启动镜头失败" };
                Assert.Equal(ends.Length, l.Lines.Count);
                for (int i = 0; i < ends.Length; i++)
                    Assert.EndsWith(ends[i], l.Lines[i]);
            }
        }

        // 整周扫描 1440 列：每像素 2π/1440 弧度。半径 0.0728 m 的球，球面距离 ρ 时像素半径 = asin(0.0728/(ρ+0.0728)) / (2π/1440)：
        // ρ=2 → 8.05，ρ=3 → 5.43，ρ=5 → 3.29
        [Fact]
        public void BallFinding_GetPic_FindsTheThreeBalls()
        {
            TestFolder.Use();
            int w = 1440, h = 500;
            // The background holds values from 30 to 49, well below the 230 painted for balls, at
            // a range of 6 m.
            var color = new byte[h, w];
            var range = new double[h, w];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    color[y, x] = (byte)(30 + (x * 7 + y * 13) % 20);
                    range[y, x] = 6;
                }
            // Disc paints every pixel within r of (cx, cy) bright and sets its range to rho.
            void Disc(double cx, double cy, double r, double rho)
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r)
                        {
                            color[y, x] = 230;
                            range[y, x] = rho;
                        }
            }
            Disc(300, 120, 8.05, 2);
            // Centres at 700.5 and 400.5 lie between pixels, checking that centres are found to
            // sub-pixel accuracy.
            Disc(700.5, 260, 5.43, 3);
            Disc(1100, 400.5, 3.29, 5);
            // Both bright shapes at 2 m must be rejected: the disc is far too large for a target
            // ball at that range, and the 60×4 bar has about the right area but is not round.
            Disc(500, 380, 30, 2);                 // 太大：2 m 处约 0.3 m 的球
            for (int x = 900; x < 960; x++)        // 细长的亮条（面积合乎 2 m 处的球，但不圆）
                for (int y = 100; y < 104; y++)
                {
                    color[y, x] = 230;
                    range[y, x] = 2;
                }
            string path = PublicResource.DataPath + "scan.png";
            new GetPhoto().GetPic(color, w, h, range, path, out double xScale, out double yScale, out List<ball> balls);

            // Balls are sorted by X so each can be checked against its expected row.
            var found = balls.OrderBy(b => b.X).ToList();
            Assert.Equal(3, found.Count);
            double[,] expected = { { 300, 120, 8.05, 2 }, { 700.5, 260, 5.43, 3 }, { 1100, 400.5, 3.29, 5 } };
            for (int i = 0; i < 3; i++)
            {
                // Centres must be within 0.3 px and pixel radii within 0.5 px, and the range must
                // equal the painted rho exactly.
                Assert.InRange(found[i].X, expected[i, 0] - 0.3, expected[i, 0] + 0.3);
                Assert.InRange(found[i].Y, expected[i, 1] - 0.3, expected[i, 1] + 0.3);
                Assert.InRange(found[i].PixelR, expected[i, 2] - 0.5, expected[i, 2] + 0.5);
                Assert.Equal(expected[i, 3], found[i].Range);
            }
            // index = max(1440/36, 500/15) = 40 → 1440×600
            Assert.Equal((1.0, 1.2), (xScale, yScale));
            // The saved image has the scaled size: 500 × 1.2 = 600 rows.
            using (var bmp = new System.Drawing.Bitmap(path))
                Assert.Equal((1440, 600), (bmp.Width, bmp.Height));
        }

        // 扫描坐标系中的五个靶球（两两距离各不相同，相差都在 0.3 m 以上）
        static readonly double[][] Scan =
        {
            new double[] { 0, 0, 0 }, new double[] { -3, 8, 1 }, new double[] { -6, 1, 1 },
            new double[] { 5, 10, 1 }, new double[] { -8, 9, -3 },
        };
        // 绕x 0.3、绕y -0.2、绕z 1.0 弧度，平移 (100, 200, 10)
        const double Ax = 0.3, Ay = -0.2, Az = 1.0, Tx = 100, Ty = 200, Tz = 10;

        // GetR 的约定：R = Rx(α)·Ry(β)·Rz(γ)，Rx = [[1,0,0],[0,cos,sin],[0,-sin,cos]] 等，目标 = R·源 + T
        static double[] Move(double[] p)
        {
            // Nesting the products applies Rz first, then Ry, then Rx, giving R·p = Rx·Ry·Rz·p, to
            // which T is added.
            double[,] rx = { { 1, 0, 0 }, { 0, Math.Cos(Ax), Math.Sin(Ax) }, { 0, -Math.Sin(Ax), Math.Cos(Ax) } };
            double[,] ry = { { Math.Cos(Ay), 0, -Math.Sin(Ay) }, { 0, 1, 0 }, { Math.Sin(Ay), 0, Math.Cos(Ay) } };
            double[,] rz = { { Math.Cos(Az), Math.Sin(Az), 0 }, { -Math.Sin(Az), Math.Cos(Az), 0 }, { 0, 0, 1 } };
            double[] q = Mul(rx, Mul(ry, Mul(rz, p)));
            return new[] { q[0] + Tx, q[1] + Ty, q[2] + Tz };
        }

        /// <summary>
        /// Multiplies a 3×3 matrix by a 3-vector, each row of the matrix dotted with p.
        /// </summary>
        static double[] Mul(double[,] m, double[] p)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++)
                r[i] = m[i, 0] * p[0] + m[i, 1] * p[1] + m[i, 2] * p[2];
            return r;
        }

        static ControlPoint Cp(string name, double[] p) => new ControlPoint { name = name, x = p[0], y = p[1], z = p[2] };

        /// <summary>
        /// Each scan point is paired with its exact moved target, so a fit of these pairs should
        /// reproduce the transform with no residual.
        /// </summary>
        static List<convert_point> Pairs() => Scan.Select(s =>
        {
            double[] t = Move(s);
            return new convert_point { SourceX = s[0], SourceY = s[1], SourceZ = s[2], TargetX = t[0], TargetY = t[1], TargetZ = t[2] };
        }).ToList();

        /// <summary>
        /// At least three pairs must be found. Each pair's target must lie within 0.01 (summed
        /// absolute error) of its moved source. The last check folds each source's coordinates into
        /// one number so no scan point is used in two pairs.
        /// </summary>
        static void AssertRightPairs(List<convert_point> lc)
        {
            Assert.True(lc.Count >= 3);
            foreach (var c in lc)
            {
                // 对的点对相差只有拟合误差（几毫米），错的点对相差几米
                double[] t = Move(new[] { c.SourceX, c.SourceY, c.SourceZ });
                Assert.True(Math.Abs(t[0] - c.TargetX) + Math.Abs(t[1] - c.TargetY) + Math.Abs(t[2] - c.TargetZ) < 0.01);
            }
            Assert.Equal(lc.Count, lc.Select(c => c.SourceX * 1e6 + c.SourceY * 1e3 + c.SourceZ).Distinct().Count());
        }

        [Fact]
        public void Matching_FindsTheControlPointsOfTheScannedBalls()
        {
            // 控制点（目标）经 Add_BallCoordBLL 列出，次序与扫描靶球不同
            int[] order = { 3, 0, 4, 1, 2 };
            var control = order.Select(i => Cp("靶球" + (i + 1), Move(Scan[i]))).ToList();
            var bll = new Add_BallCoordBLL();
            var changed = new List<string>();
            bll.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            bll.Ini(control);
            // Cir_Coordes must hold the given points in the given order and raise PropertyChanged
            // for itself.
            Assert.Equal(control, bll.Cir_Coordes.ToList());
            Assert.Contains("Cir_Coordes", changed);

            var conv = new CoorConverter();
            // 扫描得到的球心：两个球心拟合偏了几毫米
            var scanned = Scan.Select((p, i) => Cp("S" + i, p)).ToList();
            // These two centres are moved by up to 3 mm, so matching must accept small fitting
            // errors.
            scanned[3] = Cp("S3", new[] { 5.003, 9.998, 1.001 });
            scanned[4] = Cp("S4", new[] { -8.002, 9.003, -2.998 });
            Assert.Equal("successful", conv.CheckCircle2(scanned, bll.Cir_Coordes.ToList(), 0.01, out var lc2));
            AssertRightPairs(lc2);
            // Cast works because ControlPoint derives from Point_xyz; Cast would throw at
            // enumeration otherwise.
            Assert.Equal("successful", conv.CheckCircle(out var lc1, scanned.Cast<Point_xyz>().ToList(), control.Cast<Point_xyz>().ToList()));
            AssertRightPairs(lc1);
        }

        [Fact]
        public void Matching_TooFewEqualDistances_Fails()
        {
            // 三个点的距离 5、5、√50≈7.07，与放大 10 倍后的 50、50、70.7 相差都远超 0.1，无一匹配
            var a = new List<ControlPoint> { Cp("a", new double[] { 0, 0, 0 }), Cp("b", new double[] { 3, 4, 0 }), Cp("c", new double[] { -4, 3, 0 }) };
            // Only x and y are scaled; z is 0 for all three points, so every distance grows
            // tenfold.
            var b = a.Select(p => Cp(p.name, new[] { p.x * 10, p.y * 10, p.z })).ToList();
            var conv = new CoorConverter();
            Assert.Equal("当前模式下扩大范围相匹配点数为：0 不足无法匹配", conv.CheckCircle(out var lc1, a.Cast<Point_xyz>().ToList(), b.Cast<Point_xyz>().ToList()));
            Assert.Empty(lc1);
            Assert.Equal("匹配点数不足", conv.CheckCircle2(a, b, 0.01, out var lc2));
            Assert.Empty(lc2);

            // 距离 5、6、7 的三角形对上另一组里不共点的 5 与 6 和 7：没有三点对应
            var c = new List<ControlPoint> { Cp("a", new double[] { 0, 0, 0 }), Cp("b", new double[] { 5, 0, 0 }), Cp("c", new[] { 1.2, Math.Sqrt(36 - 1.44), 0 }) };
            // In d the lengths 5 (0–1), 7 (1–2) and 6 (2–3) form a path, not a triangle. Each
            // distance of c therefore matches some distance in d, but no three points of d
            // correspond.
            var d = new List<ControlPoint> { Cp("0", new double[] { 0, 0, 0 }), Cp("1", new double[] { 5, 0, 0 }), Cp("2", new double[] { 5, 7, 0 }), Cp("3", new double[] { 5, 7, 6 }) };
            Assert.Equal("fail", conv.CheckCircle(out lc1, c.Cast<Point_xyz>().ToList(), d.Cast<Point_xyz>().ToList()));
            Assert.Equal("fail", conv.CheckCircle2(c, d, 0.01, out lc2));
        }

        [Fact]
        public void Transformation_RecoversRotationAndTranslation_AndMapsThePoints()
        {
            var pairs = Pairs();
            // The fit uses exact pairs, so the residual q must be below 1e-6. Angles must match to
            // 9 decimals and translations to 7; scale is not checked.
            CoorConverter.LargeAnlge_SevenParameter_Adjustment(pairs, out SevenParameter sp, out double q);
            Assert.True(q < 1e-6);
            Assert.Equal(Ax, sp.α, 9);
            Assert.Equal(Ay, sp.β, 9);
            Assert.Equal(Az, sp.γ, 9);
            Assert.Equal(Tx, sp.dx, 7);
            Assert.Equal(Ty, sp.dy, 7);
            Assert.Equal(Tz, sp.dz, 7);

            double[,] r = CoorConverter.GetR(sp);
            var fx = pairs.Select(p => (float)p.SourceX).ToArray();
            var fy = pairs.Select(p => (float)p.SourceY).ToArray();
            var fz = pairs.Select(p => (float)p.SourceZ).ToArray();
            // The float overloads are checked only to 4 decimals. Targets reach about 200, where
            // float spacing is near 1e-5.
            var many = CoorConverter.LargeAnlge_CulCoordByR(sp, r, fx, fy, fz);
            for (int i = 0; i < pairs.Count; i++)
            {
                var p = pairs[i];
                // 这些方法把第一行（目标 X）放进 Y，第二行（目标 Y）放进 X
                var d = CoorConverter.LargeAnlge_CulCoordByR(sp, r, p.SourceX, p.SourceY, p.SourceZ);
                Assert.Equal(p.TargetX, d.Y, 7);
                Assert.Equal(p.TargetY, d.X, 7);
                Assert.Equal(p.TargetZ, d.Z, 7);
                // The three float paths are: with sp and r, with r alone, and the array overload.
                foreach (var f in new[] { CoorConverter.LargeAnlge_CulCoordByR(sp, r, fx[i], fy[i], fz[i]), CoorConverter.LargeAnlge_CulCoordByR(r, fx[i], fy[i], fz[i]), many[i] })
                {
                    Assert.Equal(p.TargetX, f.Y, 4);
                    Assert.Equal(p.TargetY, f.X, 4);
                    Assert.Equal(p.TargetZ, f.Z, 4);
                }
            }
        }

        [Fact]
        public void WriteToTxt_WritesTheTransformedGrid()
        {
            TestFolder.Use();
            // γ = 90° 绕z：R = [[0,1,0],[-1,0,0],[0,0,1]]，平移 (10,20,30)
            // (1,2,3) → 第一行 10+2=12，第二行 20-1=19，第三行 33；写出 "X Y Z" = "19 12 33"
            double[,] r = CoorConverter.GetR(new SevenParameter { γ = Math.PI / 2, dx = 10, dy = 20, dz = 30 });
            // The 2×2 grid is written in row order: [0,0], [0,1], [1,0], [1,1]. For example
            // (0,1,0) gives first row 10+1=11 and second row 20-0=20, written as 20.000 11.000
            // 30.000.
            float[,] x = { { 1, 0 }, { 0, -2 } }, y = { { 2, 0 }, { 1, 0 } }, z = { { 3, 0 }, { 0, 5 } };
            string path = PublicResource.DataPath + "grid.txt";
            WriteToFile.WriteToTxt(r, x, y, z, 2, 2, path);
            Assert.Equal(new[] { "19.000 12.000 33.000", "20.000 10.000 30.000", "20.000 11.000 30.000", "22.000 10.000 35.000" },
                File.ReadAllLines(path));
        }

        // 扫描仪在原点，球心 c，可见的半个球面上的点，半径方向 1 mm 的高斯噪声；第一个点是视线上的最近点
        static List<Faro_point_withR> BallPoints(double[] c, double radius, int n, int seed)
        {
            // The seeded Random makes the same points on every run.
            var rnd = new Random(seed);
            double dc = Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2]);
            double[] toScanner = { -c[0] / dc, -c[1] / dc, -c[2] / dc };
            var u = new List<double[]> { toScanner };
            while (u.Count < n)
            {
                double[] v = { rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1 };
                double len = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
                // Rejection sampling keeps vectors inside the unit ball and not near zero, so
                // normalising them gives evenly spread directions. It also keeps only directions
                // with a positive dot product with toScanner, the half of the sphere facing the
                // scanner.
                if (len > 1 || len < 1e-3 || v[0] * toScanner[0] + v[1] * toScanner[1] + v[2] * toScanner[2] <= 0)
                    continue;
                u.Add(new[] { v[0] / len, v[1] / len, v[2] / len });
            }
            return u.Select((d, i) =>
            {
                // The first point gets no noise. The others get a Box–Muller normal with σ = 1 mm.
                // Using 1 - NextDouble keeps Log's argument in (0, 1], since NextDouble can return
                // 0.
                double noise = i == 0 ? 0 : 0.001 * Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
                var p = new Faro_point_withR { X = c[0] + (radius + noise) * d[0], Y = c[1] + (radius + noise) * d[1], Z = c[2] + (radius + noise) * d[2] };
                // R is the point's distance from the scanner at the origin.
                p.R = Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
                return p;
            }).ToList();
        }

        [Theory]
        [InlineData(0.0728, false)]
        [InlineData(0.0499, true)]
        public void SphereFitting_FindsTheCentreWithin2mm(double radius, bool fromSetting)
        {
            TestFolder.Use();
            // BallRidus is set in both rows but is passed to the fit only when fromSetting is
            // true. The other row fits with the 0.0728 m radius used when none is passed.
            PublicResource.Setting.BallRidus = 0.0499;
            double[] c = { 2.0, 3.0, 0.5 };
            var pts = BallPoints(c, radius, 600, 7);
            if (fromSetting)
                GetCenter.GetCircleCenter(pts, PublicResource.Setting.BallRidus);
            else
                GetCenter.GetCircleCenter(pts);
            // RightCenter, RightR and WrongCenterList are static results of the last fit, each
            // read right after GetCircleCenter.
            Assert.Single(GetCenter.RightCenter);
            Assert.Empty(GetCenter.WrongCenterList);
            var f = GetCenter.RightCenter[0];
            Assert.True(Math.Abs(f.X - c[0]) < 0.002 && Math.Abs(f.Y - c[1]) < 0.002 && Math.Abs(f.Z - c[2]) < 0.002, $"{f.X} {f.Y} {f.Z}");
            Assert.InRange(GetCenter.RightR[0], radius - 0.002, radius + 0.002);

            // 空点集拟合失败：不留上一次的球心
            if (fromSetting)
                GetCenter.GetCircleCenter(new List<Faro_point_withR>());
            else
                GetCenter.GetCircleCenter(new List<Faro_point>());
            Assert.Empty(GetCenter.RightCenter);
            Assert.Empty(GetCenter.RightR);
        }

        [Fact]
        public void SphereFitting_PointsOfAnotherBall_EndInWrongCenterList()
        {
            // 半径 0.15 m 的球面点按 0.0728 m 的靶球拟合
            GetCenter.GetCircleCenter(BallPoints(new[] { 2.0, 3.0, 0.5 }, 0.15, 600, 7));
            // A 0.15 m sphere fitted as a 0.0728 m ball yields no accepted centre and exactly one
            // entry in WrongCenterList.
            Assert.Empty(GetCenter.RightCenter);
            Assert.Single(GetCenter.WrongCenterList);
        }

        [Theory]
        [InlineData("DegTo360", -90, 0, "270")]
        [InlineData("DegTo360", 725, 0, "5")]
        [InlineData("DegToDFM", 30.5125, 0, "30 30 45.000")]    // 0.5125° = 30' + 0.0125°·3600 = 30'45"
        [InlineData("DegToDFM", -120.25, 0, "-120 15 0.000")]
        [InlineData("DegToDFM", -0.5, 0, "0 -30 0.000")]
        [InlineData("Arctan", -1, 0, "4.712389")]               // 3π/2
        [InlineData("Arctan", 1, -1, "2.356194")]               // 3π/4
        [InlineData("ToMileageStr", 1234.5678, 3, "K1+234.567")]
        [InlineData("ToMileageStr", 1234.56, 2, "K1+234.56")]
        [InlineData("ToMileageStr", 1005, 3, "K1+005.000")]
        public void SupportMath_Conversions(string fn, double a, double b, string expected)
        {
            // Each function's result is formatted to a string. For ToMileageStr, b is the number
            // of decimals. 1234.5678 with 3 gives 234.567, not 234.568, so the extra digits are
            // cut rather than rounded. DegToDFM puts the sign on the first non-zero part, so -0.5
            // gives 0 -30 0.000. Arctan returns angles in 0 to 2π, as in 3π/2 for (-1, 0).
            string got;
            switch (fn)
            {
                case "DegTo360": got = SupportMath.DegTo360(a).ToString("0.######"); break;
                case "DegToDFM":
                    SupportMath.DegToDFM(a, out int du, out int fen, out double miao);
                    got = du + " " + fen + " " + miao.ToString("0.000"); break;
                case "Arctan": got = SupportMath.Arctan(a, b).ToString("0.000000"); break;
                default: got = SupportMath.ToMileageStr(a, (int)b); break;
            }
            Assert.Equal(expected, got);
        }
    }
}
