/*
 * Static helpers that fill in derived values on road alignment elements. Plane_ce_generate
 * completes a horizontal element list with cosine and sine of each azimuth, segment lengths and an
 * added end point. PCE_check copies Plane_CE elements into new objects, dropping zero-length ones,
 * and classifies each as straight, circular or transition curve with its turn side and length.
 * Vce_check drops empty vertical points and zeroes slopes, and Vertical_ce_generate then derives
 * slopes, curve kinds, tangent lengths, external distances and straight lengths. Sec_check sets
 * arc center, angles and length on one section element; every method except PCE_check writes into
 * the objects passed in.
 */
using Math_House;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALLEREN.Module
{
    /// <summary>
    /// 垂直参数调整器
    /// </summary>
    public class ParameterAdjust
    {
        /// <summary>
        /// 水平参数计算 从起始桩号为零点算到 起终桩号
        /// </summary>
        /// <param name="plce">一个不完整的水平参数列表</param>
        /// <returns>一个完整的水平参数列表</returns>
        public static List<Math_House.Plane_ce> Plane_ce_generate(List<Math_House.Plane_ce> plce)
        {
            // The same list is used, not a copy, so the caller's list gets the extra end element
            // and the updated fields too.
            List<Math_House.Plane_ce> Plane_ce_list = plce;

            #region 逻辑补充
            // An empty list is returned unchanged with no end point added.
            if (plce.Count > 0)
            {
                foreach (var item in Plane_ce_list)
                {
                    item.La_cos = Math.Cos(item.Azimuthan);
                    item.La_sin = Math.Sin(item.Azimuthan);
                    // When both radii are equal and no radius is set yet, that shared radius
                    // becomes R.
                    if (item.R1 == item.R2 && item.R == 0) item.R = item.R1;
                }
                //添加终点数据
                Math_House.Plane_ce Pce_last = new Plane_ce
                {
                    Mileage = plce[plce.Count - 1].Mileage + plce[plce.Count-1].Ls,
                    Azimuthan = plce[plce.Count - 1].Azimuthan,
                };
                // Ls is the mileage gap to the next element in list order, and sorting happens
                // only at the end, so the input is expected already ordered by Mileage. The last
                // input element keeps its own Ls, which also fixed the end mileage above.
                for (int i = 0; i < Plane_ce_list.Count-1; i++)
                {
                    Plane_ce_list[i].Ls = Plane_ce_list[i + 1].Mileage - Plane_ce_list[i].Mileage;
                }
                Pce_last.La_cos = Math.Cos(Pce_last.Azimuthan);
                Pce_last.La_sin = Math.Sin(Pce_last.Azimuthan);
                Pce_last.Ls = 0;
                // The end point is projected from the last element along its azimuth by its Ls.
                // Example: X=1000, Ls=300, azimuth 0 gives end X=1300 at mileage last+300.
                Pce_last.X = plce[plce.Count-1].X + plce[plce.Count - 1].Ls * Pce_last.La_cos;
                Pce_last.Y = plce[plce.Count-1].Y + plce[plce.Count - 1].Ls * Pce_last.La_sin;

                // The end element has Ls 0, so it only marks where the line stops.
                Plane_ce_list.Add(Pce_last);
                //按照里程排序
                return Plane_ce_list.OrderBy(p => p.Mileage).ToList();
            }
            return Plane_ce_list;
            #endregion
        }

        /// <summary>
        /// 水平设计转full
        /// </summary>
        /// <param name="plce"></param>
        /// <returns></returns>
        public static List<Plane_CE> PCE_check(List<Plane_CE> plce)
        {
            //加个按桩号排序
            List<Plane_CE> p_ce = new List<Plane_CE>();//返回值集合
            // Sorting first keeps the output ordered and lets the end-filling pass below pair each
            // element with the one that follows it.
            plce = plce.OrderBy(l => l.Mileage).ToList();
            foreach (var a in plce)
            {
                //线长为零的，是无效数据，不添加
                if (a.start_x == a.end_x && a.start_y == a.end_y) continue;
                // Each kept element becomes a new Plane_CE, so the input objects are left
                // unchanged.
                Plane_CE ce = new Plane_CE
                {
                    Mileage = a.Mileage,
                    start_x = a.start_x,
                    start_y = a.start_y,
                    end_x = a.end_x,
                    end_y = a.end_y,
                    circle_x = a.circle_x,
                    circle_y = a.circle_y,
                    dirEnd = a.dirEnd,
                    length = a.length,
                    radiusEnd = a.radiusEnd,
                    radiusStart = a.radiusStart,
                    dirStart = a.dirStart
                };
                //根号算的距离和用td2算的不相等，前者大于后者，把前者赋值给线长后连线会错位
                double directionDiffer = ce.dirEnd - ce.dirStart;
                // An infinite start or end radius marks a transition curve. For these the side
                // comes only from the change in direction angle.
                if (double.IsPositiveInfinity(a.radiusStart))//s = end;
                {
                    ce.LineType = Kind_pcs.缓和曲线;
                    // A change between 0 and π, or below -π, is labeled 右. The second case covers
                    // a wrap past zero. Example: dirStart 6.11, dirEnd 0.17 gives -5.94, which is
                    // below -π, so it counts as 右.
                    if (directionDiffer > 0 && directionDiffer < Math.PI || directionDiffer < -Math.PI)//右
                    {
                        ce.l_r = L_R.右;
                    }
                    else//左
                    {
                        ce.l_r = L_R.左;
                    }
                }
                else if (double.IsPositiveInfinity(a.radiusEnd))//end = s
                {
                    ce.LineType = Kind_pcs.缓和曲线;
                    if (directionDiffer > 0 && directionDiffer < Math.PI || directionDiffer < -Math.PI)//右
                    {
                        ce.l_r = L_R.右;
                    }
                    else//左
                    {
                        ce.l_r = L_R.左;
                    }
                }
                else if (a.radiusStart > 0)
                {
                    // A finite positive start radius is a circular curve. Its side comes from
                    // where the center lies relative to the start direction.
                    ce.LineType = Kind_pcs.一般圆曲线;
                    //左右
                    //DirToCenter1方向角
                    var dirToCircle1 = Math.Atan2(a.circle_y - a.start_y, a.circle_x - a.start_x);
                    if (dirToCircle1 < 0)
                        dirToCircle1 = 2 * Math.PI + dirToCircle1;
                    //切点的方向角 减去 切点1得方向角 小于π 则是左偏 大于π 则是右偏
                    var dirDiffer = dirToCircle1 - ce.dirStart;
                    if (dirDiffer < 0)
                        dirDiffer += 2 * Math.PI;
                    if (dirDiffer < Math.PI)//右
                    {
                        ce.l_r = L_R.右;
                    }
                    else
                    {
                        ce.l_r = L_R.左;
                    }
                    // For a left turn the angle difference is negated, and a negative result is
                    // wrapped by 2π, so the deflection is always in 0..2π.
                    if (ce.l_r == L_R.左) directionDiffer = -directionDiffer;//左偏方向角减小
                    if (directionDiffer < 0)
                    {
                        directionDiffer += 2 * Math.PI;
                    }
                    // Example: R=500, dirStart 0.2, dirEnd 0.5, turning 右 gives a deflection of
                    // 0.3 and a length of 150.
                    ce.length = ce.radiusStart * directionDiffer;//一展开就是长度(计算方法同逻辑)
                }
                else
                {
                    ce.LineType = Kind_pcs.直线;
                    ce.radiusStart = 0;
                    ce.radiusEnd = 0;
                    // Any other radius, zero or negative, is treated as a straight line with both
                    // radii zeroed.
                    ce.length = Math.Sqrt((ce.end_x - ce.start_x) * (ce.end_x - ce.start_x) + (ce.end_y - ce.start_y) * (ce.end_y - ce.start_y));//根号计算的长度和td2计算的长度不同，大于后者
                }
                p_ce.Add(ce);
            }
            // An element whose end is exactly (0,0) takes the next element's start as its end, so
            // the pieces join.
            p_ce = p_ce.OrderBy(l => l.Mileage).ToList();
            //end从下一条线的起点开始
            for (int i = 1; i < p_ce.Count; i++)
            {
                if (p_ce[i - 1].end_x == 0 && p_ce[i - 1].end_y == 0)
                {
                    p_ce[i - 1].end_x = p_ce[i].start_x;
                    p_ce[i - 1].end_y = p_ce[i].start_y;
                }
            }
            return p_ce;
        }

        /// <summary>
        /// 根据保存的竖曲线元素 转  完全的竖曲线元素
        /// </summary>
        /// <param name="vce">保存的竖曲线元素 set</param>
        /// <returns>完全的竖曲线元素</returns>
        public static List<Math_House.Vertical_ce> Vce_check(List<Math_House.Vertical_ce> vce)
        {
            // Points whose length and slope are both zero are dropped. Every kept point has Slope
            // reset to 0, so Vertical_ce_generate recomputes it from elevations.
            List<Math_House.Vertical_ce> v_ce = new List<Math_House.Vertical_ce>();
            foreach (var a in vce)
            {
                //如果线长和坡度全是零就放弃，是无效数据，不用添加
                if(a.Line_Length == 0 && a.Slope == 0) continue;
                a.Slope = 0;
                v_ce.Add(a);
            }

            return v_ce;
        }

        /// <summary>
        /// 竖曲线计算
        /// </summary>
        /// <param name="vce"></param>
        /// <returns></returns>
        public static List<Math_House.Vertical_ce> Vertical_ce_generate(List<Math_House.Vertical_ce> vce)
        {
            //线间的坡度
            for (int i = 1; i < vce.Count; i++)
            {
                if (vce[i].Slope == 0)
                {
                    // Slope is a percentage from the previous point. Example: h 100 to 103 over
                    // 200 m of mileage gives 1.5. The first point's slope is never computed here.
                    vce[i].Slope = (vce[i].h - vce[i - 1].h) / (vce[i].Mileage - vce[i - 1].Mileage) * 100;
                }
            }
            //线元索引
            for (int i = 0; i < vce.Count - 1; i++)
            {
                // A rising slope at the next point marks a concave curve (K=-1), otherwise a
                // convex one (K=1). The last point gets no kind.
                if (vce[i + 1].Slope > vce[i].Slope)
                {
                    vce[i].Kind_vce = Kind_vce.凹曲线;
                    vce[i].K = -1;
                }
                else
                {
                    vce[i].Kind_vce = Kind_vce.凸曲线;
                    vce[i].K = 1;
                }
            }
            //切线长计算
            for (int i = 1; i < vce.Count - 1; i++)
            {
                if (vce[i].T1 == 0 && vce[i].R > 0)
                {
                    double gradeDiff = Math.Abs(vce[i + 1].Slope - vce[i].Slope) / 100;

                    // Example: R=10000 with slopes 1.5 and -0.5 gives a grade difference of 0.02
                    // and T1=100. Only interior points with no T1 yet are filled.
                    vce[i].T1 = vce[i].R * gradeDiff / 2;
                }
            }
            for (int i = 0; i < vce.Count; i++)
            {
                if (vce[i].T1 > 0 && vce[i].T2 == 0)
                    vce[i].T2 = vce[i].T1;
                // The external distance E = T1²/(2R). Example: T1=100, R=10000 gives E=0.5. T2
                // defaults to T1, making the curve symmetric.
                if (vce[i].T1 > 0 && vce[i].R > 0 && vce[i].E == 0)
                    vce[i].E = vce[i].T1 * vce[i].T1 / 2 / vce[i].R;
                if (i > 0 && vce[i].Line_Length == 0)
                {
                    // The straight between curves is the mileage gap minus this point's T1 and the
                    // previous T2. Example: 400-100-80=220.
                    vce[i].Line_Length = vce[i].Mileage - vce[i - 1].Mileage - vce[i].T1 - vce[i - 1].T2;
                }
            }
            return vce;
        }

        /// <summary>
        /// 检查断面类
        /// </summary>
        /// <param name="se"></param>
        public static void Sec_check(Math_House.Section_element se)
        {
            // A positive R is an arc through the start and end points. R of 0 is a straight, and a
            // negative R leaves the element unchanged.
            if (se.R > 0)
            {
                double dx = se.End_x - se.Start_x;
                double dy = se.End_y - se.Start_y;
                double d12 = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
                // The center lies on the chord's perpendicular bisector at distance m. When the
                // chord is longer than 2R, the value is clamped to 0 and the center falls at the
                // chord midpoint.
                double m = Math.Sqrt(Math.Max(0, se.R * se.R - d12 * d12/4));

                // Example: R=5, start (0,0), end (6,0) gives d12=6 and m=4. 右镶边 puts the center at
                // (3,4), and any other kind puts it at (3,-4).
                if (se.kind == Kind_se.右镶边)
                {
                    se.Center_x = (se.Start_x + se.End_x) / 2 - dy * m / d12;
                    se.Center_y = (se.Start_y + se.End_y) / 2 + dx * m / d12;
                }
                else
                {
                    se.Center_x = (se.Start_x + se.End_x) / 2 + dy * m / d12;
                    se.Center_y = (se.Start_y + se.End_y) / 2 - dx * m / d12;
                }
                // Start_a is measured toward the End point and End_a toward the Start point, and
                // End_a is raised by 2π if needed so the sweep is positive. With the center (3,4)
                // above, the sweep is about 5.0 rad and the length about 25.
                se.Start_a = Math.Atan2(se.End_y - se.Center_y, se.End_x - se.Center_x);
                if (se.Start_a < 0)
                {
                    se.Start_a += 2 * Math.PI;
                }
                se.End_a = Math.Atan2(se.Start_y - se.Center_y, se.Start_x - se.Center_x);
                if (se.End_a < 0)
                {
                    se.End_a += 2 * Math.PI;
                }
                if (se.End_a < se.Start_a)
                {
                    se.End_a += 2 * Math.PI;
                }
                se.Length = se.R * (se.End_a - se.Start_a);
            }
            else if (se.R == 0)
            {
                // For a straight, both angles are the chord direction in 0..2π, and Vx, Vy hold
                // the unnormalized direction vector.
                se.Start_a = Math.Atan2(se.End_y - se.Start_y, se.End_x - se.Start_x);
                if (se.Start_a < 0)
                {
                    se.Start_a += 2 * Math.PI;
                }
                se.End_a = se.Start_a;

                se.Length = Math.Sqrt(Math.Pow(se.End_x - se.Start_x, 2) + Math.Pow(se.End_y - se.Start_y, 2));
                se.Vx = se.End_x - se.Start_x;
                se.Vy = se.End_y - se.Start_y;
            }
        }

       
    }

}
