/*
 * Checks the tunnel over- and under-break analysis against a survey whose answers are known in
 * advance. The design section is two 1.5 m walls and a radius-5 arch. The centre line is 100 m
 * straight north followed by a right arc of R 500, on a 2 % grade. Helpers place points at chosen
 * section coordinates with Get_NEZ, send them through Cal_CQ and through a .cqw file, and then
 * feed the result to the section reports, the volume table, the unfolded-map search and
 * comparison, and the picture writers. The hole tests build a cell grid directly in ReadFile's
 * static fields. Tests set PublicResource and ReadFile statics themselves before calling code that
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using JALLEREN.Module;
using JALLEREN.Tool;
using Math_House;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    public class AnalysisTests
    {
        // ---------- 中线、断面与测量数据 ----------

        /// <summary>
        /// 中线：K1000 自 (5000, 3000) 向北（方位角 0）的直线 100 m，接 K1100 起右偏 R = 500 的圆曲线 100 m；
        /// 纵断面 (1000, 100) → (1300, 106)，坡度 2%。断面：左墙 (-5,0)→(-5,1.5)，拱 R = 5（圆心 (0,1.5)）到 (5,1.5)，右墙 (5,1.5)→(5,0)，
        /// 轮廓长 L = 3 + 5π = 18.708，设计面积 10·1.5 + π·25/2 = 54.270，形心 y = (15·0.75 + 39.270·(1.5 + 20/3π))/54.270 = 2.8283。
        /// </summary>
        static OU_Calculate Ou(double start = 1000)
        {
            // The elements run in the same order Contour walks: the left wall upward, the arch
            // over the crown from (-5,1.5) to (5,1.5), then the right wall down. So s = 0 is the
            // left foot and s = L is the right foot.
            var su = new Section_Unit
            {
                Sec_elementes = new List<Section_element>
                {
                    new Section_element { Start_x = -5, Start_y = 0, End_x = -5, End_y = 1.5 },
                    new Section_element { kind = Kind_se.cicur, Start_x = -5, Start_y = 1.5, End_x = 5, End_y = 1.5, R = 5 },
                    new Section_element { Start_x = 5, Start_y = 1.5, End_x = 5, End_y = 0 },
                }
            };
            // Ds is derived from the finished element list. The report tests expect the design
            // area 54.270 and perimeter L from it.
            su.Ds = DesignSection.Authorize_Ds(su.Sec_elementes);
            // The arc starts 100 m north of the line's start at (5100, 3000) with azimuth 0. The
            // profile rises 6 m over 300 m, which is the 2 % grade. Passing a different start
            // shifts only the mileages, which lets one test run at 131 km.
            return new OU_Calculate
            {
                SU = su,
                PCE = ParameterAdjust.Plane_ce_generate(new List<Plane_ce>
                {
                    new Plane_ce { Kind = Kind_pc.L, Mileage = start, X = 5000, Y = 3000, Azimuthan = 0 },
                    new Plane_ce { Kind = Kind_pc.C, Mileage = start + 100, X = 5100, Y = 3000, Azimuthan = 0, R1 = 500, R2 = 500, l_r = 1, Ls = 100 },
                }),
                VCE = ParameterAdjust.Vertical_ce_generate(new List<Vertical_ce> { new Vertical_ce { Mileage = start, h = 100 }, new Vertical_ce { Mileage = start + 300, h = 106 } }),
            };
        }

        /// <summary>
        /// L = 1.5 + 5π + 1.5 = 18.708. It is the outline length from the left foot to the right
        /// foot.
        /// </summary>
        static readonly double L = 3 + 5 * Math.PI;

        /// <summary>扫描点：里程 m、断面坐标 (xs, ys) 处的大地坐标</summary>
        static Tunnel_point Cq(OU_Calculate ou, double m, double xs, double ys, double[] limit = null)
        {
            // Mileage and section offsets (xs across, ys up) become N, E and Z on the alignment
            // and profile, so each test knows the point's true section position.
            Curve_element_calculation.Get_NEZ(ou.PCE, ou.VCE, m, xs, ys, out double x, out double y, out double z);
            var p = new Faro_point { X = x, Y = y, Z = z };
            // Cal_CQ takes the mileage and three indices by ref. Each point starts them at zero,
            // so no result carries over from an earlier point.
            double mm = 0;
            int i1 = 0, i2 = 0, i3 = 0;
            // The overload that takes a limit restricts the result to the mileage range
            // limit[0]..limit[1]. The second theory shows points outside that range come back
            // empty.
            return limit == null ? ou.Cal_CQ(p, ref mm, ref i1, ref i2, ref i3) : ou.Cal_CQ(p, limit, ref mm, ref i1, ref i2, ref i3);
        }

        /// <summary>轮廓上沿长 s 处向外偏 d 的点</summary>
        static void Contour(double s, double d, out double x, out double y)
        {
            // The arch angle a runs from π at s = 1.5 down to 0 at s = 1.5 + 5π. For example, s =
            // 1.5 + 2.5π gives a = π/2, the crown (0, 6.5 + d). On the right wall y = L − s, which
            // falls to 0 at s = L.
            if (s <= 1.5) { x = -5 - d; y = s; }
            else if (s <= 1.5 + 5 * Math.PI) { double a = Math.PI - (s - 1.5) / 5; x = (5 + d) * Math.Cos(a); y = 1.5 + (5 + d) * Math.Sin(a); }
            else { x = 5 + d; y = L - s; }
        }

        /// <summary>
        /// 一次测量：每个 (里程, 外偏 d, 点数 n) 断面取 s = 0, 0.1, …, 18.7 与 L 处的点（n = 189 为整圈），
        /// 经 Cal_CQ 算出后用 WriteCQW 写成 .cqw，再由 ReadCQW 读回
        /// </summary>
        static NTunnel_point Survey(OU_Calculate ou, string path, params double[][] sections)
        {
            var l = new List<Tunnel_point>();
            foreach (var sec in sections)
                for (int k = 0; k < sec[2]; k++)
                {
                    // With 189 points, k = 188 would give s = 18.8. That is clamped to L, so the
                    // last point sits exactly on the right foot.
                    Contour(Math.Min(0.1 * k, L), sec[1], out double x, out double y);
                    l.Add(Cq(ou, sec[0], x, y));
                }
            // The .cqw file holds section coordinates, xe and ds as float and mileage as double.
            // The tests therefore see the same rounding a real import would.
            WriteToFile.WriteCQW(path, l.Count, l.Select(t => (float)t.Xs).ToArray(), l.Select(t => (float)t.Ys).ToArray(), l.Select(t => (float)t.xe).ToArray(),
                l.Select(t => t.Mileage).ToArray(), l.Select(t => (float)t.ds).ToArray());
            ReadFile.ReadCQW(path, out int num, out float[] xs, out float[] ys, out float[] xe, out double[] mileage, out float[] ds);
            // The record is built from the arrays read back from the file, not from the in-memory
            // points.
            return new NTunnel_point { Num = num, Xs = xs, Ys = ys, xe = xe, Mileage = mileage, ds = ds };
        }

        /// <summary>
        /// The map extents come from the data itself: xe along the width and mileage along the
        /// height.
        /// </summary>
        static Data_Message Message(NTunnel_point t)
        {
            return new Data_Message
            {
                lp_num = t.Num, lp_M = t.Mileage, lp_Xs = t.Xs, lp_Ys = t.Ys, lp_Xe = t.xe, lp_Ds = t.ds,
                xmin_all = t.xe.Min(), xmax_all = t.xe.Max(), ymin_all = t.Mileage.Min(), ymax_all = t.Mileage.Max(),
            };
        }

        /// <summary>1000–1004 各 189 点，外偏 0.1（1002 为 0.2）；1005 只有 6 点</summary>
        static readonly double[][] Sections =
        {
            new double[] { 1000, 0.1, 189 }, new double[] { 1001, 0.1, 189 }, new double[] { 1002, 0.2, 189 },
            new double[] { 1003, 0.1, 189 }, new double[] { 1004, 0.1, 189 }, new double[] { 1005, 0.1, 6 },
        };

        /// <summary>外偏 d 时 y ≥ 0 的实测面积 (10 + 2d)·1.5 + π(5 + d)²/2（点间 0.1 m 的弦少算 157·(5+d)²·(0.02³/6)/2 ≈ 0.003）</summary>
        static double AreaReal(double d) => (10 + 2 * d) * 1.5 + Math.PI * (5 + d) * (5 + d) / 2;

        // ---------- 逐点超欠挖 ----------

        [Theory]
        [InlineData(1050, 2.575, 5.960004, 0.15, 11.971976)]  // 直线段，拱上 60° 处外 0.15：xe = 1.5 + 5·(π − π/3)
        [InlineData(1150, -4.9, 1.0, -0.10, 1.0)]              // 圆曲线段，左墙内 0.1
        [InlineData(1180, 5.15, 0.5, 0.15, 18.207963)]         // 圆曲线段，右墙外 0.15：xe = 1.5 + 5π + 1
        public void Cal_CQ_GivesMileageSectionCoordinatesAndSignedDistance(double m, double xs, double ys, double ds, double xe)
        {
            // First case: xs = 5.15·cos60° and ys = 1.5 + 5.15·sin60° put the point 0.15 outside
            // the arch. Second case: −4.9 is 0.1 inside the left wall, so ds is −0.1 and xe equals
            // the height 1.0 on the wall.
            var ou = Ou();
            // Both the plain call and the one limited to 1000..1200 must give the same answer.
            foreach (var t in new[] { Cq(ou, m, xs, ys), Cq(ou, m, xs, ys, new double[] { 1000, 1200 }) })
            {
                Assert.Equal(m, t.Mileage, 3);
                Assert.Equal(xs, t.Xs, 4);
                Assert.Equal(ys, t.Ys, 4);
                // ds is signed: positive outside the outline, negative inside.
                Assert.Equal(ds, t.ds, 4);
                Assert.Equal(xe, t.xe, 4);
            }
            // 里程大于 131 km 时仍精确到毫米
            Assert.Equal(m + 130000.1, Cq(Ou(131000), m + 130000.1, xs, ys).Mileage, 3);
        }

        [Theory]
        [InlineData(1150, 2.0, 1000, 1120)]   // 里程在 M_limit 之外（点 (2, 6) 本身在拱内 5 − √(4 + 4.5²) = 0.076）
        [InlineData(990, 2.0, 900, 1300)]     // 在中线起点之前
        [InlineData(1210, 2.0, 900, 1300)]    // 在中线终点之后
        [InlineData(1050, 7.0, 900, 1300)]    // (7, 6) 超挖 √(49 + 4.5²) − 5 = 3.32 > OMax = 1
        public void Cal_CQ_GivesAnEmptyPoint_OutsideTheLimits_OffTheAlignment_OrBeyondOMax(double m, double xs, double m1, double m2)
        {
            // Every case uses ys = 6, where x = 2 lies 0.076 inside the arch and x = 7 lies 3.32
            // outside it.
            var t = Cq(Ou(), m, xs, 6, new[] { m1, m2 });
            // An empty point is one whose mileage, section coordinates and distance are all zero.
            Assert.Equal(new double[] { 0, 0, 0, 0 }, new[] { t.Mileage, t.Xs, t.Ys, t.ds });
        }

        // ---------- 断面报告与方量表 ----------

        [Fact]
        public void Cal_Quantity_GivesOneReportAndPicturePerSection_AndNamesTheSparseOne()
        {
            string root = TestFolder.Use();
            var ou = Ou();
            var nt = Survey(ou, Path.Combine(root, "a.cqw"), Sections);
            // Section pictures go into this folder. The expected file name is built from it below.
            ou.SavePath = Path.Combine(root, "断面图");
            var head = new SectionReport { Project = "一号隧道", Road = "主线", ProMessage = "上台阶", DoPerson = "张三", DoCompany = "示例测绘公司", DoDate = "2026-12-10", DoMessage = "无" };
            // The run covers 1000 to 1005 in steps of 1. The section at 1005 has only six points.
            ou.Cal_Quantity(nt, head, 1000, 1005, 1, -0.01);

            // 1005 gets no report. Each mileage in strMessage follows a space, which is why the
            // search string has a leading blank.
            Assert.Equal(new double[] { 1000, 1001, 1002, 1003, 1004 }, ou.SPS.Select(r => r.Mileage));
            Assert.Contains(" 1005", ou.strMessage);
            Assert.DoesNotContain("1004", ou.strMessage);
            foreach (var r in ou.SPS)
            {
                double d = r.Mileage == 1002 ? 0.2 : 0.1;
                // The header fields are copied unchanged into every report.
                Assert.Equal(new[] { "一号隧道", "主线", "上台阶", "张三", "示例测绘公司", "2026-12-10", "无" }, new[] { r.Project, r.Road, r.ProMessage, r.DoPerson, r.DoCompany, r.DoDate, r.DoMessage });
                Assert.Equal(54.270, r.Area_Design, 3);
                // The 0.005 tolerance covers the chords between points 0.1 m apart, which cut
                // about 0.003 off the true area. For example, d = 0.1 gives 10.2·1.5 + π·5.1²/2 =
                // 56.156.
                Assert.Equal(AreaReal(d), r.Area_Real, 0.005);              // 0.1 → 56.156，0.2 → 58.074
                Assert.Equal(AreaReal(d) - 54.270, r.Area_More, 0.005);
                Assert.Equal(0, r.Area_Less, 3);
                Assert.Equal(L, r.Perimeter_Design, 3);                     // 18.708
                // The measured perimeter is the two 1.5 m walls plus the half circle of radius 5 +
                // d. For d = 0.1 that is 3 + 5.1π = 19.022.
                Assert.Equal(3 + Math.PI * (5 + d), r.Perimeter_Real, 0.005); // 0.1 → 19.022
                // Every point of a section sits the same d outside, so the mean and the maximum
                // over-break both equal d and there is no under-break.
                Assert.Equal(d, r.CQ_mean, 4);
                Assert.Equal(d, r.C_max, 4);
                Assert.Equal(0, r.Q_max);
                // The picture path is the folder, "//里程：", the mileage and ".tiff".
                Assert.Equal(Path.Combine(root, "断面图") + "//里程：" + r.Mileage + ".tiff", r.SavePhotoPath);
                using (var b = new Bitmap(r.SavePhotoPath))
                    Assert.True(b.Width > 600 && b.Height > 300);
            }

            // 步长 0.2：五步之后正好到 1001，末断面不因累加误差丢掉
            ou.Cal_Quantity(nt, head, 1000, 1001, 0.2, -0.01);
            // The sum 1000 + 0.2 + … in floating point must still reach the end section 1001. The
            // steps in between have no points and give no report.
            Assert.Equal(new double[] { 1000, 1001 }, ou.SPS.Select(r => r.Mileage));
        }

        [Fact]
        public void Cal_SecOU_GivesTheVolumeTable_ByTheTrapezoidRule_WithATotalRow()
        {
            string root = TestFolder.Use();
            var ou = Ou();
            var nt = Survey(ou, Path.Combine(root, "a.cqw"), Sections);
            ou.Cal_SecOU(nt, 1000, 1004, 1, -0.01);
            // There are five section rows, then a total row, across nine columns.
            var t = ou.table;
            Assert.Equal(6, t.GetLength(0));
            Assert.Equal(9, t.GetLength(1));
            // c is the design area 54.270 rounded to four places.
            double s1 = AreaReal(0.1), s2 = AreaReal(0.2), c = 54.2699;   // 56.156、58.074
            var rows = new[]
            {
                // 里程, S, 设计, 超挖, 欠挖, 长度, 体积 (S前+S)/2·1, 超挖体积
                new double[] { 1000, s1, c, s1 - c, 0 },
                new double[] { 1001, s1, c, s1 - c, 0, 1, s1, s1 - c },
                new double[] { 1002, s2, c, s2 - c, 0, 1, (s1 + s2) / 2, (s1 + s2) / 2 - c },
                new double[] { 1003, s1, c, s1 - c, 0, 1, (s1 + s2) / 2, (s1 + s2) / 2 - c },
                new double[] { 1004, s1, c, s1 - c, 0, 1, s1, s1 - c },
            };
            for (int k = 0; k < 5; k++)
                for (int j = 0; j < 9; j++)
                {
                    // The first row has no length or volume because no section comes before it.
                    // Cells past the listed values, up to column 7, stay null.
                    if (j < rows[k].Length)
                        Assert.Equal(rows[k][j], double.Parse(t[k, j]), 0.006);
                    else if (j < 8)
                        Assert.Null(t[k, j]);
                }
            // Column 8 for 1001 must read 0.000. Any minus sign is trimmed before the comparison.
            Assert.Equal("0.000", t[1, 8].TrimStart('-'));
            Assert.Equal("合计", t[5, 0]);
            // The total length is 4. The total volume is s1 + (s1+s2)/2 + (s1+s2)/2 + s1 = 2·s1 +
            // (s1+s2). The over-break volume subtracts c for each metre: 2(s1−c) + (s1+s2) − 2c.
            var total = new[] { 4 * s1 + s2, 5 * c, 4 * s1 + s2 - 5 * c, 0, 4, 2 * s1 + (s1 + s2), 2 * (s1 - c) + (s1 + s2) - 2 * c };
            // The looser tolerance of 0.02 allows for rounding that builds up in the sums.
            for (int j = 1; j < 8; j++)
                Assert.Equal(total[j - 1], double.Parse(t[5, j]), 0.02);

            ou.Cal_SecOU(nt, 1004, 1006, 1, -0.01);   // 1005 只有 6 点，1006 没有点
            // Both failures are listed: 1005 has too few points and 1006 has none.
            Assert.Equal("获取断面失败里程： 1005 1006", ou.strMessage);

            // With a step of 0.5, the row for 1000.5 fails. The test reads 1001 in row 2 and the
            // totals in row 3.
            ou.Cal_SecOU(nt, 1000, 1001, 0.5, -0.01);   // 1000.5 没有点：1001 的长度与体积自 1000 算起
            Assert.Equal("获取断面失败里程： 1000.5", ou.strMessage);
            // The length and volume of 1001 count back to 1000, the last section found: length 1
            // and volume (s1 + s1)/2·1 = s1.
            Assert.Equal(1, double.Parse(ou.table[2, 5]), 3);
            Assert.Equal(s1, double.Parse(ou.table[2, 6]), 0.006);
            Assert.Equal(1, double.Parse(ou.table[3, 5]), 3);
        }

        // ---------- 展开图查询与两次测量对比 ----------

        [Fact]
        public void MapQuickSearch_GivesAStoredPointsCoordinatesAndValues_AndSearchesAroundAnEmptyCell()
        {
            string root = TestFolder.Use();
            var ou = Ou();
            var nt = Survey(ou, Path.Combine(root, "a.cqw"), Sections);
            // The map search reads the survey and the centre line from PublicResource. Both must
            // be set before AnTuSuoJi_UpdateInResult builds its grid.
            PublicResource.task_Result.DataMessage = Message(nt);
            PublicResource.project_now.centerLine_Now = new CenterLine_Unit { P_cef = ou.PCE, V_cef = ou.VCE };
            var map = new MapQuickSearch();
            map.AnTuSuoJi_UpdateInResult();

            // K1001、s = 5.0 的点：拱上方位 π − 0.7，(xs, ys) = (−5.1·cos0.7, 1.5 + 5.1·sin0.7) = (−3.9007, 4.7855)；
            // 直线段向北：N = 5000 + 1，E = 3000 + xs，Z = 100 + 0.02·1 + ys
            int i = 189 + 50;
            // Index 189 + 50 is the point at s = 5.0 in the second section, K1001. It is looked up
            // by its unfolded position: xe across, mileage along.
            Assert.True(map.GetPicXYZ(nt.xe[i], nt.Mileage[i], out double n, out double e, out double z, out int ax, out int ay));
            // Each coordinate is compared within 0.002, which absorbs the float storage in the
            // .cqw file.
            Assert.Equal(new[] { 5001, 2996.0993, 104.8055 }, new[] { n, e, z }, new Tol(0.002));
            // The cell indices returned above look up the stored ds and mileage directly.
            Assert.Equal(0.1, map.GetDs(ax, ay), 3);
            Assert.Equal(1001, map.GetM(ax, ay), 0.002);
            // GetValue reads the same ds by field name at the point's map coordinates.
            Assert.Equal(0.1, map.GetValue("Ds", nt.xe[i], nt.Mileage[i]), 3);

            // 右边一格（0.005 m）是空的：绕圈找到同一个点
            Assert.True(map.GetPicXYZ(nt.xe[i] + 0.005, nt.Mileage[i], out double n2, out double e2, out double z2, out int ax2, out int ay2));
            // A cell is 0.005 m, so 200 cells make a metre. One cell to the right is empty, and
            // the search lands on the same cell and coordinates.
            Assert.Equal(new[] { ax, ay }, new[] { ax2, ay2 });
            Assert.Equal(new[] { n, e, z }, new[] { n2, e2, z2 });
            // 两断面之间（K1000.5，离最近的点 100 格）找不到
            Assert.False(map.GetPicXYZ(nt.xe[i], 1000.5, out n2, out e2, out z2, out ax2, out ay2));
        }

        [Fact]
        public void AnTuSuoJi_Ini_PaintsTheDifferenceWhereBothSurveysMeasured_AndSecCompare_PairsThem()
        {
            string root = TestFolder.Use();
            // LCP_Ini fills the colour map that both the difference picture and the second
            // survey's colours use.
            PublicResource.LCP_Ini();
            var ou = Ou();
            var d1 = Message(Survey(ou, Path.Combine(root, "a.cqw"), Sections));
            // The second survey lies 0.05 inside the outline at 1000–1002 only. Only those
            // mileages have data in both surveys.
            var d2 = Message(Survey(ou, Path.Combine(root, "b.cqw"), new double[] { 1000, -0.05, 189 }, new double[] { 1001, -0.05, 189 }, new double[] { 1002, -0.05, 189 }));
            string path = Path.Combine(root, "cmp.png");
            var map = new MapQuickSearch();
            map.AnTuSuoJi_Ini(d1, d2, 1000, 1004, path, PublicResource.LCP);

            // 宽 0 … ceil(18.708·200) = 3742 格，里程 1000·200 … 1004·200；图再多一行一列
            var r = PublicResource.task_now1.DataMessage;
            // The extents are stored on task_now1. xmax is 18.71, the outline length rounded to
            // the cell grid.
            Assert.Equal(new[] { 0, 18.71, 1000, 1004 }, new[] { r.xmin, r.xmax, r.ymin, r.ymax });
            int white = Rgb(255, 255, 255);
            using (var b = new Bitmap(path))
            {
                // 3742 cells give 0..3742, which is 3743 columns, plus one more. 800 steps of
                // mileage give 801 rows, plus one.
                Assert.Equal(new[] { 3744, 802 }, new[] { b.Width, b.Height });
                // s = 5.0 的点在 x = 1000：K1001 差 0.1 − (−0.05) = 0.15 → [0.125, 0.225)，K1002 差 0.2 + 0.05 = 0.25 → [0.225, 1)
                Assert.Equal(Rgb(100, 198, 208), b.GetPixel(1000, 200).ToArgb());
                // Pixel rows are (mileage − 1000)·200, so K1002 is row 400.
                Assert.Equal(Rgb(48, 138, 203), b.GetPixel(1000, 400).ToArgb());
                Assert.Equal(white, b.GetPixel(1000, 600).ToArgb());   // K1003 只有第一次测量
                Assert.Equal(white, b.GetPixel(1000, 100).ToArgb());   // K1000.5 两次都没有
            }

            // SecCompare collects both surveys' points at 1001 and pairs them against the design
            // section's centroid.
            map.SecCompare(1001, ou.SU, out var lpp, out var lpp_all);
            Assert.Equal(2 * 189, lpp_all.Count);
            // 每隔 20 格（0.1 m）成对：s = 0.1k 的 188 点在 20k 格上，s = L 的点在 3742 格上不取
            Assert.Equal(188, lpp.Count);
            // s = 0：(−5.1, 0) 与 (−4.95, 0)，到形心 (0, 2.8282) 的距离差 √(5.1² + 2.8282²) − √(4.95² + 2.8282²) = 5.8317 − 5.7010
            var p = lpp[0];
            // For the first pair, the difference in distance to the centroid is 5.8317 − 5.7010 =
            // 0.1307.
            Assert.Equal(new[] { -5.1, 0, -4.95, 0, 0.1307 }, new[] { p.X1, p.Y1, p.X2, p.Y2, p.ds }, new Tol(0.002));
        }

        /// <summary>
        /// Compares doubles within a fixed tolerance. The hash is the same for every value, so it
        /// never separates values that Equals would match.
        /// </summary>
        class Tol : IEqualityComparer<double>
        {
            readonly double t;
            public Tol(double t) { this.t = t; }
            public bool Equals(double a, double b) => Math.Abs(a - b) <= t;
            public int GetHashCode(double a) => 0;
        }

        // ---------- 孔洞查找 ----------

        /// <summary>
        /// 网格 40×80（w×h），每格两个点，LD[j] = {w, h, ds}。墙面 ds = -0.05（GetKong2_new 把 rmean 置 0，ds &lt; 0 的格不计数），
        /// 在 w = 13 起、h = 10, 22, 34, 46, 58 起各有一块 P×P 的凸起（ds = +0.05）：
        /// 块的首格 h 向梯度 (0.05 + 0.05)·400 = 40 &gt; 0.6，10×10 窗内计数 cellCount = P²（16、25 各走一支 ≥12、≥25，都 &lt; 80；3×3 的 9 &lt; 12 不算），
        /// 块中心同一 w（x 差 0 &lt; 10，成一列“洞路”），h 向间隔 12（隔一个差 24 ≥ 20，不算相邻）。
        /// </summary>
        static void KongGrid(int P)
        {
            int W = 40, H = 80;
            // ReadFile's statics hold the grid that GetKong2_new reads. They must all be replaced
            // together before each call.
            ReadFile.h_wide = H;
            ReadFile.ListID = new List<int>[W, H];
            ReadFile.LD = new List<double[]>();
            for (int w = 0; w < W; w++)
                for (int h = 0; h < H; h++)
                {
                    // A cell is raised when it falls inside the P×P square at w = 13 and at one of
                    // the five starting rows.
                    bool raised = P > 0 && w >= 13 && w < 13 + P && new[] { 10, 22, 34, 46, 58 }.Any(h0 => h >= h0 && h < h0 + P);
                    ReadFile.ListID[w, h] = new List<int>();
                    for (int k = 0; k < 2; k++)
                    {
                        // The index is recorded before the point is added, so it equals the
                        // point's position in LD.
                        ReadFile.ListID[w, h].Add(ReadFile.LD.Count);
                        ReadFile.LD.Add(new double[] { w, h, raised ? 0.05 : -0.05 });
                    }
                }
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(3, 0)]
        [InlineData(4, 5)]
        [InlineData(5, 5)]
        public void GetKong2_new_FindsOneGroupPerRaisedPatch_AndNoneOnAFlatWall(int P, int groups)
        {
            KongGrid(P);
            // Each group returned holds the points of one found patch. The tests identify a group
            // by its raised cells.
            ReadFile.GetKong2_new(out var llt, 35, 3, 0.3);
            Assert.Equal(groups, llt.Count);
            for (int g = 0; g < llt.Count; g++)
            {
                // 组内凸起点 = 第 g 块的 P×P 格，每格 2 点
                var raised = llt[g].Where(t => t.ds > 0).Select(t => (int)t.Xs * 100 + (int)t.Ys).Distinct().OrderBy(v => v).ToList();
                // Patch g starts at h = 10 + 12·g. That matches the order of the groups, with no
                // gaps.
                var expect = (from w in Enumerable.Range(13, P) from h in Enumerable.Range(10 + 12 * g, P) select w * 100 + h).OrderBy(v => v).ToList();
                Assert.Equal(expect, raised);
                Assert.Equal(2 * P * P, llt[g].Count(t => t.ds > 0));
            }
        }

        [Fact]
        public void GetKong2_new_APatchAtTheGridsEnd_DoesNotRunOffTheGrid()
        {
            // h = 69–78 各行自 w = 13 起凸起 10,10,10,10,10,10,6,6,3,3 格（共 78 格）：以 √78 → 8 格为半径取点会到 h = 80
            KongGrid(0);
            // The row widths add up to 78 cells. A radius taken from √78 ≈ 8 cells reaches past
            // the last row, h = 79.
            int[] rows = { 10, 10, 10, 10, 10, 10, 6, 6, 3, 3 };
            for (int i = 0; i < rows.Length; i++)
                for (int w = 13; w < 13 + rows[i]; w++)
                    foreach (int j in ReadFile.ListID[w, 69 + i])
                        ReadFile.LD[j][2] = 0.05;
            ReadFile.GetKong2_new(out var llt, 35, 3, 0.3);
            // All 78 raised cells, two points each, must land in one group without reading outside
            // the 40×80 grid.
            Assert.Equal(2 * 78, Assert.Single(llt).Count(t => t.ds > 0));
        }

        // ---------- 图片 ----------

        static int Rgb(int r, int g, int b) => Color.FromArgb(r, g, b).ToArgb();

        [Fact]
        public void GetPic_WritesTheGreyPicture_ScaledTo36By15Steps_OrAsItIs()
        {
            string root = TestFolder.Use();
            // 18×15 灰度图（行 = 高）：左半 0、右半 200
            var c = new byte[15, 18];
            // The array is indexed [row, column]. The left nine columns are 0 and the right ones
            // are 200 plus the row number, so each row can be told apart.
            for (int r = 0; r < 15; r++)
                for (int k = 0; k < 18; k++)
                    c[r, k] = (byte)(k < 9 ? 0 : 200 + r);
            var gp = new GetPhoto();
            string p1 = Path.Combine(root, "g1.png"), p2 = Path.Combine(root, "g2.bmp");
            // The call that returns scales writes the picture scaled to 36×15. The call without
            // them writes the 18 columns as they are.
            gp.GetPic(c, 18, 15, p1, out double xs, out double ys);
            gp.GetPic(c, 18, 15, p2);

            // step = max(18/36, 15/15) = 1 → 36×15，xScale = 36/18 = 2，yScale = 1
            Assert.Equal(2, xs);
            Assert.Equal(1, ys);
            using (var b = new Bitmap(p1))
            {
                Assert.Equal(new[] { 36, 15 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(0, 0, 0), b.GetPixel(0, 7).ToArgb());
                // Row 7 of the right half holds 207, so the pixel's grey is 207 in each channel.
                Assert.Equal(Rgb(207, 207, 207), b.GetPixel(35, 7).ToArgb());
            }
            using (var b = new Bitmap(p2))
            {
                Assert.Equal(new[] { 18, 15 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(0, 0, 0), b.GetPixel(8, 3).ToArgb());
                // The unscaled picture keeps the split between columns 8 and 9. Row 3 holds 203.
                Assert.Equal(Rgb(203, 203, 203), b.GetPixel(9, 3).ToArgb());
            }
        }

        [Fact]
        public void GetCQPic_ColoursEachPointByTheSettingsColourMap_AndLeavesOutOfRangeValuesWhite()
        {
            string root = TestFolder.Use();
            PublicResource.LCP_Ini();
            // GetCQPic takes its colours from the settings, so the colour map is set there first.
            PublicResource.Setting.OU_ColorMap = PublicResource.LCP;
            // 范围 x 0..2、里程 100..101，放大 10 → 21×11；点 (0.5,100.2) 0.1、(1,100.5) 0（右界不含）、(1.5,100.8) 5（超出 ωMax）、(2,101) -2
            string path = Path.Combine(root, "cq.png");
            new GetPhoto().GetCQPic(path, new float[] { 0.5f, 1f, 1.5f, 2f }, new double[] { 100.2, 100.5, 100.8, 101 }, new float[] { 0.1f, 0f, 5f, -2f },
                new float[] { 0, 100, 2, 101, 4 }, -3, 3, 10);
            using (var b = new Bitmap(path))
            {
                // Size is (2 − 0)·10 + 1 by (101 − 100)·10 + 1. Each point lands at ((x − 0)·10,
                // (mileage − 100)·10).
                Assert.Equal(new[] { 21, 11 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(175, 210, 99), b.GetPixel(5, 2).ToArgb());   // [0.075, 0.125)
                Assert.Equal(Rgb(46, 139, 87), b.GetPixel(10, 5).ToArgb());   // [0, 0.05)
                // The value 5 is beyond the map's range, so its pixel stays white, like every
                // pixel with no point.
                Assert.Equal(Rgb(255, 255, 255), b.GetPixel(15, 8).ToArgb());
                Assert.Equal(Rgb(128, 28, 33), b.GetPixel(20, 10).ToArgb());  // (-∞, -1)
                Assert.Equal(Rgb(255, 255, 255), b.GetPixel(0, 0).ToArgb());
            }
        }

        [Theory]
        [InlineData(0.1f, 175, 210, 99)]    // ≤ 0.125 → [0.075, 0.125)
        [InlineData(0.125f, 175, 210, 99)]  // 等于左界 0.125 → 仍是前一段
        [InlineData(0f, 255, 255, 71)]      // ≤ 0 → [-0.025, 0)
        [InlineData(3f, 28, 46, 97)]        // 超过最后的左界 2.7 → 最后一段
        [InlineData(-5f, 128, 28, 33)]
        [InlineData(999f, 255, 255, 255)]   // 999 = 无对比数据，留白
        public void GetComparePic_ColoursByTheBandWhoseNextLeftLimitIsNotBelowTheValue(float ds, int r, int g, int b)
        {
            string root = TestFolder.Use();
            PublicResource.LCP_Ini();
            // 999 marks a cell with no comparison data. Only cell (2, 1) carries a value.
            var d = new float[3, 2];
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    d[x, y] = 999;
            d[2, 1] = ds;
            string path = Path.Combine(root, "cmp.png");
            new GetPhoto().GetComparePic(path, 3, 2, d, PublicResource.LCP);
            using (var bmp = new Bitmap(path))
            {
                // The picture is one column and one row larger than the array.
                Assert.Equal(new[] { 4, 3 }, new[] { bmp.Width, bmp.Height });
                Assert.Equal(Rgb(r, g, b), bmp.GetPixel(2, 1).ToArgb());
                Assert.Equal(Rgb(255, 255, 255), bmp.GetPixel(1, 1).ToArgb());
            }
        }

        // ---------- 断面图 ----------

        [Fact]
        public void GetSection_ForAll_DrawsTheOutlineWithYUp_AndSavesATiffInANewFolder()
        {
            string root = TestFolder.Use();
            // 半圆拱 R=5（Start (-5,0) → End (5,0)，未给圆心/角度）与底边
            var design = new List<Section_element>
            {
                new Section_element { kind = Kind_se.cicur, Start_x = -5, Start_y = 0, End_x = 5, End_y = 0, R = 5 },
                new Section_element { Start_x = 5, Start_y = 0, End_x = -5, End_y = 0 },
            };
            // The measured point (1, 5.2) lies 0.3 above the design point (1, 4.9).
            var pts = new List<Point_Pair> { new Point_Pair { X1 = 1, Y1 = 5.2, X2 = 1, Y2 = 4.9, ds = 0.3 } };
            string path = Path.Combine(root, "pic", "sec", "K1+0.tiff");
            new DrawPhoto().GetSection_ForAll(pts, pts, design, path, "K1+0");

            using (var bmp = new Bitmap(path))
            {
                // 范围 x -5..5、y 0..5.2：scale = 600/10 = 60 px/m，图宽 600+80 = 680，高 312+80+40 = 432
                Assert.Equal(680, bmp.Width);
                Assert.Equal(432, bmp.Height);
                // The x pixel is 40 + (x + 5)·60. The y pixel is 80 + (5.2 − y)·60, so larger y
                // draws higher in the picture.
                Func<double, double, Color> at = (x, y) => bmp.GetPixel((int)Math.Round(40 + (x + 5) * 60), (int)Math.Round(80 + (5.2 - y) * 60));
                Assert.True(at(0, 5).GetBrightness() < 0.3);                  // 拱顶（在图上方）
                Assert.True(at(-5 * Math.Cos(1), 5 * Math.Sin(1)).GetBrightness() < 0.3); // 拱上一点
                Assert.True(at(2, 0).GetBrightness() < 0.3);                  // 底边（在图下方）
                Assert.Equal(Color.White.ToArgb(), at(0, 2.5).ToArgb());      // 断面内部是空白
                Assert.True(at(1, 5.2).G > 100 && at(1, 5.2).R < 50);         // 实测点为绿色
                // The midpoint (1, 5.05) of the pair lies on the red line between the measured and
                // the design point.
                Assert.Equal(Color.Red.ToArgb(), at(1, 5.05).ToArgb());       // 超挖连线为红色
            }
        }
    }
}
