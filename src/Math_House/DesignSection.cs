/*
 * Builds a design cross-section from completed section elements and measures excavation against
 * it. Each element becomes a Seg, a line or an arc, with closed-form routines for point, nearest
 * point, crossings and area moments. The outline plus a closing chord forms the boundary whose
 * signed area and centroid are stored. Measured points are ordered by where their nearest design
 * point lies along the outline and joined into a measured boundary. Areas above a level h0 come
 * from cutting boundaries at h0, and at each other, then summing ∮x dy over the kept pieces.
 * Methods taking a DesignSection read the Outline, Closed and Xe0 that Authorize_Ds fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALLEREN.Module;

namespace Math_House
{
    /// <summary>
    /// 设计断面：补全后的断面元首尾相连成轮廓（断面坐标 x 向右，y 向上为设计高程以上的高度），
    /// 轮廓与其闭合弦（末点回到首点）围成断面；Focus_X/Y 为该面积的形心
    /// </summary>
    public class DesignSection
    {
        public double Focus_X { get; set; }
        public double Focus_Y { get; set; }

        /// <summary>补全后的断面元（轮廓顺序）</summary>
        public List<Section_element> Elements { get; private set; } = new List<Section_element>();

        /// <summary>轮廓各段</summary>
        internal Seg[] Outline = new Seg[0];
        /// <summary>轮廓加闭合弦（围成断面的闭合边界）</summary>
        internal Seg[] Closed = new Seg[0];
        /// <summary>各段起点沿轮廓的长度</summary>
        internal double[] Xe0 = new double[0];
        /// <summary>闭合边界围成的有向面积（顺时针为负）</summary>
        internal double Area;

        public static DesignSection Authorize_Ds(List<Section_element> l)
        {
            var ds = new DesignSection();
            if (l == null || l.Count == 0)
                return ds;
            foreach (var se in l)
            {
                ParameterAdjust.Sec_check(se);
                ds.Elements.Add(se);
            }
            ds.Outline = ds.Elements.Select(Seg.From).ToArray();
            ds.Xe0 = new double[ds.Outline.Length];
            // Xe0 is a running sum of segment lengths. Example: lengths 3, 5 and 2 give 0, 3 and
            // 8.
            for (int i = 1; i < ds.Outline.Length; i++)
                ds.Xe0[i] = ds.Xe0[i - 1] + ds.Outline[i - 1].Length;
            // Close adds a chord only when the outline's end is more than 1e-12 from its start.
            ds.Closed = Seg.Close(ds.Outline);

            double a = 0, mx = 0, my = 0;
            foreach (var s in ds.Closed)
            {
                // Each closed-boundary piece is integrated over its full parameter range 0..1; by
                // Green's theorem the sums are the area and its first moments.
                s.Moments(0, 1, out double a1, out double mx1, out double my1);
                a += a1; mx += mx1; my += my1;
            }
            ds.Area = a;
            if (Math.Abs(a) > 1e-12)
            {
                // Moment divided by area: the orientation signs cancel, so the centroid does not
                // depend on the traversal direction.
                ds.Focus_X = mx / a;
                ds.Focus_Y = my / a;
            }
            else
            {
                // 没有围成面积（如只有一段直线）：取各端点的平均
                ds.Focus_X = ds.Outline.Average(s => (s.X1 + s.X2) / 2);
                ds.Focus_Y = ds.Outline.Average(s => (s.Y1 + s.Y2) / 2);
            }
            return ds;
        }
    }

    /// <summary>断面计算：超欠挖值、面积与周长</summary>
    public static class Section_calculation
    {
        /// <summary>
        /// 点 (xs,ys) 到设计轮廓最近点的有向距离 d（轮廓外为正即超挖，内为负即欠挖），
        /// xe 为最近点沿轮廓自首点的长度，index 为最近点所在断面元；d &gt; OMax 或 d &lt; -UMax 时返回 false
        /// </summary>
        public static bool Getds_Index_0(DesignSection ds, double xs, double ys, double UMax, double OMax, ref int index, out double d, out double xe)
        {
            d = 0;
            xe = 0;
            if (ds == null || ds.Outline.Length == 0)
                return false;
            Foot(ds, xs, ys, out index, out double fx, out double fy, out d, out xe);
            // A d exactly equal to OMax or -UMax still passes.
            return !(d > OMax || d < -UMax);
        }

        /// <summary>每个实测点 (X1,Y1) 与其在设计轮廓上的最近点 (X2,Y2)，ds 为有向距离</summary>
        public static List<Point_Pair> Get_Ls1(DesignSection ds, List<Tunnel_point> tps)
        {
            var l = new List<Point_Pair>();
            if (ds == null || ds.Outline.Length == 0 || tps == null)
                return l;
            foreach (var p in tps)
            {
                Foot(ds, p.Xs, p.Ys, out int index, out double fx, out double fy, out double d, out double xe);
                l.Add(new Point_Pair { X1 = p.Xs, Y1 = p.Ys, X2 = fx, Y2 = fy, ds = d });
            }
            return l;
        }

        /// <summary>设计断面在 y = h0 以上的面积</summary>
        public static double Get_DesignArea_up(DesignSection ds, double h0)
        {
            if (ds == null || ds.Closed.Length == 0)
                return 0;
            // Leaving out the pieces below h0 acts like closing along y = h0, because a horizontal
            // edge adds nothing to ∮x dy; the sign of Area makes the result positive either way
            // round.
            return Math.Sign(ds.Area) * Clip(ds.Closed, h0, null, false);
        }

        /// <summary>
        /// y = h0 以上：S 实测轮廓（实测点按沿断面的顺序相连并闭合）围成的面积，S1 超挖面积（≥0），
        /// S2 欠挖面积（≤0）；S = 设计面积 + S1 + S2
        /// </summary>
        public static void Get_ActualArea(List<Section_element> secs, List<Tunnel_point> tps, out double S, out double S1, out double S2, double h0)
        {
            var ds = DesignSection.Authorize_Ds(secs);
            // The measured polyline is closed back to its first point before its area is taken.
            Seg[] m = Seg.Close(Measured(ds, tps, h0));
            double am = 0;
            foreach (var s in m)
            {
                s.Moments(0, 1, out double a1, out double mx1, out double my1);
                am += a1;
            }
            // Each boundary's orientation sign turns its ∮x dy into a positive area.
            int sd = Math.Sign(ds.Area), sm = Math.Sign(am);
            double design = Get_DesignArea_up(ds, h0);
            S = sm * Clip(m, h0, null, false);
            // 交集的边界 = 实测边界在设计断面内的部分 + 设计边界在实测轮廓内的部分
            double common = sm * Clip(m, h0, ds.Closed, false) + sd * Clip(ds.Closed, h0, m, false);
            // Over-break is measured area outside the design. Example: design 50, measured 52 and
            // common 49 give S1 = 3.
            S1 = S - common;
            // Under-break is design area the measurement does not reach, so it is negative; in the
            // example S2 = -1 and 50 + 3 − 1 = 52.
            S2 = common - design;
        }

        /// <summary>y = h0 以上：Length 设计轮廓长度，Length1 实测轮廓（实测点按沿断面的顺序相连）长度</summary>
        public static void Get_Perimeter(List<Section_element> secs, List<Tunnel_point> tps, double h0, out double Length, out double Length1)
        {
            var ds = DesignSection.Authorize_Ds(secs);
            // With length set, Clip sums piece lengths; the open outline is used, so the closing
            // chord is not counted.
            Length = Clip(ds.Outline, h0, null, true);
            Length1 = Clip(Measured(ds, tps, h0), h0, null, true);
        }

        /// <summary>最近点：所在断面元、坐标、有向距离与沿轮廓长度</summary>
        static void Foot(DesignSection ds, double x, double y, out int index, out double fx, out double fy, out double d, out double xe)
        {
            index = 0;
            double best = double.PositiveInfinity, bt = 0;
            // Only a strictly smaller distance replaces the best, so ties go to the lower element
            // index.
            for (int i = 0; i < ds.Outline.Length; i++)
            {
                double dist = ds.Outline[i].Nearest(x, y, out double t);
                if (dist < best)
                {
                    best = dist;
                    bt = t;
                    index = i;
                }
            }
            ds.Outline[index].At(bt, out fx, out fy);
            xe = ds.Xe0[index] + bt * ds.Outline[index].Length;
            // The sign comes from the winding test on the closed boundary: points inside get a
            // negative distance.
            d = Seg.Inside(ds.Closed, x, y) ? -best : best;
        }

        /// <summary>
        /// 实测点按其最近点沿设计轮廓的长度排序后相连的折线；两端竖直落到设计轮廓截断或闭合的高度
        /// （y = h0 与设计轮廓该端端点中较高者：调用者只留 y ≥ h0 的点，设计轮廓则在 y = h0 处截断）。
        /// 首尾相接的设计轮廓有部分在 h0 之下时，长度自该部分的中点起算，两端落到 h0
        /// </summary>
        static Seg[] Measured(DesignSection ds, List<Tunnel_point> tps, double h0)
        {
            if (tps == null || tps.Count < 2 || ds.Outline.Length == 0)
                return new Seg[0];
            // True when Close added no chord, meaning the outline ends where it starts.
            bool closed = ds.Closed.Length == ds.Outline.Length;
            double start = double.NaN, total = ds.Xe0[ds.Outline.Length - 1] + ds.Outline[ds.Outline.Length - 1].Length;
            // For a ring outline, each segment is split at its h0 crossings and the first piece
            // whose midpoint lies below h0 sets start, the outline length at that midpoint.
            for (int i = 0; closed && double.IsNaN(start) && i < ds.Outline.Length; i++)
            {
                var ts = new List<double> { 0, 1 };
                ds.Outline[i].CrossH(h0, ts);
                ts.Sort();
                for (int j = 1; j < ts.Count && double.IsNaN(start); j++)
                {
                    ds.Outline[i].At((ts[j - 1] + ts[j]) / 2, out double mx, out double my);
                    if (my < h0)
                        start = ds.Xe0[i] + (ts[j - 1] + ts[j]) / 2 * ds.Outline[i].Length;
                }
            }
            bool below = !double.IsNaN(start);
            // Points whose xe lies before start get total added, so the ordering runs round the
            // ring beginning at the part below h0. Example: total 40 and start 30 make xe 5 sort
            // as 45, after xe 35.
            var order = tps.Select(p =>
            {
                Foot(ds, p.Xs, p.Ys, out int i, out double fx, out double fy, out double d, out double xe);
                return new { p.Xs, p.Ys, xe };
            }).OrderBy(p => below && p.xe < start ? p.xe + total : p.xe).ToList();
            var l = new List<Seg>();
            var first = order[0];
            var last = order[order.Count - 1];
            // Drop heights for the two ends: h0 when the ring dips below h0, otherwise the higher
            // of h0 and the matching design end's y.
            double h1 = below ? h0 : Math.Max(h0, ds.Outline[0].Y1), h2 = below ? h0 : Math.Max(h0, ds.Outline[ds.Outline.Length - 1].Y2);
            // 设计轮廓首尾相接且没有部分在 h0 之下：实测环的首尾是接点两侧的邻点，直接相连，两端不落
            bool ring = closed && !below;
            // For a ring with nothing below h0 the last point joins straight to the first;
            // otherwise the first point drops vertically only when it is above its drop height.
            if (ring)
                l.Add(Seg.Line(last.Xs, last.Ys, first.Xs, first.Ys));
            else if (first.Ys > h1)
                l.Add(Seg.Line(first.Xs, h1, first.Xs, first.Ys));
            for (int i = 1; i < order.Count; i++)
                l.Add(Seg.Line(order[i - 1].Xs, order[i - 1].Ys, order[i].Xs, order[i].Ys));
            if (!ring && last.Ys > h2)
                l.Add(Seg.Line(last.Xs, last.Ys, last.Xs, h2));
            return l.ToArray();
        }

        /// <summary>
        /// 边界 b 在 y ≥ h0 部分（被 other 的各段切开后，只取中点在 other 围成区域内的部分）的 ∮x dy 之和，
        /// length 为 true 时改为长度之和
        /// </summary>
        static double Clip(Seg[] b, double h0, Seg[] other, bool length)
        {
            double sum = 0;
            foreach (var s in b)
            {
                var ts = new List<double> { 0, 1 };
                // Each segment is split at its h0 crossings and, when other is given, at every
                // crossing with other.
                s.CrossH(h0, ts);
                if (other != null)
                    foreach (var c in other)
                        s.CrossWith(c, ts);
                ts.Sort();
                for (int i = 1; i < ts.Count; i++)
                {
                    double t0 = ts[i - 1], t1 = ts[i];
                    // Near-zero pieces from coinciding split points are skipped.
                    if (t1 - t0 < 1e-12)
                        continue;
                    s.At((t0 + t1) / 2, out double mx, out double my);
                    // No crossing lies inside a piece, so its midpoint decides for the whole
                    // piece.
                    if (my < h0 || (other != null && !Seg.Inside(other, mx, my)))
                        continue;
                    if (length)
                        sum += (t1 - t0) * s.Length;
                    else
                    {
                        s.Moments(t0, t1, out double a, out double m1, out double m2);
                        sum += a;
                    }
                }
            }
            return sum;
        }
    }

    /// <summary>
    /// 轮廓的一段：直线 (X1,Y1)→(X2,Y2)，或圆弧（圆心 Cx,Cy，半径 R，方位角 θ = A1 + t·D，t∈[0,1]）
    /// </summary>
    internal sealed class Seg
    {
        public bool Arc;
        public double X1, Y1, X2, Y2, Cx, Cy, R, A1, D, Length;

        public static Seg Line(double x1, double y1, double x2, double y2)
        {
            return new Seg { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Length = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) };
        }

        /// <summary>补全后的断面元：圆弧从 End_a（起点方位）转到 Start_a（终点方位），即自起点顺时针到终点</summary>
        public static Seg From(Section_element se)
        {
            // Written as !(R > 0) so that a NaN radius also gives a line.
            if (!(se.R > 0))
                return Line(se.Start_x, se.Start_y, se.End_x, se.End_y);
            // The arc length uses |D|, so it is positive whichever way the arc turns.
            return new Seg
            {
                Arc = true, X1 = se.Start_x, Y1 = se.Start_y, X2 = se.End_x, Y2 = se.End_y,
                Cx = se.Center_x, Cy = se.Center_y, R = se.R, A1 = se.End_a, D = se.Start_a - se.End_a,
                Length = se.R * Math.Abs(se.Start_a - se.End_a),
            };
        }

        /// <summary>各段加上末点回到首点的闭合弦</summary>
        public static Seg[] Close(Seg[] l)
        {
            if (l.Length == 0)
                return l;
            var chord = Line(l[l.Length - 1].X2, l[l.Length - 1].Y2, l[0].X1, l[0].Y1);
            // A start and end that coincide within 1e-12 need no chord.
            return chord.Length > 1e-12 ? l.Concat(new[] { chord }).ToArray() : l;
        }

        public void At(double t, out double x, out double y)
        {
            if (Arc)
            {
                double a = A1 + t * D;
                x = Cx + R * Math.Cos(a);
                y = Cy + R * Math.Sin(a);
            }
            else
            {
                x = X1 + t * (X2 - X1);
                y = Y1 + t * (Y2 - Y1);
            }
        }

        /// <summary>方位角 a 在弧上的参数 t（不在弧上时大于 1）</summary>
        double ParamOf(double a)
        {
            // u is the angle travelled from A1 in the arc's direction, wrapped into 0..2π.
            // Example: A1 = 1, D = -0.5 and a = 0.8 give u = 0.2 and t = 0.4.
            double u = D < 0 ? A1 - a : a - A1;
            u %= 2 * Math.PI;
            if (u < 0)
                u += 2 * Math.PI;
            // A zero sweep accepts only its own angle, as t = 0; any other angle gives 2, which is
            // off the arc.
            return Math.Abs(D) > 0 ? u / Math.Abs(D) : (u == 0 ? 0 : 2);
        }

        /// <summary>点到本段的最近距离，t 为最近点参数</summary>
        public double Nearest(double x, double y, out double t)
        {
            if (Arc)
            {
                double r = Math.Sqrt((x - Cx) * (x - Cx) + (y - Cy) * (y - Cy));
                // At the centre t = 0 is used, which is on the arc, so the distance returned is R.
                t = r > 0 ? ParamOf(Math.Atan2(y - Cy, x - Cx)) : 0;
                // The radial foot is on the arc, so the distance is measured radially.
                if (t <= 1)
                    return Math.Abs(r - R);
                double d1 = Math.Sqrt((x - X1) * (x - X1) + (y - Y1) * (y - Y1));
                double d2 = Math.Sqrt((x - X2) * (x - X2) + (y - Y2) * (y - Y2));
                t = d1 <= d2 ? 0 : 1;
                return Math.Min(d1, d2);
            }
            double vx = X2 - X1, vy = Y2 - Y1, l2 = vx * vx + vy * vy;
            // A zero-length line gives t = 0, so the distance is measured to its single point.
            t = l2 > 0 ? Math.Max(0, Math.Min(1, ((x - X1) * vx + (y - Y1) * vy) / l2)) : 0;
            At(t, out double fx, out double fy);
            return Math.Sqrt((x - fx) * (x - fx) + (y - fy) * (y - fy));
        }

        /// <summary>本段与水平线 y = h 的交点参数</summary>
        public void CrossH(double h, List<double> ts)
        {
            if (Arc)
            {
                // sin a = s gives the two angles a and π − a at that height; only those strictly
                // inside the arc are added.
                double s = (h - Cy) / R;
                if (Math.Abs(s) >= 1)
                    return;
                double a = Math.Asin(s);
                foreach (double t in new[] { ParamOf(a), ParamOf(Math.PI - a) })
                    if (t > 0 && t < 1)
                        ts.Add(t);
            }
            else if ((Y1 - h) * (Y2 - h) < 0)
                ts.Add((h - Y1) / (Y2 - Y1));
        }

        /// <summary>本段与 o 的交点在本段上的参数（两段中至少一段为直线）</summary>
        public void CrossWith(Seg o, List<double> ts)
        {
            if (!Arc && !o.Arc)
            {
                double rx = X2 - X1, ry = Y2 - Y1, qx = o.X2 - o.X1, qy = o.Y2 - o.Y1;
                // den is the cross product of the two directions; near zero means parallel, and
                // overlaps then add no crossing.
                double den = rx * qy - ry * qx;
                if (Math.Abs(den) < 1e-15)
                    return;
                double wx = o.X1 - X1, wy = o.Y1 - Y1;
                // t and u are the crossing parameters on this segment and on o; both must lie in
                // 0..1.
                double t = (wx * qy - wy * qx) / den, u = (wx * ry - wy * rx) / den;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
                    ts.Add(t);
            }
            else if (!Arc)
                LineArc(this, o, ts, true);
            else if (!o.Arc)
                LineArc(o, this, ts, false);
        }

        /// <summary>直线段 l 与圆弧 c 的交点：onLine 为 true 时记直线上的参数，否则记弧上的参数</summary>
        static void LineArc(Seg l, Seg c, List<double> ts, bool onLine)
        {
            double dx = l.X2 - l.X1, dy = l.Y2 - l.Y1, fx = l.X1 - c.Cx, fy = l.Y1 - c.Cy;
            double a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), q = fx * fx + fy * fy - c.R * c.R;
            // Solves |F + s·d| = R as a quadratic in s, where F is the line start relative to the
            // centre.
            double disc = b * b - 4 * a * q;
            if (a == 0 || disc < 0)
                return;
            foreach (double s in new[] { (-b - Math.Sqrt(disc)) / (2 * a), (-b + Math.Sqrt(disc)) / (2 * a) })
            {
                if (s < 0 || s > 1)
                    continue;
                // A root counts only if its angle falls inside the arc's sweep (t ≤ 1).
                double t = c.ParamOf(Math.Atan2(fy + s * dy, fx + s * dx));
                if (t <= 1)
                    ts.Add(onLine ? s : t);
            }
        }

        /// <summary>
        /// 参数 t0→t1 部分的 a = ∫x dy（有向面积）、mx = ∫x²/2 dy、my = -∫y²/2 dx（沿闭合边界求和即面积对 y 轴、x 轴的矩）
        /// </summary>
        public void Moments(double t0, double t1, out double a, out double mx, out double my)
        {
            if (Arc)
            {
                double p = A1 + t0 * D, q = A1 + t1 * D;
                double s0 = Math.Sin(p), s1 = Math.Sin(q), c0 = Math.Cos(p), c1 = Math.Cos(q);
                double dt = q - p, d2 = Math.Sin(2 * q) - Math.Sin(2 * p);
                // With x = Cx + R cosθ and dy = R cosθ dθ, ∫x dy = Cx·R(sin q − sin p) + R²(Δθ/2 +
                // (sin 2q − sin 2p)/4).
                a = Cx * R * (s1 - s0) + R * R * (dt / 2 + d2 / 4);
                mx = R / 2 * (Cx * Cx * (s1 - s0) + 2 * Cx * R * (dt / 2 + d2 / 4)
                    + R * R * (s1 - s1 * s1 * s1 / 3 - s0 + s0 * s0 * s0 / 3));
                my = R / 2 * (-Cy * Cy * (c1 - c0) + 2 * Cy * R * (dt / 2 - d2 / 4)
                    + R * R * (-c1 + c1 * c1 * c1 / 3 + c0 - c0 * c0 * c0 / 3));
            }
            else
            {
                At(t0, out double x1, out double y1);
                At(t1, out double x2, out double y2);
                // These formulas are exact for a straight piece: x varies linearly, so the
                // trapezoid rule and the cubic averages are exact.
                a = (x1 + x2) / 2 * (y2 - y1);
                mx = (y2 - y1) / 6 * (x1 * x1 + x1 * x2 + x2 * x2);
                my = -(x2 - x1) / 6 * (y1 * y1 + y1 * y2 + y2 * y2);
            }
        }

        /// <summary>点是否在闭合边界 b 围成的区域内（环绕数不为零）</summary>
        public static bool Inside(Seg[] b, double x, double y)
        {
            double w = 0;
            foreach (var s in b)
            {
                double ax = s.X1 - x, ay = s.Y1 - y, bx = s.X2 - x, by = s.Y2 - y;
                // The signed angle the segment's chord subtends at the point; summed round a
                // closed boundary it gives 2π times the winding number.
                w += Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
                if (s.Arc && (x - s.Cx) * (x - s.Cx) + (y - s.Cy) * (y - s.Cy) < s.R * s.R)
                {
                    // 圆弧与其弦之间的弓形内：弧比弦多绕一周（顺时针弧凸向弦的左侧，逆时针弧凸向右侧）
                    double side = (s.X2 - s.X1) * (y - s.Y1) - (s.Y2 - s.Y1) * (x - s.X1);
                    if (s.D < 0 && side > 0)
                        w -= 2 * Math.PI;
                    else if (s.D > 0 && side < 0)
                        w += 2 * Math.PI;
                }
            }
            // The π threshold separates a total near 0 from a total near ±2π.
            return Math.Abs(w) > Math.PI;
        }
    }
}
