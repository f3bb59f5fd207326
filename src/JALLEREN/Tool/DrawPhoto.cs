/*
 * Renders a cross-section to a TIFF image. Design elements are first turned into polylines. One
 * bounding box over the outline, the measured points and both ends of each section link then fixes
 * a single scale. Every item is drawn through one mapping from section coordinates to pixels, with
 * y flipped. An arc whose angles are missing is completed on a copy, so the caller's element keeps
 * its values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using JALLEREN.Module;
using Math_House;

namespace JALLEREN.Tool
{
    /// <summary>断面图绘制</summary>
    public class DrawPhoto
    {
        /// <summary>图幅：设计轮廓与测点缩放到 Fit×Fit 像素内，四周留 Margin，上方留 TitleHeight 写标题</summary>
        const int Fit = 600, Margin = 40, TitleHeight = 40;

        /// <summary>
        /// 画断面图并存为 tiff：设计轮廓（黑）、实测点 all 的 (X1,Y1)（绿）、断面点到设计轮廓的连线 section（超挖红、欠挖蓝）与标题。
        /// 断面坐标 x 向右、y 向上，图上 y 向下。
        /// </summary>
        public void GetSection_ForAll(List<Point_Pair> all, List<Point_Pair> section, List<Section_element> design, string path, string title)
        {
            // Null lists count as empty, so the range and drawing loops need no null checks.
            all = all ?? new List<Point_Pair>();
            section = section ?? new List<Point_Pair>();
            var outline = new List<List<PointF>>();
            foreach (var se0 in design ?? new List<Section_element>())
            {
                outline.Add(Outline(se0).ToList());
            }

            //范围
            var xs = outline.SelectMany(l => l.Select(p => (double)p.X)).Concat(all.Select(p => p.X1)).Concat(section.SelectMany(p => new[] { p.X1, p.X2 })).ToList();
            var ys = outline.SelectMany(l => l.Select(p => (double)p.Y)).Concat(all.Select(p => p.Y1)).Concat(section.SelectMany(p => new[] { p.Y1, p.Y2 })).ToList();
            // With nothing to draw, the range falls back to 0..1 on both axes, which still gives a
            // valid bitmap.
            double xmin = xs.Count > 0 ? xs.Min() : 0, xmax = xs.Count > 0 ? xs.Max() : 1;
            double ymin = ys.Count > 0 ? ys.Min() : 0, ymax = ys.Count > 0 ? ys.Max() : 1;
            // The larger of the two ranges maps to Fit pixels, so the aspect ratio is kept; the
            // 1e-6 floor avoids dividing by zero when all points coincide. Example: ranges of 12 m
            // by 8 m give a scale of 50 pixels per metre.
            double scale = Fit / Math.Max(Math.Max(xmax - xmin, ymax - ymin), 1e-6);
            // Continuing the example: width = 600 + 80 = 680 and height = 400 + 80 + 40 = 520
            // pixels.
            int width = (int)Math.Ceiling((xmax - xmin) * scale) + 2 * Margin;
            int height = (int)Math.Ceiling((ymax - ymin) * scale) + 2 * Margin + TitleHeight;
            // x is shifted by xmin, and y is measured down from ymax, so up in the section is up
            // on the image below the title strip.
            Func<double, double, PointF> toPic = (x, y) => new PointF((float)(Margin + (x - xmin) * scale), (float)(TitleHeight + Margin + (ymax - y) * scale));

            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                using (var pen = new Pen(Color.Black, 2))
                {
                    foreach (var l in outline)
                        g.DrawLines(pen, l.Select(p => toPic(p.X, p.Y)).ToArray());
                }
                using (var over = new Pen(Color.Red, 1))
                using (var under = new Pen(Color.Blue, 1))
                {
                    // Negative ds means under-excavation and is drawn blue; zero or positive is
                    // drawn red as over-excavation.
                    foreach (var p in section)
                        g.DrawLine(p.ds < 0 ? under : over, toPic(p.X1, p.Y1), toPic(p.X2, p.Y2));
                }
                foreach (var p in all)
                {
                    var q = toPic(p.X1, p.Y1);
                    // A 3×3 pixel square centred on the measured point.
                    g.FillRectangle(Brushes.Green, q.X - 1, q.Y - 1, 3, 3);
                }
                using (var font = new Font(FontFamily.GenericSansSerif, 14))
                {
                    // The title is centred horizontally and vertically inside the top strip of
                    // TitleHeight pixels; a null title draws nothing.
                    var size = g.MeasureString(title ?? "", font);
                    g.DrawString(title ?? "", font, Brushes.Black, (width - size.Width) / 2, (TitleHeight - size.Height) / 2);
                }

                // The target folder is created when the path names one that does not exist yet. A
                // bare file name has an empty directory part and is saved relative to the current
                // directory.
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                bmp.Save(path, ImageFormat.Tiff);
            }
        }

        /// <summary>断面元的折线：直线取起终点；圆弧从 Start_a 逆时针到 End_a，每 2° 一点（无圆心/角度时在副本上用 Sec_check 补全）</summary>
        static IEnumerable<PointF> Outline(Section_element se0)
        {
            // A radius of zero or below marks a straight element, so only its two end points are
            // returned.
            if (se0.R <= 0)
            {
                yield return new PointF((float)se0.Start_x, (float)se0.Start_y);
                yield return new PointF((float)se0.End_x, (float)se0.End_y);
                yield break;
            }
            var se = se0;
            // Equal start and end angles are taken to mean the arc has not been completed yet.
            if (se0.End_a == se0.Start_a)
            {
                se = new Section_element { kind = se0.kind, Start_x = se0.Start_x, Start_y = se0.Start_y, End_x = se0.End_x, End_y = se0.End_y, R = se0.R };
                ParameterAdjust.Sec_check(se);
            }
            // One point every π/90 rad (2°) plus one, and at least 2. Example: a 90° arc (π/2)
            // gives ceil(45) + 1 = 46 points.
            int n = Math.Max(2, (int)Math.Ceiling((se.End_a - se.Start_a) / (Math.PI / 90)) + 1);
            for (int i = 0; i < n; i++)
            {
                // Even angle steps place the first and last points exactly at Start_a and End_a.
                double a = se.Start_a + (se.End_a - se.Start_a) * i / (n - 1);
                yield return new PointF((float)(se.Center_x + se.R * Math.Cos(a)), (float)(se.Center_y + se.R * Math.Sin(a)));
            }
        }
    }
}
