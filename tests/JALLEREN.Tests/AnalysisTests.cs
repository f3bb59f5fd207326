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
