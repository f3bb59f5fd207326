/*
 * Estimates the center and radius of a sphere of known nominal radius from points whose
 * coordinates are measured from the coordinate origin. GetCircleCenter wraps the input as one
 * group. Init then resets the shared static state, and InitPoint thins each group to about
 * ballPointRate points. InitCenter places a first center along the ray from the origin through the
 * group's first point, and AccurateCenter refines it with a shrinking grid search run by
 * TraversingCenter and settled by JudgeCenter. All state lives in static fields, so these steps
 * depend on one another's results and each call replaces the previous call's lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYVIREN_ZY.FlyGo;
using TOUModel;

namespace JALLEREN.Tool
{
    /// <summary>
    /// 根据点云数据求球心坐标.<para />
    /// 数据均已FARO坐标系为准.
    /// </summary>
    public static class GetCenter
    {
        /// <summary>
        /// 球心X坐标<para />  
        /// FARO空间坐标系
        /// </summary>
        public static double X;
        /// <summary>
        /// 球心Y坐标<para />  
        /// FARO空间坐标系
        /// </summary>
        public static double Y;
        /// <summary>
        /// 球心Z坐标<para />  
        /// FARO空间坐标系
        /// </summary>
        public static double Z;
        /// <summary>
        /// 球的半径
        /// </summary>
        public static double R;
        /// <summary>
        /// 筛选点使用比率<para />  
        /// ballPointRate表示使用点的总数<para />  
        /// </summary>
        public static double ballPointRate;
        /// <summary>
        /// 测量Faro误差，默认为四分之一Laser误差（一般取4um）
        /// </summary>
        public static double FaroDelta;
        /// <summary>
        /// 默认初始步长
        /// </summary>
        public static double stepLen;

        /// <summary>
        /// 数据初始化点集将组<para />  
        /// 存储均是FARO空间坐标<para />  
        /// 需与PointLineTotalList同时赋值（分别表示沿线上点集与球面点点集）<para />  
        /// </summary>
        public static List<List<Faro_point_withR>> PTotalList;
        /// <summary>
        /// 筛选、简化后的数据将组<para />  
        /// 可对相关简化参数进行调试<para />  
        /// </summary>
        public static List<List<Faro_point_withR>> PointTotal;
        /// <summary>
        /// 筛选后的沿线上的点
        /// </summary>
        public static List<Faro_point_withR> PLineList;
        /// <summary>
        /// 计算忽略R值时求得的球心坐标,单位:mm
        /// </summary>
        public static List<Faro_point_withR> CenterList;
        /// <summary>
        /// 遍历空间的过程中存储的错误中心
        /// </summary>
        public static List<List<Faro_point_withR>> WrongCenterList;
        /// <summary>
        /// 对应错误中心的半径值
        /// </summary>
        public static List<List<double>> WrongRList;
        /// <summary>
        /// 对应正确中心的点集
        /// </summary>
        public static List<List<Faro_point_withR>> RightPoint;
        /// <summary>
        /// 对应正确中心的半径值
        /// </summary>
        public static List<double> RightR;
        /// <summary>
        /// 邻近结果的中心点
        /// </summary>
        public static List<Faro_point_withR> RightCenter;
        /// <summary>
        /// 根据点云拟合球心
        /// 球的RR半径可选，默认0.0728
        /// </summary>
        public static void GetCircleCenter(List<Faro_point> lp, double RR = 0.0728)
        {
            // Any exception is swallowed, including the one lp[0] raises on an empty list; only
            // RightCenter and RightR are reset to empty, so the other static lists keep whatever
            // the failed run left in them.
            try
            {
                // The first point only supplies the direction InitCenter searches along, so only
                // its X, Y and Z are copied.
                Faro_point_withR lineP = new Faro_point_withR();
                lineP.X = lp[0].X;
                lineP.Y = lp[0].Y;
                lineP.Z = lp[0].Z;
                PTotalList = new List<List<Faro_point_withR>>();
                PLineList = new List<Faro_point_withR>();
                PLineList.Add(lineP);
                List<Faro_point_withR> lp_temp = new List<Faro_point_withR>();
                foreach (Faro_point item in lp)
                {
                    Faro_point_withR p_temp = new Faro_point_withR();
                    p_temp.X = item.X;
                    p_temp.Y = item.Y;
                    p_temp.Z = item.Z;
                    // R is the point's distance from the origin, which InitCenter needs for its
                    // ray–sphere intersection; a point at (3, 4, 0) gets 5.
                    p_temp.R = Math.Sqrt(item.X * item.X + item.Y * item.Y + item.Z * item.Z);
                    lp_temp.Add(p_temp);
                }
                PTotalList.Add(lp_temp);
                // Init also resets stepLen, ballPointRate and FaroDelta, so values set on those
                // fields before this call are overwritten.
                Init(RR, PTotalList, PLineList);
                InitPoint();
                InitCenter();
                AccurateCenter();
            }
            catch
            {
                RightCenter = new List<Faro_point_withR>();
                RightR = new List<double>();
            }
        }
        /// <summary>
        /// 根据点云拟合球心,默认stepLen取0.002
        /// 球的RR半径可选，默认0.0728
        /// </summary>
        public static void GetCircleCenter(List<Faro_point_withR> lp, double RR = 0.0728)
        {
            try
            {
                Faro_point_withR lineP = new Faro_point_withR();
                lineP.X = lp[0].X;
                lineP.Y = lp[0].Y;
                lineP.Z = lp[0].Z;
                PTotalList = new List<List<Faro_point_withR>>();
                PLineList = new List<Faro_point_withR>();
                PLineList.Add(lineP);
                // InitCenter reads each point's R as its distance from the origin; unlike the
                // other overload, nothing here recomputes it from X, Y and Z.
                PTotalList.Add(lp);
                Init(RR, PTotalList, PLineList);
                InitPoint();
                InitCenter();
                AccurateCenter();
            }
            catch
            {
                RightCenter = new List<Faro_point_withR>();
                RightR = new List<double>();
            }
        }
        /// <summary>
        /// <para /> 初始化所需变量
        /// R1:球的半径<para />
        /// PsTotalList:球面上的点集<para />
        /// PsLineList:沿线上的点<para />
        /// </summary>
        public static void Init(double R1,List<List<Faro_point_withR>> PsTotalList, List<Faro_point_withR> PsLineList)
        {
            R = R1;
            CenterList = new List<Faro_point_withR>();
            PTotalList = PsTotalList;
            PLineList = PsLineList;
            PointTotal = new List<List<Faro_point_withR>>();
            WrongCenterList = new List<List<Faro_point_withR>>();
            WrongRList = new List<List<double>>();
            RightPoint = new List<List<Faro_point_withR>>();
            RightR = new List<double>();
            RightCenter = new List<Faro_point_withR>();
            // stepLen is the finest grid step AccurateCenter refines to, ballPointRate the target
            // point count for InitPoint, and FaroDelta the base tolerance on the spread of
            // distances in TraversingCenter.
            stepLen = 0.002;
            ballPointRate = 60;
            FaroDelta = 0.004;
        }
        /// <summary>
        /// Point点的初始化
        /// </summary>
        public static Faro_point_withR PointInit(double x, double y, double z)
        {
            // R is not assigned here, so points built by this helper, the PointTotal copies and
            // every candidate center, carry coordinates only.
            Faro_point_withR p_temp = new Faro_point_withR();
            p_temp.X = x;
            p_temp.Y = y;
            p_temp.Z = z;
            return p_temp;
        }
        /// <summary>
        /// 对2维待差分数组内的点进行约简处理<para /> 
        /// ballPointRate表示使用点的总数<para /> 
        /// </summary>
        public static void InitPoint()
        {
            for (int i = 0; i < PTotalList.Count; i++)
            {
                // With 250 points the stride is floor(250 / 60) = 4, which keeps indices 0, 4, …,
                // 248, 63 points in all. Counts from 61 to 119 give stride 1 and keep every point.
                // Lists of 60 or fewer are left whole, which also keeps a zero stride out of the
                // modulo.
                int stride = (int)Math.Floor(PTotalList[i].Count / ballPointRate);
                if (PTotalList[i].Count > ballPointRate)
                {
                    List<Faro_point_withR> Ps = new List<Faro_point_withR>();
                    for (int j = 0; j < PTotalList[i].Count; j++)
                    {
                        if (j % stride == 0)
                            Ps.Add(PTotalList[i][j]);
                    }
                    // The thinned list replaces the group in PTotalList, so InitCenter and
                    // TraversingCenter both work on the reduced points with their R values.
                    PTotalList[i] = Ps;
                }
                List<Faro_point_withR> PsTemp = new List<Faro_point_withR>();
                foreach (Faro_point_withR item in PTotalList[i])
                {
                    // These coordinate-only copies are what RightPoint later reports for an
                    // accepted group.
                    Faro_point_withR pTemp = PointInit(item.X, item.Y, item.Z);
                    PsTemp.Add(pTemp);
                }
                PointTotal.Add(PsTemp);
            }
        }
        /// <summary>
        /// 半径的平均值
        /// </summary>
        public static double AverageList(List<double> lp, double rate1 = 0, double rate2 = 0)
        {
            double average = 0;
            // With either rate at zero the plain mean of the whole list is returned; an empty list
            // then gives NaN from 0.0 / 0.
            if (rate1 == 0 || rate2 == 0)
            {
                for (int i = 0; i < lp.Count; i++)
                {
                    average += lp[i];
                }
                average = average / lp.Count;
                return average;
            }
            else
            {
                // The caller sorts first, so this is a trimmed mean: with 63 values and rates 0.3
                // and 0.7, index_low is 19 - 1 = 18 and index_high is 44 - 1 = 43, so the 25
                // values at indices 18 to 42 are averaged.
                int index_low = (int)(lp.Count* rate1+0.5)-1;
                int index_high = (int)(lp.Count* rate2+0.5)-1;
                if(index_high> index_low)
                {
                    for (int i = index_low; i < index_high; i++)
                    {
                        average += lp[i];
                    }
                    average = average /(index_high - index_low);
                    return average;
                }
                else if(index_high == index_low)
                {
                    // When both quantiles round to the same index, that single value is returned,
                    // with -1 raised to 0; a reversed pair returns 0.
                    index_low = Math.Max(index_low,0);
                    average = lp[index_low];
                    return average;
                }
                else
                {
                    return 0;
                }
            }

        }
        /// <summary>
        /// 对p数组进行归一化，且不改变方向性
        /// </summary>
        public static double[] Normalized(double[] p)
        {
            // The array is changed in place and the same array is returned; a zero vector gives
            // NaN components.
            double Norm = Math.Sqrt((p[0] * p[0] + p[1] * p[1] + p[2] * p[2]));
            p[0] = p[0] / Norm;
            p[1] = p[1] / Norm;
            p[2] = p[2] / Norm;
            return p;
        }
        /// <summary>
        /// 获得数据中球心坐标
        /// </summary>
        public static void InitCenter()
        {
            // 非法判断
            if (PTotalList.Count != PLineList.Count)
                return;
            // If the counts differ, the method returns with CenterList empty, and AccurateCenter's
            // count check then leaves it with no work to do.
            for (int i = 0; i < PTotalList.Count; i++)
            {
                // The center is sought on the ray from the origin through this group's first
                // point, and vec is that ray's unit direction.
                double[] vec_norm = new double[3] { PLineList[i].X, PLineList[i].Y, PLineList[i].Z };
                double[] vec = Normalized(vec_norm);
                List<double> centerDistances = new List<double>();
                for (int j = 0; j < PTotalList[i].Count; j++)
                {
                    double points_R = PTotalList[i][j].R;
                    double along = vec[0] * PTotalList[i][j].X + vec[1] * PTotalList[i][j].Y + vec[2] * PTotalList[i][j].Z;
                    // Solving |P - t·vec| = R gives t = along ± sqrt(R² + along² - |P|²);
                    // halfChord is the root term and the larger t is kept. A point on the ray at
                    // distance 10 gives along = 10, halfChord = R and t = 10 + R. A negative
                    // discriminant, where the sphere around P misses the ray, is clamped so that t
                    // falls back to along.
                    double halfChord = R * R + along * along - points_R * points_R;
                    if (halfChord > 0)
                        halfChord = Math.Sqrt(halfChord);
                    else
                        halfChord = 0;
                    centerDistances.Add(along + halfChord);
                }
                centerDistances.Sort();
                // Sorting and averaging only the 30%–70% band drops outlying estimates before the
                // center is placed at that distance along vec.
                double average = AverageList(centerDistances, 0.3, 0.7);
                Faro_point_withR p_temp = PointInit(average * vec[0], average * vec[1], average * vec[2]);
                CenterList.Add(p_temp);


            }
        }
        /// <summary>
        /// 求点之间的距离
        /// </summary>
        public static double Distance(Faro_point_withR p1, Faro_point_withR p2)
        {
            double sum = Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2) + Math.Pow(p1.Z - p2.Z, 2);
            sum = Math.Sqrt(sum);
            return sum;
        }

        /// <summary>
        /// 构建遍历空间，误差条件
        /// </summary>
        public static void TraversingCenter(double xmin, double xmax, double ymin, double ymax, double zmin, double zmax, int BallID, double tempStepLen, double deltaR, out List<Faro_point_withR> MaybeCenter, out List<double> RList)
        {
            // Nodes run from each minimum up to one step past each maximum, so the box is covered
            // even when its extent is not a whole number of steps.
            MaybeCenter = new List<Faro_point_withR>();
            RList = new List<double>();
            // Each step builds a new point, and the Y step resets Z while the X step resets Y and
            // Z, so a node stored in MaybeCenter is never changed later.
            for (Faro_point_withR p = PointInit(xmin, ymin, zmin); p.X <= xmax + tempStepLen; p = PointInit(p.X + tempStepLen, ymin, zmin))
            {
                for (; p.Y <= ymax + tempStepLen; p = PointInit(p.X, p.Y + tempStepLen, zmin))
                {
                    for (; p.Z <= zmax + tempStepLen; p = PointInit(p.X, p.Y, p.Z + tempStepLen))
                    {
                        // 球上的点到中心点的距离
                        List<double> rList = new List<double>();
                        // Each node costs one distance per point, so the work grows with the point
                        // count times the cube of extent divided by step.
                        foreach (var item in PTotalList[BallID])
                        {
                            // 计算球上的点到中心点的距离
                            double r_item = Distance(item, p);
                            rList.Add(r_item);
                        }
                        // 根据Faro误差过滤点
                        rList.Sort();
                        // A node passes when the 80th and 20th percentile distances, indices 49
                        // and 12 for 63 points, differ by at most the tolerance. The tolerance is
                        // FaroDelta at the finest step and widens with the step: a step of 0.01
                        // allows 0.01 + 0.004 - 0.002 = 0.012.
                        if (rList[(int)(rList.Count * 0.8+0.5) - 1] - rList[(int)(rList.Count * 0.2+0.5) - 1] <= Math.Max(FaroDelta, tempStepLen + FaroDelta - GetCenter.stepLen))
                        {
                            // The median distance, index 31 for 63 points, is the node's radius
                            // estimate, and the node is kept only if it lies within deltaR of the
                            // nominal R.
                            double rAverage = rList[(int)(rList.Count * 0.5 + 0.5) - 1];
                            // 是否与R一致
                            if (Math.Abs(rAverage - R) < deltaR)
                            {
                                MaybeCenter.Add(p);
                                RList.Add(rAverage);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refines each initial center over rounds. Each round picks a step from the current box
        /// and runs TraversingCenter, then adjusts deltaR toward about 50 passing nodes and shrinks
        /// the box to the bounding box of the passing nodes. Each group ends in either the Right
        /// lists or the Wrong lists, never both.
        /// </summary>
        public static void AccurateCenter()
        {
            List<Faro_point_withR> MaybeCenter = new List<Faro_point_withR>();
            List<double> RList = new List<double>();
            // For R = 0.0728 the first box is about 0.0485 wide on each axis.
            double xyzDeltaBegin = Math.Max(GetCenter.R / 3, 0.02); // 设置搜寻范围，0.0728/3=0.024
            // 如果初始化是正常的
            if (CenterList.Count == PointTotal.Count)
            {
                for (int i = 0; i < CenterList.Count; i++)
                {
                    double deltaR = 0.005;
                    double tempStep = 0.03;          // 给一个较大的初始值
                    double x = CenterList[i].X;
                    double y = CenterList[i].Y;
                    double z = CenterList[i].Z;
                    double XminSearch = x - xyzDeltaBegin;
                    double XmaxSearch = x + xyzDeltaBegin;
                    double YminSearch = y - xyzDeltaBegin;
                    double YmaxSearch = y + xyzDeltaBegin;
                    double ZminSearch = z - xyzDeltaBegin;
                    double ZmaxSearch = z + xyzDeltaBegin;
                    List<Faro_point_withR> MaybeCenterTemp = new List<Faro_point_withR>();
                    List<double> RListTemp = new List<double>();
                    double StepTemp = tempStep;
                    bool isRightValue = true;
                    double deltak = 1;  // 此值用于缩放deltaR的值
                    // The loop runs at least once and ends after the round whose step is clamped
                    // to stepLen; for R = 0.0728 the first round uses min(0.0485, 0.045) / 3 =
                    // 0.015.
                    while (tempStep > stepLen)
                    {
                        // 步长设置得小一点，
                        tempStep = Math.Min(Math.Min(XmaxSearch - XminSearch, YmaxSearch - YminSearch),
                                            Math.Min(ZmaxSearch - ZminSearch, tempStep * 1.5)) / 3;   // 缩放步长，便于循环缩小
                        // A collapsed box, such as a single node with zero extent, would give a
                        // zero step; clamping keeps the grid moving and makes this round the last.
                        if (tempStep < stepLen)
                            tempStep = stepLen;
                        TraversingCenter(XminSearch, XmaxSearch, YminSearch, YmaxSearch, ZminSearch, ZmaxSearch, i, tempStep, deltaR, out MaybeCenter, out RList);
                        // Too many nodes tighten deltaR for the next round without searching
                        // again: 100 nodes give a factor of 1 - 2 × 0.3 = 0.4, and 150 or more hit
                        // the 0.1 floor. Exactly 50 nodes leave deltaR unchanged.
                        if (MaybeCenter.Count > 50)
                        {
                            deltak = Math.Max(1 - MaybeCenter.Count / 50.0 * 0.3, 0.1);	// 缩放倍数,deltaR缩小类似圆的直线规律，下限为0.1
                            deltaR *= deltak;
                        }
                        // Too few nodes widen deltaR by 50 / count, capped at 0.02, and the search
                        // is repeated at once; 25 nodes double it. With no nodes, deltaR becomes
                        // 0.02 times the factor left from an earlier round, still at most 0.02.
                        if (MaybeCenter.Count < 50)
                        {
                            if (MaybeCenter.Count > 0)
                            {
                                deltak = 50.0 / MaybeCenter.Count;	// 缩放倍数
                            }
                            else
                                deltaR = 0.02;
                            deltaR = Math.Min(deltaR * deltak, 0.02);        // 如果某次循环后球上的点的数量突然少了，则适量增大deltaR（但是不能太大），否则会引起误差扩大
                            TraversingCenter(XminSearch, XmaxSearch, YminSearch, YmaxSearch, ZminSearch, ZmaxSearch, i, tempStep, deltaR, out MaybeCenter, out RList);
                        }
                        // 设置最大最小值
                        List<double> xList = new List<double>();
                        List<double> yList = new List<double>();
                        List<double> zList = new List<double>();
                        // The passing nodes' bounding box becomes the next search box, and this
                        // round's nodes, radii and step are saved as the last good result.
                        if (MaybeCenter.Count > 0)
                        {
                            foreach (var item in MaybeCenter)
                            {
                                xList.Add(item.X);
                                yList.Add(item.Y);
                                zList.Add(item.Z);
                            }
                            XminSearch = xList.Min();
                            XmaxSearch = xList.Max();
                            YminSearch = yList.Min();
                            YmaxSearch = yList.Max();
                            ZminSearch = zList.Min();
                            ZmaxSearch = zList.Max();
                            MaybeCenterTemp = MaybeCenter;
                            RListTemp = RList;
                            StepTemp = tempStep;
                        }
                        else
                        {
                            // A round with no passing nodes stops the search and falls back to the
                            // last good result. The group is marked failed if that result's step
                            // was still coarser than stepLen, or if no round succeeded, since
                            // StepTemp starts at 0.03.
                            if (StepTemp > stepLen)
                                isRightValue = false;
                            MaybeCenter = MaybeCenterTemp;
                            RList = RListTemp;
                            break;
                        }
                    }
                    // 满足条件，可以确定球心结果
                    if (isRightValue)
                    {
                        bool isRight;
                        Faro_point_withR centerRight;
                        double rRight;
                        JudgeCenter(MaybeCenter, RList, out isRight, out centerRight, out rRight);
                        if (isRight)
                        {
                            RightCenter.Add(centerRight);
                            RightR.Add(rRight);
                            // The three Right lists stay aligned with each other, but not with the
                            // group index once any group is rejected.
                            RightPoint.Add(PointTotal[i]);
                        }
                        else
                        {
                            WrongCenterList.Add(MaybeCenter);
                            WrongRList.Add(RList);
                        }
                    }
                    else
                    {
                        // Groups that stopped early are stored with their last good nodes, which
                        // is an empty list if no round succeeded.
                        WrongCenterList.Add(MaybeCenter);
                        WrongRList.Add(RList);
                    }
                }
            }
        }
        /// <summary>
        ///  判断某段内的中心是否为满足遍历标准的中心
        /// </summary>
        public static void JudgeCenter(List<Faro_point_withR> MaybeCenter, List<double> RList, out bool isRight, out Faro_point_withR center, out double r)
        {
            // These defaults, not accepted, an empty point and zero, are also what an empty
            // candidate list returns.
            isRight = false;
            center = new Faro_point_withR();
            r = 0;
            if (MaybeCenter.Count == 0)
                return;
            double x = 0;
            double y = 0;
            double z = 0;
            for (int i = 0; i < MaybeCenter.Count; i++)
            {
                x += MaybeCenter[i].X;
                y += MaybeCenter[i].Y;
                z += MaybeCenter[i].Z;
            }
            // The center is the plain mean of the nodes: nodes at x = 0.100 and 0.104 give x =
            // 0.102.
            double xTemp = x / MaybeCenter.Count;
            double yTemp = y / MaybeCenter.Count;
            double zTemp = z / MaybeCenter.Count;
            center = PointInit(xTemp, yTemp, zTemp);
            double rSum = 0;
            foreach (double item in RList)
            {
                rSum += item;
            }
            r = rSum / RList.Count;
            // The 0.005 acceptance band is fixed here and does not depend on the deltaR the search
            // ended with, which can be as large as 0.02.
            if (Math.Abs(r - GetCenter.R) < 0.005)
            {
                isRight = true;
            }

        }
    }
}
