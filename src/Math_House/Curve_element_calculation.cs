/*
 * Converts between plane coordinates and the chainage, offset and design elevation along an
 * alignment. Each horizontal element record becomes an Element holding its start point, azimuth,
 * length, turn sign and end curvatures. Straights, circular curves and spirals share one heading
 * formula, and points on spirals come from piecewise Gauss–Legendre integration of that heading.
 * Projecting a point first tries the element at the given chainage, then skips other elements by a
 * cheap distance lower bound before solving for the exact foot. Elevation is linear between grade
 * points, with a parabolic ordinate added near interior grade points.
 */
using System;
using System.Collections.Generic;

namespace Math_House
{
    /// <summary>
    /// 中线计算：坐标与里程、偏距、高程的互算
    /// <para>X 为北、Y 为东；方位角自 +X 转向 +Y 量取，切线为 (cos A, sin A)，右偏时方位角增大；
    /// 偏距 xs 以里程增加方向的右侧为正，即沿法向 (-sin A, cos A)。</para>
    /// <para>平曲线为 ParameterAdjust.Plane_ce_generate 的结果：按里程排列，每个线元自 (X,Y) 以方位角 Azimuthan 起，
    /// 长 Ls；L 直线，C 半径 R 的圆曲线，A 曲率由 1/R1 线性变到 1/R2 的缓和曲线（半径 0 即直线）；
    /// l_r = -1 左偏，否则右偏；末尾 Ls = 0 的线元只标记终点。</para>
    /// <para>竖曲线为 ParameterAdjust.Vertical_ce_generate 的结果：变坡点 (Mileage, h)，内部变坡点处
    /// 半径 R、切线长 T1 的对称抛物线，竖距为 −K·x²/2R（K = 1 凸曲线，-1 凹曲线；x 自曲线起点量起）。</para>
    /// </summary>
    public static class Curve_element_calculation
    {
        /// <summary>判断里程在起点之前、终点之后的容差（m）</summary>
        private const double EndTolerance = 1e-6;

        /// <summary>
        /// 坐标 (X,Y) 到中线的垂足 (x0,y0)、其里程 m、该处切线方位角的余弦 co 与正弦 sita、线元序号 index。
        /// 传入的 m 只用来先试它所在的线元（加快搜索），结果与它无关。垂足落在起点之前或终点之后时返回 false（m 不变）。
        /// </summary>
        public static bool CoordsToMileage_Index_00(List<Plane_ce> pce, double X, double Y, out double x0, out double y0, out double co, out double sita, out int index, ref double m)
        {
            x0 = 0;
            y0 = 0;
            co = 1;
            sita = 0;
            index = -1;
            int first, last;
            // Elements with Ls ≤ 0 are only markers; first..last bracket those with length, and if
            // there are none there is nothing to project onto.
            if (!RealRange(pce, out first, out last))
                return false;

            // 先试传入里程所在的线元，得到一个较小的距离，下界已大于它的线元不必再算
            int hint = FindElement(pce, first, last, m);
            double bestD = double.MaxValue, bestS = 0;
            int best = -1;
            Foot f;
            if (NearestOn(Geometry(pce[hint]), X, Y, out f))
            {
                best = hint;
                bestD = f.D;
                bestS = f.S;
            }
            for (int i = first; i <= last; i++)
            {
                // Zero-length markers are skipped, and the hint element has already been measured.
                if (i == hint || pce[i].Ls <= 0)
                    continue;
                Element e = Geometry(pce[i]);
                // If even the lower bound exceeds the best distance found so far, this element
                // cannot win, so the costly spiral search is not run for it.
                if (e.LowerBound(X, Y) > bestD)
                    continue;
                if (!NearestOn(e, X, Y, out f))
                    continue;
                // 距离相等时取序号小的，使结果与搜索顺序无关
                if (f.D < bestD || (f.D == bestD && i < best))
                {
                    best = i;
                    bestD = f.D;
                    bestS = f.S;
                }
            }
            if (best < 0)
                return false;

            Element eb = Geometry(pce[best]);
            double px, py, th;
            // The foot point and its heading are recomputed at the winning arc length to report
            // coordinates and direction.
            eb.At(bestS, out px, out py, out th);
            x0 = px;
            y0 = py;
            co = Math.Cos(th);
            sita = Math.Sin(th);
            index = best;
            // Signed distance of the point along the tangent at the foot. A foot clamped to an
            // end, with the point clearly beyond it, means the perpendicular falls off the
            // alignment. Example: foot at the start of the first element and the point 0.5 m
            // behind it gives along = -0.5 and a false result.
            double along = (X - px) * co + (Y - py) * sita;
            if (best == first && bestS <= 0 && along < -EndTolerance)
                return false;//垂足在起点之前
            if (best == last && bestS >= eb.Ls && along > EndTolerance)
                return false;//垂足在终点之后
            // Chainage is the element's start chainage plus the arc length along it.
            m = pce[best].Mileage + bestS;
            return true;
        }

        /// <summary>
        /// 里程 m 处的设计高程 h；index 为 m 之前（含）最近的变坡点序号。m 在纵断面范围之外时返回 false（h 为两端坡度的延长）。
        /// </summary>
        public static bool MileageToHeight_Index_1(List<Vertical_ce> vce, double m, out int index, out double h)
        {
            // The height is computed even for an out-of-range m, so h and index hold extrapolated
            // values when false is returned; with an empty profile both are 0.
            h = Height(vce, m, out index);
            if (vce == null || vce.Count == 0)
                return false;
            return m >= vce[0].Mileage && m <= vce[vce.Count - 1].Mileage;
        }

        /// <summary>
        /// 里程 m、右偏距 xs、高出设计高程 ys 的点的坐标 (x,y,z)。里程超出中线两端时沿端点切线延长。
        /// </summary>
        public static void Get_NEZ(List<Plane_ce> pce, List<Vertical_ce> vce, double m, double xs, double ys, out double x, out double y, out double z)
        {
            int index;
            z = Height(vce, m, out index) + ys;
            int first, last;
            // With no element of any length, x and y are 0 but z has already been set.
            if (!RealRange(pce, out first, out last))
            {
                x = 0;
                y = 0;
                return;
            }
            int i = FindElement(pce, first, last, m);
            Element e = Geometry(pce[i]);
            double s = m - pce[i].Mileage;
            double px, py, th, ext = 0;
            // The arc length is clamped into 0..Ls and the excess ext is laid off along the
            // tangent there, giving straight extensions past the ends. Example: Ls = 100 and s =
            // 103 give s = 100 and ext = 3.
            if (s < 0)
            {
                ext = s;
                s = 0;
            }
            else if (s > e.Ls)
            {
                ext = s - e.Ls;
                s = e.Ls;
            }
            e.At(s, out px, out py, out th);
            double c = Math.Cos(th), sn = Math.Sin(th);
            // The offset xs runs along the right-hand normal (-sinθ, cosθ).
            x = px + ext * c - xs * sn;
            y = py + ext * sn + xs * c;
        }

        #region 平曲线

        /// <summary>有长度的线元的首、末序号</summary>
        private static bool RealRange(List<Plane_ce> pce, out int first, out int last)
        {
            first = -1;
            last = -1;
            if (pce == null)
                return false;
            for (int i = 0; i < pce.Count; i++)
            {
                if (pce[i].Ls > 0)
                {
                    if (first < 0) first = i;
                    last = i;
                }
            }
            return first >= 0;
        }

        /// <summary>里程 m 所在的（有长度的）线元：起点里程不大于 m 的最后一个，m 在起点之前时为第一个</summary>
        private static int FindElement(List<Plane_ce> pce, int first, int last, double m)
        {
            int found = first;
            // A full linear scan keeps the last qualifying element in list order rather than
            // stopping early.
            for (int i = first; i <= last; i++)
            {
                if (pce[i].Ls > 0 && pce[i].Mileage <= m)
                    found = i;
            }
            return found;
        }

        private static Element Geometry(Plane_ce p)
        {
            // Only a negative l_r counts as a left turn; 0 and positive values count as right.
            var e = new Element
            {
                X0 = p.X,
                Y0 = p.Y,
                A0 = p.Azimuthan,
                Ls = p.Ls,
                Lr = p.l_r < 0 ? -1 : 1,
                C0 = p.La_cos,
                S0 = p.La_sin,
            };
            // Plane_ce_generate 已算好 La_cos、La_sin；没有时按方位角计算
            if (Math.Abs(e.C0 * e.C0 + e.S0 * e.S0 - 1) > 1e-9)
            {
                e.C0 = Math.Cos(e.A0);
                e.S0 = Math.Sin(e.A0);
            }
            // A circular curve uses R, or R1 when R is 0, so both end curvatures are equal; a
            // straight keeps K1 = K2 = 0.
            if (p.Kind == Kind_pc.C)
            {
                double r = p.R != 0 ? p.R : p.R1;
                e.K1 = Curvature(r);
                e.K2 = e.K1;
            }
            else if (p.Kind == Kind_pc.A)
            {
                // For a spiral the curvature changes linearly from 1/|R1| to 1/|R2|, and a zero
                // radius at either end means curvature 0 there.
                e.K1 = Curvature(p.R1);
                e.K2 = Curvature(p.R2);
            }
            return e;
        }

        /// <summary>半径为 0（或无穷）即直线，曲率为 0</summary>
        private static double Curvature(double r)
        {
            // The sign of r is dropped, because the turn direction comes only from Lr.
            if (r == 0 || double.IsInfinity(r) || double.IsNaN(r))
                return 0;
            return 1.0 / Math.Abs(r);
        }

        private struct Foot
        {
            public double S;
            public double D;
        }

        /// <summary>点到线元（弧长 0..Ls）最近的点：弧长 S、距离 D</summary>
        private static bool NearestOn(Element e, double X, double Y, out Foot f)
        {
            f = new Foot();
            // Written as !(Ls > 0) so that a NaN length is also rejected.
            if (!(e.Ls > 0))
                return false;
            if (e.K1 == 0 && e.K2 == 0)
            {
                double c = e.C0, sn = e.S0;
                // Projection onto the line, clamped to the segment, so a point beyond either end
                // snaps to that end.
                double s = (X - e.X0) * c + (Y - e.Y0) * sn;
                s = Math.Max(0, Math.Min(e.Ls, s));
                f.S = s;
                f.D = Dist(X - e.X0 - s * c, Y - e.Y0 - s * sn);
                return true;
            }
            if (e.K1 == e.K2)
                return NearestOnArc(e, X, Y, out f);
            return NearestOnSpiral(e, X, Y, out f);
        }

        private static bool NearestOnArc(Element e, double X, double Y, out Foot f)
        {
            f = new Foot();
            // K1 is positive here, so r is the unsigned radius.
            double r = 1.0 / e.K1;
            // 圆心在起点法向（右偏在右侧）r 处
            double cx = e.X0 - e.Lr * r * e.S0;
            double cy = e.Y0 + e.Lr * r * e.C0;
            double dx = X - cx, dy = Y - cy;
            double d = Dist(dx, dy);
            // From the exact centre every direction is equally near, so the code falls through to
            // the endpoints.
            if (d > 0)
            {
                // 圆上点 = 圆心 + Lr·r·(sinθ, -cosθ)，θ 为该处方位角
                double th = Math.Atan2(e.Lr * dx, -e.Lr * dy);
                // Turn from the start azimuth to the foot's azimuth, taken in the turning
                // direction and wrapped into 0..2π so s is never negative. Example: a right curve
                // with A0 = 0.1 and th = 0.3 gives turn = 0.2 and s = 0.2r.
                double turn = e.Lr * (th - e.A0);
                turn -= 2 * Math.PI * Math.Floor(turn / (2 * Math.PI));
                double s = turn * r;
                // An s beyond Ls means the radial foot lies on the circle but not on this arc.
                if (s <= e.Ls)
                {
                    f.S = s;
                    // The distance from a point to a circle is |d − r|.
                    f.D = Math.Abs(d - r);
                    return true;
                }
            }
            // 垂足不在弧上：取较近的端点
            double ex, ey, eth;
            e.At(e.Ls, out ex, out ey, out eth);
            double d0 = Dist(X - e.X0, Y - e.Y0), d1 = Dist(X - ex, Y - ey);
            // When the distances are equal, the start (S = 0) is kept.
            f.S = d1 < d0 ? e.Ls : 0;
            f.D = Math.Min(d0, d1);
            return true;
        }

        /// <summary>缓和曲线：按转角分段取样找出 g = (P-C)·t 由正变负的区间，区间内用带保护的牛顿法求垂足</summary>
        private static bool NearestOnSpiral(Element e, double X, double Y, out Foot f)
        {
            f = new Foot { S = 0, D = double.MaxValue };
            double kmax = Math.Max(e.K1, e.K2);
            // Steps are chosen so each turns at most MaxTurn at the larger end curvature, with at
            // least 2 steps. Example: Ls = 120 and kmax = 1/300 give a total turn of 0.4 rad, so n
            // = ceil(1.33) = 2.
            int n = Math.Max(2, (int)Math.Ceiling(e.Ls * kmax / MaxTurn));
            double h = e.Ls / n;
            double[] sx = new double[n + 1], sy = new double[n + 1], g = new double[n + 1];
            sx[0] = e.X0;
            sy[0] = e.Y0;
            // Sample points are built cumulatively, each from the previous one, so every integral
            // spans only one step h.
            for (int j = 0; j <= n; j++)
            {
                if (j > 0)
                {
                    double ix, iy;
                    e.Integrate((j - 1) * h, j * h, out ix, out iy);
                    sx[j] = sx[j - 1] + ix;
                    sy[j] = sy[j - 1] + iy;
                }
                double th = e.Heading(j * h);
                // g is the projection of P − C on the tangent; it is positive when the point lies
                // ahead of the sample.
                g[j] = (X - sx[j]) * Math.Cos(th) + (Y - sy[j]) * Math.Sin(th);
            }
            // 两端
            if (g[0] <= 0)
                Keep(ref f, 0, Dist(X - sx[0], Y - sy[0]));
            // The end is a candidate when the point lies ahead of it (g ≥ 0); the start above is a
            // candidate when the point lies behind it.
            if (g[n] >= 0)
                Keep(ref f, e.Ls, Dist(X - sx[n], Y - sy[n]));
            // 内部极小：g 由正变为非正
            for (int j = 0; j < n; j++)
            {
                // g falling from positive to non-positive brackets a local distance minimum; a
                // rise from negative is a maximum and is skipped.
                if (!(g[j] > 0 && g[j + 1] <= 0))
                    continue;
                double a = j * h, b = (j + 1) * h;
                // First guess by linear interpolation of g. Example: h = 60 with g values 4 and -2
                // gives s = a + 40.
                double s = a + h * g[j] / (g[j] - g[j + 1]);
                double ix, iy;
                for (int it = 0; it < 60; it++)
                {
                    e.Integrate(j * h, s, out ix, out iy);
                    double px = sx[j] + ix, py = sy[j] + iy;
                    double th = e.Heading(s), c = Math.Cos(th), sn = Math.Sin(th);
                    double gs = (X - px) * c + (Y - py) * sn;
                    // g' = -1 + k·(P-C)·n，n = (-sinθ, cosθ)，k 带偏向符号
                    double dg = -1 + e.Lr * e.K(s) * (-(X - px) * sn + (Y - py) * c);
                    // The Newton step is used only while g' < 0. Otherwise step is NaN: the size
                    // test then fails, and the interval test sends the search to bisection.
                    double step = dg < 0 ? -gs / dg : double.NaN;
                    if (Math.Abs(step) < 1e-11)
                        break;
                    // The bracket shrinks on the side given by the sign of g at s, so it keeps
                    // containing the root.
                    if (gs > 0) a = s; else b = s;
                    double next = s + step;
                    if (!(next > a && next < b))
                        next = (a + b) / 2;//牛顿步出了区间：二分
                    s = next;
                    if (b - a < 1e-11)
                        break;
                }
                // The foot position is re-integrated from the sample at j to the final s.
                e.Integrate(j * h, s, out ix, out iy);
                Keep(ref f, s, Dist(X - sx[j] - ix, Y - sy[j] - iy));
            }
            // False only when neither an end nor an interior minimum qualified.
            return f.D < double.MaxValue;
        }

        private static void Keep(ref Foot f, double s, double d)
        {
            if (d < f.D)
            {
                f.S = s;
                f.D = d;
            }
        }

        private static double Dist(double dx, double dy)
        {
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>线元的几何：起点、起始方位角、长度、偏向与两端曲率（不带符号）</summary>
        private struct Element
        {
            public double X0, Y0, A0, C0, S0, Ls, K1, K2;
            public int Lr;

            /// <summary>
            /// 点到线元距离的下界：线元上的点离起点不超过 Ls；离起始切线上同弧长的点不超过 Ls·Θ（Θ 为线元总转角），
            /// 故距离不小于 |P-起点| - Ls，也不小于 P 到起始切线段（长 Ls）的距离 - Ls·Θ
            /// </summary>
            public double LowerBound(double X, double Y)
            {
                double dx = X - X0, dy = Y - Y0;
                double c = C0, sn = S0;
                double t = Math.Max(0, Math.Min(Ls, dx * c + dy * sn));
                // For linearly varying curvature, Ls·(K1 + K2)/2 is the total turn Θ. Example: Ls
                // = 50, K1 = 0 and K2 = 1/250 give Θ = 0.1 and a 5 m allowance.
                double seg = Dist(dx - t * c, dy - t * sn) - Ls * Ls * (K1 + K2) / 2;
                return Math.Max(Dist(dx, dy) - Ls, seg);
            }

            /// <summary>弧长 s 处的曲率（不带符号）</summary>
            public double K(double s)
            {
                return K1 + (K2 - K1) * s / Ls;
            }

            /// <summary>弧长 s 处的方位角</summary>
            public double Heading(double s)
            {
                // The heading is the integral of curvature, K1·s + (K2 − K1)s²/2Ls, signed by Lr;
                // the quadratic term vanishes for straights and arcs.
                return A0 + Lr * (K1 * s + (K2 - K1) * s * s / (2 * Ls));
            }

            /// <summary>弧长 s 处的点与方位角</summary>
            public void At(double s, out double x, out double y, out double th)
            {
                th = Heading(s);
                if (K1 == 0 && K2 == 0)
                {
                    x = X0 + s * C0;
                    y = Y0 + s * S0;
                }
                else if (K1 == K2)
                {
                    // The signed radius Lr/K1 gives the circle point in closed form, with no
                    // integration.
                    double r = Lr / K1;
                    x = X0 + r * (Math.Sin(th) - S0);
                    y = Y0 - r * (Math.Cos(th) - C0);
                }
                else
                {
                    double ix, iy;
                    Integrate(0, s, out ix, out iy);
                    x = X0 + ix;
                    y = Y0 + iy;
                }
            }

            /// <summary>∫(cosθ, sinθ)ds 自 a 至 b：按转角不超过 MaxTurn 分段，每段 4 点高斯-勒让德积分（截断误差约为 段长·MaxTurn⁸·6e-10，远小于 1 mm）</summary>
            public void Integrate(double a, double b, out double ix, out double iy)
            {
                ix = 0;
                iy = 0;
                if (b == a)
                    return;
                double kmax = Math.Max(K1, K2);
                // Pieces keep each turn under MaxTurn; h is negative when b < a, which gives a
                // signed integral.
                int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(b - a) * kmax / MaxTurn));
                double h = (b - a) / n;
                for (int j = 0; j < n; j++)
                {
                    double mid = a + (j + 0.5) * h;
                    for (int q = 0; q < GaussX.Length; q++)
                    {
                        // Gauss nodes are mapped from [-1,1] onto each piece around its midpoint;
                        // the h/2 Jacobian is applied once after all the sums.
                        double th = Heading(mid + GaussX[q] * h / 2);
                        ix += GaussW[q] * Math.Cos(th);
                        iy += GaussW[q] * Math.Sin(th);
                    }
                }
                ix *= h / 2;
                iy *= h / 2;
            }
        }

        /// <summary>缓和曲线每段（取样、积分）的最大转角（rad）</summary>
        private const double MaxTurn = 0.3;

        /// <summary>
        /// Four-point Gauss–Legendre nodes on [-1,1]; the weights below sum to 2.
        /// </summary>
        private static readonly double[] GaussX =
        {
            -0.8611363115940526, -0.3399810435848563, 0.3399810435848563, 0.8611363115940526,
        };

        private static readonly double[] GaussW =
        {
            0.3478548451374538, 0.6521451548625461, 0.6521451548625461, 0.3478548451374538,
        };

        #endregion

        #region 纵断面

        /// <summary>里程 m 处的设计高程：变坡点间按直坡，内部变坡点前后 T1 内加 K·x²/2R；两端之外沿端坡延长</summary>
        private static double Height(List<Vertical_ce> vce, double m, out int index)
        {
            index = 0;
            if (vce == null || vce.Count == 0)
                return 0;
            int n = vce.Count;
            // A single grade point gives a flat profile at its height.
            if (n == 1)
                return vce[0].h;
            int j = 0;
            // j is the last grade point at or before m, never the final one, so segment j..j+1
            // always exists; before the first point j stays 0 and the first grade is extended
            // backwards.
            for (int i = 0; i < n - 1; i++)
            {
                if (vce[i].Mileage <= m)
                    j = i;
            }
            index = j;
            // At or past the last grade point, index reports the last one even though j stays one
            // below it.
            if (m >= vce[n - 1].Mileage)
                index = n - 1;
            double h = vce[j].h + Grade(vce, j + 1) * (m - vce[j].Mileage);
            // 竖曲线：j 处（m 在变坡点之后）或 j+1 处（m 在变坡点之前）
            for (int p = j; p <= j + 1; p++)
            {
                // Vertical curves exist only at interior grade points.
                if (p < 1 || p > n - 2)
                    continue;
                Vertical_ce v = vce[p];
                if (!(v.R > 0 && v.T1 > 0))
                    continue;
                // x is measured from the curve start (grade point minus T1), and the curve spans 0
                // < x < 2·T1.
                double x = m - (v.Mileage - v.T1);
                if (x <= 0 || x >= 2 * v.T1)
                    continue;
                double gIn = Grade(vce, p);
                // K = 1 (crest) gives k = -1 and K = -1 (sag) gives +1; with K = 0 the sign
                // follows the grade change, so a rising change bends upward.
                int k = v.K != 0 ? -Math.Sign(v.K) : Math.Sign(Grade(vce, p + 1) - gIn);
                // Incoming grade line through the grade point plus the ordinate. Example: h = 100,
                // gIn = 0.02, T1 = 50, R = 5000 and m at the grade point give x = 50, and a crest
                // gives 100 − 2500/10000 = 99.75.
                return v.h + gIn * (m - v.Mileage) + k * x * x / (2 * v.R);
            }
            return h;
        }

        /// <summary>变坡点 i-1 到 i 的坡度（小数）</summary>
        private static double Grade(List<Vertical_ce> vce, int i)
        {
            double dm = vce[i].Mileage - vce[i - 1].Mileage;
            // A zero chainage difference gives grade 0 instead of a division by zero.
            return dm == 0 ? 0 : (vce[i].h - vce[i - 1].h) / dm;
        }

        #endregion
    }
}
