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
        // ---------- 孔洞查找 ----------

        /// <summary>
        /// 网格 40×80（w×h），每格两个点，LD[j] = {w, h, ds}。墙面 ds = -0.05（GetKong2_new 把 rmean 置 0，ds &lt; 0 的格不计数），
        /// 在 w = 13 起、h = 10, 22, 34, 46, 58 起各有一块 P×P 的凸起（ds = +0.05）：
        /// 块的首格 h 向梯度 (0.05 + 0.05)·400 = 40 &gt; 0.6，10×10 窗内计数 max = P²（16、25 各走一支 ≥12、≥25，都 &lt; 80；3×3 的 9 &lt; 12 不算），
        /// 块中心同一 w（x 差 0 &lt; 10，成一列“洞路”），h 向间隔 12（隔一个差 24 ≥ 20，不算相邻）。
        /// </summary>
        static void KongGrid(int P)
        {
            int W = 40, H = 80;
            ReadFile.h_wide = H;
            ReadFile.ListID = new List<int>[W, H];
            ReadFile.LD = new List<double[]>();
            for (int w = 0; w < W; w++)
                for (int h = 0; h < H; h++)
                {
                    bool raised = P > 0 && w >= 13 && w < 13 + P && new[] { 10, 22, 34, 46, 58 }.Any(h0 => h >= h0 && h < h0 + P);
                    ReadFile.ListID[w, h] = new List<int>();
                    for (int k = 0; k < 2; k++)
                    {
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
            ReadFile.GetKong2_new(out var llt, 35, 3, 0.3);
            Assert.Equal(groups, llt.Count);
            for (int g = 0; g < llt.Count; g++)
            {
                // 组内凸起点 = 第 g 块的 P×P 格，每格 2 点
                var raised = llt[g].Where(t => t.ds > 0).Select(t => (int)t.Xs * 100 + (int)t.Ys).Distinct().OrderBy(v => v).ToList();
                var expect = (from w in Enumerable.Range(13, P) from h in Enumerable.Range(10 + 12 * g, P) select w * 100 + h).OrderBy(v => v).ToList();
                Assert.Equal(expect, raised);
                Assert.Equal(2 * P * P, llt[g].Count(t => t.ds > 0));
            }
        }

        // ---------- 图片 ----------

        static int Rgb(int r, int g, int b) => Color.FromArgb(r, g, b).ToArgb();

        [Fact]
        public void GetPic_WritesTheGreyPicture_ScaledTo36By15Steps_OrAsItIs()
        {
            string root = TestFolder.Use();
            // 18×15 灰度图（行 = 高）：左半 0、右半 200
            var c = new byte[15, 18];
            for (int r = 0; r < 15; r++)
                for (int k = 0; k < 18; k++)
                    c[r, k] = (byte)(k < 9 ? 0 : 200 + r);
            var gp = new GetPhoto();
            string p1 = Path.Combine(root, "g1.png"), p2 = Path.Combine(root, "g2.bmp");
            gp.GetPic(c, 18, 15, p1, out double xs, out double ys);
            gp.GetPic(c, 18, 15, p2);

            // index = max(18/36, 15/15) = 1 → 36×15，xScale = 36/18 = 2，yScale = 1
            Assert.Equal(2, xs);
            Assert.Equal(1, ys);
            using (var b = new Bitmap(p1))
            {
                Assert.Equal(new[] { 36, 15 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(0, 0, 0), b.GetPixel(0, 7).ToArgb());
                Assert.Equal(Rgb(207, 207, 207), b.GetPixel(35, 7).ToArgb());
            }
            using (var b = new Bitmap(p2))
            {
                Assert.Equal(new[] { 18, 15 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(0, 0, 0), b.GetPixel(8, 3).ToArgb());
                Assert.Equal(Rgb(203, 203, 203), b.GetPixel(9, 3).ToArgb());
            }
        }

        [Fact]
        public void GetCQPic_ColoursEachPointByTheSettingsColourMap_AndLeavesOutOfRangeValuesWhite()
        {
            string root = TestFolder.Use();
            PublicResource.LCP_Ini();
            PublicResource.Setting.OU_ColorMap = PublicResource.LCP;
            // 范围 x 0..2、里程 100..101，放大 10 → 21×11；点 (0.5,100.2) 0.1、(1,100.5) 0（右界不含）、(1.5,100.8) 5（超出 ωMax）、(2,101) -2
            string path = Path.Combine(root, "cq.png");
            new GetPhoto().GetCQPic(path, new float[] { 0.5f, 1f, 1.5f, 2f }, new double[] { 100.2, 100.5, 100.8, 101 }, new float[] { 0.1f, 0f, 5f, -2f },
                new float[] { 0, 100, 2, 101, 4 }, -3, 3, 10);
            using (var b = new Bitmap(path))
            {
                Assert.Equal(new[] { 21, 11 }, new[] { b.Width, b.Height });
                Assert.Equal(Rgb(175, 210, 99), b.GetPixel(5, 2).ToArgb());   // [0.075, 0.125)
                Assert.Equal(Rgb(46, 139, 87), b.GetPixel(10, 5).ToArgb());   // [0, 0.05)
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
            var d = new float[3, 2];
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    d[x, y] = 999;
            d[2, 1] = ds;
            string path = Path.Combine(root, "cmp.png");
            new GetPhoto().GetComparePic(path, 3, 2, d, PublicResource.LCP);
            using (var bmp = new Bitmap(path))
            {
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
            var pts = new List<Point_Pair> { new Point_Pair { X1 = 1, Y1 = 5.2, X2 = 1, Y2 = 4.9, ds = 0.3 } };
            string path = Path.Combine(root, "pic", "sec", "K1+0.tiff");
            new DrawPhoto().GetSection_ForAll(pts, pts, design, path, "K1+0");

            using (var bmp = new Bitmap(path))
            {
                // 范围 x -5..5、y 0..5.2：scale = 600/10 = 60 px/m，图宽 600+80 = 680，高 312+80+40 = 432
                Assert.Equal(680, bmp.Width);
                Assert.Equal(432, bmp.Height);
                Func<double, double, Color> at = (x, y) => bmp.GetPixel((int)Math.Round(40 + (x + 5) * 60), (int)Math.Round(80 + (5.2 - y) * 60));
                Assert.True(at(0, 5).GetBrightness() < 0.3);                  // 拱顶（在图上方）
                Assert.True(at(-5 * Math.Cos(1), 5 * Math.Sin(1)).GetBrightness() < 0.3); // 拱上一点
                Assert.True(at(2, 0).GetBrightness() < 0.3);                  // 底边（在图下方）
                Assert.Equal(Color.White.ToArgb(), at(0, 2.5).ToArgb());      // 断面内部是空白
                Assert.True(at(1, 5.2).G > 100 && at(1, 5.2).R < 50);         // 实测点为绿色
                Assert.Equal(Color.Red.ToArgb(), at(1, 5.05).ToArgb());       // 超挖连线为红色
            }
        }
    }
}
