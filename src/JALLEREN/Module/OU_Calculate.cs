/*
 * Projects scanned 3D points into the plane of the tunnel cross-section and turns them into
 * cross-section results. Cal_CQ uses PCE and VCE to get a mileage and the point's position
 * relative to the alignment and design height, then uses SU.Ds to get the offsets from the design
 * section. Cal_Quantity and Cal_SecOU take those points and group them by stepped mileage. For
 * each group they extract an outline around the focus of SU.Ds, in two ways: one point per fixed
 * angular slot, and the outer envelope per 5° sector. Cal_Quantity then draws an image and builds
 * a SectionReport for each mileage, while Cal_SecOU fills a table of areas and end-area volumes.
 * PCE, VCE and SU must be set before use, and results come back through SPS, strMessage and table.
 */
using System;
using System.Collections.Generic;
using TOUModel;
using Math_House;
using System.Linq;
using Newtonsoft.Json;
using JALLEREN.Tool;
using System.Windows;
namespace JALLEREN.Module
{
    public class OU_Calculate
    {

        /// <summary>
        /// Plane curve elements that CoordsToMileage_Index_00 searches to turn a point's X, Y into
        /// a mileage, a foot point and a heading pair (co, sita).
        /// </summary>
        public List<Plane_ce> PCE;
        /// <summary>
        /// Vertical curve elements that MileageToHeight_Index_1 searches for the design height at a
        /// mileage; Cal_CQ subtracts that height from Z.
        /// </summary>
        public List<Vertical_ce> VCE;
        /// <summary>
        /// Ds supplies Focus_X/Focus_Y, the centre of every angular binning here, and is passed to
        /// Get_Ls1 and the area routines; Sec_elementes is used for drawing, area and perimeter.
        /// </summary>
        public Section_Unit SU;
        /// <summary>Cal_Quantity 的断面报告、失败里程信息与断面图文件夹；Cal_SecOU 的方量表</summary>
        public List<SectionReport> SPS;
        /// <summary>
        /// Built by Cal_Quantity and Cal_SecOU as a fixed prefix followed by each mileage whose
        /// section failed, separated by spaces.
        /// </summary>
        public string strMessage;
        /// <summary>
        /// Filled by Cal_SecOU: one row per station plus a final totals row, nine columns of text
        /// formatted to three decimals.
        /// </summary>
        public string[,] table;
        /// <summary>
        /// Folder prefix for section images; Cal_Quantity appends "//", a label with the mileage,
        /// and ".tiff".
        /// </summary>
        public string SavePath = "D://Test";
        /// <summary>
        /// 计算岔缺
        /// </summary>
        /// <param name="p"></param>
        /// <param name="m"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        /// <param name="index3"></param>
        /// <param name="UMax"></param>
        /// <param name="OMax"></param>
        /// <returns></returns>
        public Tunnel_point Cal_CQ(Faro_point p, ref double m, ref int index1, ref int index2, ref int index3, double UMax = 1, double OMax = 1)
        {
            // A Tunnel_point left at its defaults is returned when any of the three lookups fails,
            // so the result alone does not show which step failed.
            var retP = new Tunnel_point();
            double x0, y0, sita, h0, ds, co, xe;
            if (Curve_element_calculation.CoordsToMileage_Index_00(PCE, p.X, p.Y, out x0, out y0, out co, out sita, out index1, ref m))
            {
                if (Curve_element_calculation.MileageToHeight_Index_1(VCE, m, out index3, out h0))
                {
                    // Treating (co, sita) as the heading direction, xs is the offset dotted with
                    // the left normal (-sita, co), so points left of the line get positive xs.
                    // Example: co=1, sita=0, offset (3, 2) gives xs=2.
                    double xs = -sita * (p.X - x0) + co * (p.Y - y0);
                    double ys = p.Z - h0;
                    // index2 restarts at 0 for every point, so the section search always begins at
                    // the first design element, while index1 and index3 are handed back to the
                    // caller.
                    index2 = 0;
                    if (Section_calculation.Getds_Index_0(SU.Ds, xs, ys, UMax, OMax, ref index2, out ds, out xe))
                    {
                        retP.Mileage = m;
                        retP.Xs = (float)xs;
                        retP.Ys = (float)ys;
                        retP.xe = (float)xe;
                        retP.ds = (float)ds;
                    }
                }
            }
            return retP;
        }
        /// <summary>
        /// 计算里程范围内的岔缺
        /// </summary>
        /// <param name="p"></param>
        /// <param name="M_limit"></param>
        /// <param name="m"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        /// <param name="index3"></param>
        /// <param name="UMax"></param>
        /// <param name="OMax"></param>
        /// <returns></returns>
        public Tunnel_point Cal_CQ(Faro_point p, double[] M_limit, ref double m, ref int index1, ref int index2, ref int index3, double UMax = 1, double OMax = 1)
        {
            var retP = new Tunnel_point();
            double x0, y0, sita, h0, ds, co, xe;
            if (Curve_element_calculation.CoordsToMileage_Index_00(PCE, p.X, p.Y, out x0, out y0, out co, out sita, out index1, ref m))
            {
                // The range is inclusive and expects M_limit[0] <= M_limit[1]. A point outside it
                // has already updated m and index1 through the ref parameters before the default
                // point is returned.
                if (m > M_limit[1] || m < M_limit[0]) return retP;
                if (Curve_element_calculation.MileageToHeight_Index_1(VCE, m, out index3, out h0))
                {
                    double xs = -sita * (p.X - x0) + co * (p.Y - y0);
                    double ys = p.Z - h0;
                    index2 = 0;
                    if (Section_calculation.Getds_Index_0(SU.Ds, xs, ys, UMax, OMax, ref index2, out ds, out xe))
                    {
                        retP.Mileage = m;
                        retP.Xs = (float)xs;
                        retP.Ys = (float)ys;
                        retP.xe = (float)xe;
                        retP.ds = (float)ds;
                    }
                }
            }
            return retP;
        }
        /// <summary>
        /// 计算断面岔缺
        /// </summary>
        /// <param name="NT_ps"></param>
        /// <param name="SPM">断面信息</param>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <param name="ms">步进</param>
        /// <param name="h0">高度限制</param>
        public void Cal_Quantity(NTunnel_point NT_ps, SectionReport SPM, double m1, double m2, double ms, double h0)
        {
            var n = NT_ps.Num;
            string savePath = SavePath;
            strMessage = "获取断面失败里程：";
            var m = m1;
            var DP = new DrawPhoto();
            // SPS and strMessage are replaced on every call, so results of a previous run are
            // dropped.
            SPS = new List<SectionReport>();
            List<List<OU_point>> lpss = new List<List<OU_point>>();
            var ms1 = new List<double>();
            int sectionCount = 0;

            //划分断面数据
            while ((m - m1) * (m - m2) <= 0)
            {
                // Stations continue while (m - m1)(m - m2) <= 0, that is while m lies between m1
                // and m2 inclusive in either direction. Example: m1=100, m2=101, ms=0.5 gives 100,
                // 100.5, 101; at 101.5 the product is 0.75 and the loop stops. Deriving m from m1
                // + count*ms keeps rounding error from adding up.
                ms1.Add(m);
                lpss.Add(new List<OU_point>());
                sectionCount++;
                m = m1 + sectionCount * ms;
            }

            for (int i = 0; i < n; i++)
            {
                if (NT_ps.Ys[i] < h0)
                    continue;//弃用
                for (int j = 0; j < sectionCount; j++)
                {

                    // A point joins only the first station within 0.01 of its mileage; points
                    // between stations belong to none.
                    if (Math.Abs(NT_ps.Mileage[i] - ms1[j])<0.01)
                    {
                        lpss[j].Add(new OU_point() { Xs = NT_ps.Xs[i], Ys = NT_ps.Ys[i], Mileage = NT_ps.Mileage[i], xe = NT_ps.xe[i], ds = NT_ps.ds[i] });
                        break;
                    }
                }
            }

            for (int k = 0; k < sectionCount; k++)
            {
                //完成断面数据获取
                m = ms1[k];
                List<Point_Pair> tp_all;
                List<Tunnel_point> tps;
                // Get_Section keeps one point per 4.5° slot for the outline. With fewer than 10
                // points at the station it fails, and the mileage is added to strMessage.
                if (!Get_Section(lpss[k], out tp_all, out tps))
                {
                    strMessage += " " + m.ToString();
                    m += ms;
                    continue;

                }
                
                //绘制大面图形
                List<Point_Pair> tp_all1;
                List<Tunnel_point> tps_Area;
                // A second pass over the same points keeps the outer envelope. Both the overall
                // figure and the area and perimeter use this envelope.
                if (!GetSectionPhoto(lpss[k], out tp_all1, out tps_Area))
                {
                    strMessage += " " + m.ToString();
                    m += ms;
                    continue;

                }
                string faceSavePath = savePath + "//里程：" + m.ToString()+".tiff";//断面图片地址
                // A pair is kept only when both Y1 and Y2 lie more than 0.001 above h0; the
                // statistics below use these filtered pairs.
                tp_all = tp_all.FindAll(l => l.Y1 > h0+0.001 & l.Y2 > h0+0.001).ToList();
                tp_all1 = tp_all1.FindAll(l => l.Y1 > h0 + 0.001 & l.Y2 > h0 + 0.001).ToList();
                DP.GetSection_ForAll(tp_all, tp_all1, SU.Sec_elementes, faceSavePath, SupportMath.ToMileageStr(m, 3, "K"));




                //计算断面面积体积信息
                var report = new SectionReport()
                {
                    Project = SPM.Project,
                    Road = SPM.Road,
                    ProMessage = SPM.ProMessage,
                    DoPerson = SPM.DoPerson,
                    DoCompany = SPM.DoCompany,
                    DoDate = SPM.DoDate,
                    DoMessage = SPM.DoMessage,
                    SavePhotoPath = faceSavePath
                };
                // This needs at least one pair left after the filter. Otherwise Count is zero and
                // Min and Max throw InvalidOperationException on the empty list. CQ_mean is the
                // mean of the signed ds values.
                var CQ_mean = tp_all.Sum(l => l.ds) / tp_all.Count;
                var Q_max = tp_all.Min(l => l.ds);
                var C_max = tp_all.Max(l => l.ds);
                // Clamping keeps C_max at or above 0 and Q_max at or below 0 before its magnitude
                // is stored. Example: ds from -0.03 to 0.12 gives C_max 0.12 and Q_max 0.03; if
                // every ds is negative, C_max is 0.
                if (C_max < 0) C_max = 0;
                if (Q_max > 0) Q_max = 0;
                report.Mileage = m;
                report.C_max = C_max;
                report.Q_max = Math.Abs(Q_max);
                report.CQ_mean = CQ_mean;
                // The design area depends only on SU.Ds and h0, so every station gets the same
                // value.
                report.Area_Design = Section_calculation.Get_DesignArea_up(SU.Ds, h0);
                Section_calculation.Get_ActualArea(SU.Sec_elementes, tps_Area, out double S, out double S1, out double S2, h0);
                Section_calculation.Get_Perimeter(SU.Sec_elementes, tps_Area, h0, out double Length, out double Length1);
                report.Area_Real = S;
                report.Area_More = S1;
                // S2 is reported with its sign flipped.
                report.Area_Less = -S2;
                report.Perimeter_Design = Length;
                report.Perimeter_Real = Length1;
                SPS.Add(report);
            }
            if(SPS.Count==0)
            {
                strMessage += "。所选间隔区域无任何断面数据，请检查数据或选取其它取值范围";
            }
        }



        /// <summary>
        /// 计算大断面
        /// </summary>
        /// <param name="NT_ps"></param>
        /// <param name="m1"></param>
        /// <param name="m2"></param>
        /// <param name="mq">绘图步进</param>
        /// <param name="h0">高度</param>
        public void Cal_SecOU(NTunnel_point NT_ps, double m1, double m2, double mq, double h0)
        {        

            var lpSec = new List<List<OU_point>>();

            var n = NT_ps.Num;
            strMessage = "获取断面失败里程：";
            // Example: m1=100, m2=101.2, mq=0.5 gives span 1.2, ceil(2.4)=3 and rowCount 4, for
            // stations 100, 100.5, 101 and 101.2.
            double span = m2 - m1;
            int rowCount = (int)Math.Ceiling(span / mq) + 1;

            //Excel
            table = new string[rowCount + 1, 9];
            // m_last starts as NaN to mark that no station has succeeded yet, so the first
            // successful row gets no length or volume.
            double s_last=0, pm_last=0, wj_last=0, s = 0, m_last = double.NaN;
            double[] totals = new double[9];
            var m = m1;

            var ms1 = new List<double>();

            // start stays 0, so index k+start below is just k.
            int start = 0;
            int sectionCount = 0;
            //划分断面数据

            for (int i = 0; i < rowCount; i++)
            {
                // The last station is set to m2 exactly, so the end is covered even when the span
                // is not a multiple of mq.
                if (i < rowCount-1)
                    m = m1 + i * mq;
                else
                    m = m2;
                ms1.Add(m);
                lpSec.Add(new List<OU_point>());
                sectionCount++;
            }
            for (int i = 0; i < n; i++)
            {
                if (NT_ps.Ys[i] < h0)
                    continue;//弃用
                for (int j = start; j < sectionCount; j++)
                {
                    // This tolerance is 0.005, half the one used in Cal_Quantity.
                    if (Math.Abs(NT_ps.Mileage[i] - ms1[j])<0.005)
                    {
                        lpSec[j].Add(new OU_point() { Xs = NT_ps.Xs[i], Ys = NT_ps.Ys[i], Mileage = NT_ps.Mileage[i], xe = NT_ps.xe[i], ds = NT_ps.ds[i] });
                        break;
                    }
                }
            }

            //完成断面数据获取
            for (int k = 0; k < rowCount; k++)
            {
                m = ms1[k + start];
                table[k, 0] = String.Format("{0:N3}", m);
                //绘制大断面图形
                List<Point_Pair> tp_all1;
                List<Tunnel_point> tps_Area;
                // A failed station keeps only its mileage in column 0 and leaves m_last unchanged.
                // The next successful row's length and volumes therefore span the gap.
                if (!GetSectionPhoto(lpSec[k+start], out tp_all1, out tps_Area))
                {
                    strMessage += " " + m.ToString();
                    continue;
                }
                //去除h0以下部分
                tps_Area = tps_Area.FindAll(l => l.Ys >= h0).ToList();

                //Excel计算
                Section_calculation.Get_ActualArea(SU.Sec_elementes, tps_Area, out s, out var s1, out var s2, h0);
                // This value is the same for every row, so column 2's total is rowCount times it
                // only if no station fails.
                double perdesign = Section_calculation.Get_DesignArea_up(SU.Ds, h0);
                table[k, 1] = s.ToString("N3");//s
                table[k, 2] = perdesign.ToString("N3");//s-c
                table[k, 3] = s1.ToString("N3");//s1
                table[k, 4] = (-s2).ToString("N3");//s2

                totals[1] += s;
                totals[2] += perdesign;
                totals[3] += s1;
                // The total subtracts s2, matching the negated value shown in column 4.
                totals[4] -= s2;
                if (!double.IsNaN(m_last))
                {
                    table[k, 5] = (m - m_last).ToString("N3");//s_len
                    totals[5] += m - m_last;
                    // Average end area: the mean of this and the previous area times the distance.
                    // Example: 50 and 52 over 0.5 gives 25.5.
                    table[k, 6] = ((s_last + s) * (m - m_last) / 2).ToString("N3");//s_V
                    totals[6] += (s_last + s) * (m - m_last) / 2;
                    table[k, 7] = ((pm_last + s1) * (m - m_last) / 2).ToString("N3");//s_V1
                    totals[7] += (pm_last + s1) * (m - m_last) / 2;
                    // wj_last holds the previous -s2, so this averages negated s2 values, as
                    // column 4 does.
                    table[k, 8] = ((wj_last - s2) * (m - m_last) / 2).ToString("N3");//s_V2
                    totals[8] += (wj_last - s2) * (m - m_last) / 2;
                }           
                m_last = m;
                s_last = s;
                pm_last = s1;
                wj_last =  -s2;

            }
            lpSec = new List<List<OU_point>>();

            // The last row holds the label and the sums; totals[0] stays unused.
            table[rowCount, 0] = "合计";
            table[rowCount, 1] = totals[1].ToString("N3");
            table[rowCount, 2] = totals[2].ToString("N3");
            table[rowCount, 3] = totals[3].ToString("N3");
            table[rowCount, 4] = totals[4].ToString("N3");
            table[rowCount, 5] = totals[5].ToString("N3");
            table[rowCount, 6] = totals[6].ToString("N3");
            table[rowCount, 7] = totals[7].ToString("N3");
            table[rowCount, 8] = totals[8].ToString("N3");            
        }
        /// <summary>
        /// 断面计算
        /// </summary>
        /// <param name="lp1"></param>
        /// <param name="tp"></param>
        /// <param name="tps"></param>
        /// <returns></returns>
        public bool GetSectionPhoto(List<OU_point> lp1, out List<Point_Pair> tp, out List<Tunnel_point> tps)
        {   
            tp = new List<Point_Pair>();
            tps = new List<Tunnel_point>();
            // With fewer than 10 points, both outputs stay empty and false is returned. Otherwise
            // the result is always true.
            if (lp1.Count < 10)
                return false;
            GetTPS(lp1,out tps);            
            tp = Section_calculation.Get_Ls1(SU.Ds, tps);
            return true;
        }

        /// <summary>
        /// Filters points in two passes over the same list, keeping those on the outer edge of each
        /// 5° sector around the design focus. Returns true every time.
        /// </summary>
        public  bool GetTPS(List<OU_point> lp,out List<Tunnel_point> tps)
        {       
            tps = new List<Tunnel_point>();
            double x0 = SU.Ds.Focus_X, y0 = SU.Ds.Focus_Y;
            // 72 sectors of 5°. Index floor((1 + atan/π)*36) puts -180° in sector 0, 0° in 36, and
            // straight up (atan=π/2) in 54.
            var maxds = new double[72];           
            foreach (var item in lp)
            {
                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);
                if (maxds[index] < ds1)
                    maxds[index] = ds1;
            }
            foreach (var item in lp)
            {
                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);
                
                // The 2.5 margin is on squared distance. Example: a sector maximum of 25 (radius
                // 5) keeps points with ds1 above 22.5, a radius above about 4.74.
                if (Math.Abs(maxds[index] - ds1) < 2.5)
                {
                    var tp1 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = 0 };
                    tps.Add(tp1);
                }

            }
            return true;
        }


        /// <summary>
        /// Samples the outline by angle around the design focus, keeping at most one point per
        /// 360/80 = 4.5° slot. Returns false when there are fewer than 10 points.
        /// </summary>
        public bool Get_Section(List<OU_point> lp1, out List<Point_Pair> tp, out List<Tunnel_point> tps)
        {
            tp = new List<Point_Pair>();
            tps = new List<Tunnel_point>();
            // Sorting by xe means that in each slot the qualifying point with the smallest xe
            // wins.
            List<OU_point> lp = lp1.OrderBy(l => l.xe).ToList();

            if (lp.Count < 10)
                return false;
            double x0 = SU.Ds.Focus_X, y0 = SU.Ds.Focus_Y;
            int dsNum = 80;
            var taken = new double[dsNum];
            foreach (var item in lp)
            {
                //计算幅角
                var angle = Math.Atan2(item.Ys - y0, item.Xs - x0) * 180 / Math.PI;
                if (angle < 0)
                    angle += 360;
                // A point counts only within 0.1° of a slot's centre angle. Example: 9.05° gives
                // 9.05*80/360 ≈ 2.01, rounded to 2, centre 9°, within tolerance; 9.2° is 0.2° off
                // and is skipped.
                if (Math.Abs(angle - Math.Round(angle * dsNum / 360) * 360 / dsNum) < 0.1)
                {
                    //根据幅角计算索引
                    var index = (int)Math.Round((angle * dsNum / 360));
                    // Angles within 0.1° below 360 round to 80 and are skipped, not wrapped to
                    // slot 0; for example 359.95° gives 79.99, which rounds to 80.
                    if (index > dsNum - 1)
                    {
                        continue;

                    }
                    if (taken[index] == 1)
                    {
                        continue;
                    }
                    taken[index] = 1;
                    // Color carries the slot index.
                    var tp1 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = index };
                    tps.Add(tp1);
                }

            }
            tp = Section_calculation.Get_Ls1(SU.Ds, tps);
            return true;
        }
        /// <summary>
        /// 获取断面的杂点图形
        /// </summary>
        /// <param name="m"></param>
        /// <param name="lpnum"></param>
        /// <param name="lpxs"></param>
        /// <param name="lpys"></param>
        /// <param name="lpmileage"></param>
        /// <param name="lph"></param>
        /// <param name="lpds"></param>
        /// <param name="tp_all">断面杂点</param>
        /// <param name="tps">断面围线点</param>
        /// <param name="tp_Area">断面围线点3D坐标，带里程</param>
        /// <param name="h0">限制高度</param>
        /// <param name="dsNum">断面设计值划分个数</param>
        /// <param name="dm">断面设计值取值里程范围</param>
        /// <returns></returns>
        public bool GetSectionPhoto(double m, int lpnum, float[] lpxs, float[] lpys, double[] lpmileage, float[] lph, float[] lpds, out List<Point_Pair> tp_all, out List<Point_Pair> tps, out List<Tunnel_point> tp_Area, double h0 = 0, int dsNum = 80, double dm = 0.005)
        {
            tp_all = new List<Point_Pair>();
            tps = new List<Point_Pair>();
            tp_Area = new List<Tunnel_point>();
            List<Tunnel_point> lp = new List<Tunnel_point>();
            List<Tunnel_point> lp2 = new List<Tunnel_point>();
            
            // Two windows around m. With the default dm=0.005 and m=100, lp takes mileages 99.99
            // to 100.01 for the envelope, and lp2 takes 99.995 to 100.005 for slot sampling.
            for (int i = 0; i < lpnum; i++)
            {
                if (lpmileage[i] < m - dm * 2)
                    continue;
                if (lpmileage[i] > m + dm * 2)
                    continue;
                if (lpys[i] < h0)
                    continue;
                lp.Add(new Tunnel_point() { Xs = lpxs[i], Ys = lpys[i], xe = lph[i], Mileage = lpmileage[i], ds = lpds[i] });

                // Every point in lp2 is also in lp, so lp is never smaller.
                if (lpmileage[i] < m - dm || lpmileage[i] > m + dm)
                    continue;
                lp2.Add(new Tunnel_point() { Xs = lpxs[i], Ys = lpys[i], xe = lph[i], Mileage = lpmileage[i], ds = lpds[i] });

            }
            
            //根据大断面面积计算面积信息，分配计算范围
            if (lp2.Count < 10)
                return false;
            // Since lp2 has at least 10 points and lp contains it, Get_Section's own count check
            // always passes and its result is not needed. Sorting lets the smallest xe win each
            // slot.
            lp2 = lp2.OrderBy(l => l.xe).ToList();

            Get_Section(dsNum, lp, lp2, out tp_all, out tps, out tp_Area);
            
            return true;
        }
        /// <summary>
        /// 断面围线计算（高度）
        /// </summary>
        /// <param name="dsNum">断面划分点数</param>
        /// <param name="lp">里程范围的所有数据</param>
        /// <param name="lp2">小范围的数据</param>
        /// <param name="tp_all"></param>
        /// <param name="tps"></param>
        /// <param name="tp1"></param>
        /// <returns></returns>
        public bool Get_Section(int dsNum, List<Tunnel_point> lp, List<Tunnel_point> lp2, out List<Point_Pair> tp_all, out List<Point_Pair> tps, out List<Tunnel_point> tp1)
        {
            tp_all = new List<Point_Pair>();
            tps = new List<Point_Pair>();
            tp1 = new List<Tunnel_point>();
            // Samples slots from the narrow window lp2 into tps, and keeps the outer envelope of
            // the wide window lp in tp1 and tp_all.
            if (lp.Count < 10)
                return false;
            List<Tunnel_point> tps3 = new List<Tunnel_point>();
            double x0 = SU.Ds.Focus_X, y0 = SU.Ds.Focus_Y;
            var taken = new double[dsNum];
            // Same slot rule as the OU_point overload; here lp2 is expected to be sorted by the
            // caller.
            foreach (var item in lp2)
            {
                //计算幅角
                var angle = Math.Atan2(item.Ys - y0, item.Xs - x0) * 180 / Math.PI;
                if (angle < 0)
                    angle += 360;
                if (Math.Abs(angle - Math.Round(angle * dsNum / 360) * 360 / dsNum) < 0.1)
                {
                    //根据幅角计算索引
                    var index = (int)Math.Round((angle * dsNum / 360));
                    if (index > dsNum - 1)
                    {
                        continue;

                    }
                    if (taken[index] == 1)
                    {
                        continue;
                    }
                    taken[index] = 1;
                    var tp00 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = index };
                    tps3.Add(tp00);
                }

            }
            var maxds1 = new double[72];
            foreach (var item in lp)
            {
                //获取所有测点的的大断面曲限
                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);
                if (maxds1[index] < ds1)
                    maxds1[index] = ds1;
            }

            foreach (var item in lp)
            {

                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);
                // Same squared-distance margin of 2.5 as in GetTPS.
                if (Math.Abs(maxds1[index] - ds1) < 2.5)
                {
                    var tp0 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = 0 };
                    tp1.Add(tp0);
                }
            }
            tp_all = Section_calculation.Get_Ls1(SU.Ds, tp1);
            tps = Section_calculation.Get_Ls1(SU.Ds, tps3);
            return true;
        }

        /// <summary>
        /// 计算断面围线
        /// </summary>
        /// <param name="dsNum"></param>
        /// <param name="lp"></param>
        /// <param name="lp2"></param>
        /// <param name="tp_all"></param>
        /// <param name="tps"></param>
        /// <param name="tp1"></param>
        /// <returns></returns>
        public bool Get_Section(int dsNum, List<OU_point> lp, List<OU_point> lp2, out List<Point_Pair> tp_all, out List<Point_Pair> tps, out List<Tunnel_point> tp1)
        {
            tp_all = new List<Point_Pair>();
            tps = new List<Point_Pair>();
            tp1 = new List<Tunnel_point>();


            // Unlike the Tunnel_point overload, this one has no minimum count and does not sort
            // lp2, so the first qualifying point in the caller's order wins each slot. Always
            // returns true.
            double x0 = SU.Ds.Focus_X, y0 = SU.Ds.Focus_Y;
            tps = GetSec_ShowDs(dsNum, lp2, x0, y0);

            GetSec_AllShowPoint(lp, x0, y0, out tp1,out tp_all);

            //完成图形展示断面的计算
            return true;
        }

        /// <summary>
        /// Keeps one point per slot of 360/dsNum degrees within 0.1° of the slot centre, the first
        /// in list order winning. The kept points are turned into outline pairs with Get_Ls1.
        /// </summary>
        public List<Point_Pair> GetSec_ShowDs(int dsNum,List<OU_point> lp,double x0,double y0)
        {
            List<Tunnel_point> tps3 = new List<Tunnel_point>();
            var taken = new double[dsNum];
            foreach (var item in lp)
            {
                //计算幅角
                var angle = Math.Atan2(item.Ys - y0, item.Xs - x0) * 180 / Math.PI;
                if (angle < 0)
                    angle += 360;
                if (Math.Abs(angle - Math.Round(angle * dsNum / 360) * 360 / dsNum) < 0.1)
                {
                    //根据幅角计算索引
                    var index = (int)Math.Round((angle * dsNum / 360));
                    if (index > dsNum - 1)
                    {
                        continue;

                    }
                    if (taken[index] == 1)
                    {
                        continue;
                    }
                    taken[index] = 1;
                    var tp00 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = index };
                    tps3.Add(tp00);
                }

            }
            return Section_calculation.Get_Ls1(SU.Ds, tps3);
        }

        /// <summary>
        /// Keeps points within 2.5 squared units of the largest squared distance in their 5° sector
        /// around (x0, y0). Returns the kept points and the pairs Get_Ls1 builds from them.
        /// </summary>
        public void GetSec_AllShowPoint(List<OU_point> lp, double x0, double y0,out List<Tunnel_point> tp ,out List<Point_Pair> tp_all )
        {

            List<Tunnel_point> tp3 = new List<Tunnel_point>();
            //限宽范围
            var maxds1 = new double[72];
            foreach (var item in lp)
            {
                //获取所有测点的的大断面曲限
                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);
                if (maxds1[index] < ds1)
                    maxds1[index] = ds1;
            }

            foreach (var item in lp)
            {

                var atan = Math.Atan2(item.Ys - y0, item.Xs - x0);
                var index = (int)Math.Floor((1 + atan / Math.PI) * 36);
                var ds1 = (item.Ys - y0) * (item.Ys - y0) + (item.Xs - x0) * (item.Xs - x0);

                if (Math.Abs(maxds1[index] - ds1) < 2.5)
                {
                    var tp0 = new Tunnel_point() { Xs = item.Xs, Ys = item.Ys, ds = item.ds, xe = item.xe, Mileage = item.Mileage, Color = 0 };
                    tp3.Add(tp0);
                }
            }
            tp_all = Section_calculation.Get_Ls1(SU.Ds, tp3);
            // tp is the same list instance passed to Get_Ls1 for tp_all.
            tp = tp3;
        }
    }
}
