using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALLEREN.Module;
using JALLEREN.Tool;
using JALLEREN.WindowPageBLL;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    public class ScannerTests
    {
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
            double[,] rx = { { 1, 0, 0 }, { 0, Math.Cos(Ax), Math.Sin(Ax) }, { 0, -Math.Sin(Ax), Math.Cos(Ax) } };
            double[,] ry = { { Math.Cos(Ay), 0, -Math.Sin(Ay) }, { 0, 1, 0 }, { Math.Sin(Ay), 0, Math.Cos(Ay) } };
            double[,] rz = { { Math.Cos(Az), Math.Sin(Az), 0 }, { -Math.Sin(Az), Math.Cos(Az), 0 }, { 0, 0, 1 } };
            double[] q = Mul(rx, Mul(ry, Mul(rz, p)));
            return new[] { q[0] + Tx, q[1] + Ty, q[2] + Tz };
        }

        static double[] Mul(double[,] m, double[] p)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++)
                r[i] = m[i, 0] * p[0] + m[i, 1] * p[1] + m[i, 2] * p[2];
            return r;
        }

        static ControlPoint Cp(string name, double[] p) => new ControlPoint { name = name, x = p[0], y = p[1], z = p[2] };

        static List<convert_point> Pairs() => Scan.Select(s =>
        {
            double[] t = Move(s);
            return new convert_point { SourceX = s[0], SourceY = s[1], SourceZ = s[2], TargetX = t[0], TargetY = t[1], TargetZ = t[2] };
        }).ToList();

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
            Assert.Equal(control, bll.Cir_Coordes.ToList());
            Assert.Contains("Cir_Coordes", changed);

            var conv = new CoorConverter();
            // 扫描得到的球心：两个球心拟合偏了几毫米
            var scanned = Scan.Select((p, i) => Cp("S" + i, p)).ToList();
            scanned[3] = Cp("S3", new[] { 5.003, 9.998, 1.001 });
            scanned[4] = Cp("S4", new[] { -8.002, 9.003, -2.998 });
            Assert.Equal("successful", conv.CheckCircle2(scanned, bll.Cir_Coordes.ToList(), 0.01, out var lc2));
            AssertRightPairs(lc2);
            Assert.Equal("successful", conv.CheckCircle(out var lc1, scanned.Cast<Point_xyz>().ToList(), control.Cast<Point_xyz>().ToList()));
            AssertRightPairs(lc1);
        }

        [Fact]
        public void Matching_TooFewEqualDistances_Fails()
        {
            // 三个点的距离 5、5、√50≈7.07，与放大 10 倍后的 50、50、70.7 相差都远超 0.1，无一匹配
            var a = new List<ControlPoint> { Cp("a", new double[] { 0, 0, 0 }), Cp("b", new double[] { 3, 4, 0 }), Cp("c", new double[] { -4, 3, 0 }) };
            var b = a.Select(p => Cp(p.name, new[] { p.x * 10, p.y * 10, p.z })).ToList();
            var conv = new CoorConverter();
            Assert.Equal("当前模式下扩大范围相匹配点数为：0 不足无法匹配", conv.CheckCircle(out var lc1, a.Cast<Point_xyz>().ToList(), b.Cast<Point_xyz>().ToList()));
            Assert.Empty(lc1);
            Assert.Equal("匹配点数不足", conv.CheckCircle2(a, b, 0.01, out var lc2));
            Assert.Empty(lc2);
        }

        [Fact]
        public void Transformation_RecoversRotationAndTranslation_AndMapsThePoints()
        {
            var pairs = Pairs();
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
            var many = CoorConverter.LargeAnlge_CulCoordByR(sp, r, fx, fy, fz);
            for (int i = 0; i < pairs.Count; i++)
            {
                var p = pairs[i];
                // 这些方法把第一行（目标 X）放进 Y，第二行（目标 Y）放进 X
                var d = CoorConverter.LargeAnlge_CulCoordByR(sp, r, p.SourceX, p.SourceY, p.SourceZ);
                Assert.Equal(p.TargetX, d.Y, 7);
                Assert.Equal(p.TargetY, d.X, 7);
                Assert.Equal(p.TargetZ, d.Z, 7);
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
            float[,] x = { { 1, 0 }, { 0, -2 } }, y = { { 2, 0 }, { 1, 0 } }, z = { { 3, 0 }, { 0, 5 } };
            string path = PublicResource.DataPath + "grid.txt";
            WriteToFile.WriteToTxt(r, x, y, z, 2, 2, path);
            Assert.Equal(new[] { "19.000 12.000 33.000", "20.000 10.000 30.000", "20.000 11.000 30.000", "22.000 10.000 35.000" },
                File.ReadAllLines(path));
        }

        // 扫描仪在原点，球心 c，可见的半个球面上的点，半径方向 1 mm 的高斯噪声；第一个点是视线上的最近点
        static List<Faro_point_withR> BallPoints(double[] c, double radius, int n, int seed)
        {
            var rnd = new Random(seed);
            double dc = Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2]);
            double[] toScanner = { -c[0] / dc, -c[1] / dc, -c[2] / dc };
            var u = new List<double[]> { toScanner };
            while (u.Count < n)
            {
                double[] v = { rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1 };
                double len = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
                if (len > 1 || len < 1e-3 || v[0] * toScanner[0] + v[1] * toScanner[1] + v[2] * toScanner[2] <= 0)
                    continue;
                u.Add(new[] { v[0] / len, v[1] / len, v[2] / len });
            }
            return u.Select((d, i) =>
            {
                double noise = i == 0 ? 0 : 0.001 * Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
                var p = new Faro_point_withR { X = c[0] + (radius + noise) * d[0], Y = c[1] + (radius + noise) * d[1], Z = c[2] + (radius + noise) * d[2] };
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
            PublicResource.Setting.BallRidus = 0.0499;
            double[] c = { 2.0, 3.0, 0.5 };
            var pts = BallPoints(c, radius, 600, 7);
            if (fromSetting)
                GetCenter.GetCircleCenter(pts, PublicResource.Setting.BallRidus);
            else
                GetCenter.GetCircleCenter(pts);
            Assert.Single(GetCenter.RightCenter);
            Assert.Empty(GetCenter.WrongCenterList);
            var f = GetCenter.RightCenter[0];
            Assert.True(Math.Abs(f.X - c[0]) < 0.002 && Math.Abs(f.Y - c[1]) < 0.002 && Math.Abs(f.Z - c[2]) < 0.002, $"{f.X} {f.Y} {f.Z}");
            Assert.InRange(GetCenter.RightR[0], radius - 0.002, radius + 0.002);
        }

        [Fact]
        public void SphereFitting_PointsOfAnotherBall_EndInWrongCenterList()
        {
            // 半径 0.15 m 的球面点按 0.0728 m 的靶球拟合
            GetCenter.GetCircleCenter(BallPoints(new[] { 2.0, 3.0, 0.5 }, 0.15, 600, 7));
            Assert.Empty(GetCenter.RightCenter);
            Assert.Single(GetCenter.WrongCenterList);
        }

        [Theory]
        [InlineData("DegTo360", -90, 0, "270")]
        [InlineData("DegTo360", 725, 0, "5")]
        [InlineData("DegToDFM", 30.5125, 0, "30 30 45.000")]    // 0.5125° = 30' + 0.0125°·3600 = 30'45"
        [InlineData("DegToDFM", -120.25, 0, "-120 15 0.000")]
        [InlineData("Arctan", -1, 0, "4.712389")]               // 3π/2
        [InlineData("Arctan", 1, -1, "2.356194")]               // 3π/4
        [InlineData("ToMileageStr", 1234.5678, 3, "K1+234.567")]
        public void SupportMath_Conversions(string fn, double a, double b, string expected)
        {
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
