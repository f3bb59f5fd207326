/*
 * Finds corresponding points between two 3D point sets by comparing the distances between points
 * inside each set, then estimates the translation and rotation between matched pairs and applies
 * them to coordinates. CheckCircle and CheckCircle2 each return a status string and fill a list of
 * convert_point pairs, with the source taken from the first list and the target from the second.
 * That list type is what LargeAnlge_SevenParameter_Adjustment takes to iteratively solve for a
 * SevenParameter. GetR turns a SevenParameter into a 3 × 4 array, and the LargeAnlge_CulCoordByR
 * overloads apply that array to coordinates. The class holds no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using TOUModel;

namespace JALLEREN.Module
{
    public class CoorConverter
    {
        


        /// <summary>
        /// Returns "successful" with the matched pairs in lc once three or more correspondences are
        /// found. It returns "fail" when no candidate set passes. When fewer than three distance
        /// pairs agree within ten times acc, it returns a message giving that count.
        /// </summary>
        public string CheckCircle(out List<convert_point> lc, List<Point_xyz> lc1, List<Point_xyz> lc2, double acc = 0.01)
        {
            // lc is reset first so every return path leaves it assigned. On the early message
            // return it stays empty; the "fail" returns in the six-pair branch leave it holding
            // the pairs built so far.
            lc = new List<convert_point>();
            List<Circle_match> allMatchs = new List<Circle_match>();
            List<Circle_match> Dist1 = new List<Circle_match>();
            List<Circle_match> Dist2 = new List<Circle_match>();
            // Each unordered pair of points in lc1 gives one entry holding both indices and their
            // distance, so n points give n(n−1)/2 entries. Example: 4 points give 6 entries, and
            // fewer than 2 points give none.
            for (int i = 0; i < lc1.Count - 1; i++)
            {
                for (int j = i + 1; j < lc1.Count; j++)
                {
                    Circle_match Dist = new Circle_match() { i1 = i, j1 = j, d = SupportMath.GetD(lc1[i], lc1[j]) };
                    Dist1.Add(Dist);
                }
            }

            // Same for lc2, but the indices go into i2 and j2 so they can sit beside the lc1
            // indices in one merged entry below.
            for (int i = 0; i < lc2.Count - 1; i++)
            {
                for (int j = i + 1; j < lc2.Count; j++)
                {
                    Circle_match Dist = new Circle_match() { i2 = i, j2 = j, d = SupportMath.GetD(lc2[i], lc2[j]) };
                    Dist2.Add(Dist);
                }
            }


            // Every lc1 distance is paired with every lc2 distance, and d becomes their absolute
            // difference. Example with acc = 0.01: 5.003 against 5.000 differs by 0.003 and scores
            // 2; 5.05 against 5.00 differs by 0.05 and scores 1; larger gaps score 0.
            for (int i = 0; i < Dist1.Count; i++)
            {
                for (int j = 0; j < Dist2.Count; j++)
                {
                    Circle_match match = new Circle_match() { i1 = Dist1[i].i1, j1 = Dist1[i].j1, i2 = Dist2[j].i2, j2 = Dist2[j].j2, d = Math.Abs(Dist1[i].d - Dist2[j].d), score = 0 };
                    if (match.d < acc)
                        match.score = 2;
                    else if (match.d < acc * 10)
                        match.score = 1;
                    allMatchs.Add(match);

                }
            }
            // Sorting by difference puts the best-agreeing distance pairs first, and the search
            // below only takes growing prefixes of this order.
            allMatchs = allMatchs.OrderBy(l => l.d).ToList();
            List<Circle_match> effective_matchs = allMatchs.FindAll(l => l.score == 2).ToList();

            #region   在acc 等级下的有效匹配点数
            // The working list keeps every pair scoring 1 or 2, so the tolerance actually applied
            // is ten times acc.
            effective_matchs = allMatchs.FindAll(l => l.score > 0).ToList();
            #endregion


            acc = acc * 10;
            //效果不好时扩大匹配参数但点数有效还是>=3
            if (effective_matchs.Count < 3)
            {
                // With fewer than three entries there are fewer than three entry pairs to compare,
                // so the three-correspondence test below could never pass.
                return "当前模式下扩大范围相匹配点数为：" + effective_matchs.Count + " 不足无法匹配";
            }
            // Each pass takes the first i + 3 entries. Because i stops at Count − 3, the largest
            // index read is Count − 1. Example: 5 entries give passes over 3, 4 and 5 entries.
            int jj = effective_matchs.Count - 2;
            for (int i = 0; i < jj; i++)
            {
                #region
                List<int> shared1 = new List<int>();
                List<int> shared2 = new List<int>();



                List<Circle_match> matchs = new List<Circle_match>();

                // Each two entries of the prefix are checked for a point index they share in lc1
                // and, separately, in lc2. If two lc1 distances meet at a point and their matched
                // lc2 distances also meet at one, those two points are taken to correspond. Only
                // the first of the four endpoint comparisons that succeeds is recorded.
                for (int j = 0; j < i + 3; j++)
                {
                    for (int k = j + 1; k < i + 3; k++)
                    {
                        if (effective_matchs[j].i1 == effective_matchs[k].i1)
                        {
                            shared1.Add(effective_matchs[j].i1);
                        }
                        else if (effective_matchs[j].i1 == effective_matchs[k].j1)
                        {
                            shared1.Add(effective_matchs[j].i1);
                        }
                        else if (effective_matchs[j].j1 == effective_matchs[k].i1)
                        {
                            shared1.Add(effective_matchs[j].j1);
                        }
                        else if (effective_matchs[j].j1 == effective_matchs[k].j1)
                        {
                            shared1.Add(effective_matchs[j].j1);
                        }
                        else
                        {
                            // 999 marks that the two distances have no point in common in lc1;
                            // such results are dropped below.
                            shared1.Add(999);
                        }

                        if (effective_matchs[j].i2 == effective_matchs[k].i2)
                        {
                            shared2.Add(effective_matchs[j].i2);
                        }
                        else if (effective_matchs[j].i2 == effective_matchs[k].j2)
                        {
                            shared2.Add(effective_matchs[j].i2);
                        }
                        else if (effective_matchs[j].j2 == effective_matchs[k].i2)
                        {
                            shared2.Add(effective_matchs[j].j2);
                        }
                        else if (effective_matchs[j].j2 == effective_matchs[k].j2)
                        {
                            shared2.Add(effective_matchs[j].j2);
                        }
                        else
                        {
                            shared2.Add(999);
                        }
                    }
                }

                // shared1 and shared2 each hold (i+3)(i+2)/2 values in the same pair order, so
                // index j means the same entry pair in both. Example: entries AB~A'B', BC~B'C',
                // AC~A'C' give (B,B'), (A,A') and (C,C').
                for (int j = 0; j < (i + 3) * (i + 2) / 2; j++)
                {
                    if (shared1[j] == 998 || shared1[j] == 999 || shared2[j] == 999)
                        continue;
                    // Each kept result is a candidate saying point i1 of lc1 corresponds to point
                    // i2 of lc2.
                    Circle_match m = new Circle_match() { i1 = shared1[j], i2 = shared2[j] };
                    matchs.Add(m);
                }

                #endregion

                // Fewer than three candidates cannot fix a pairing, so the next, larger prefix is
                // tried.
                if (matchs.Count < 3)
                {
                    continue;
                }
                else
                {
                    //去掉重复
                    if (matchs.Count > 3)
                    {
                        // Candidates repeating an (i1, i2) pair already kept are dropped, and the
                        // first occurrence is kept. This only runs when there are more than three,
                        // so exactly three candidates are tested as they stand.
                        List<Circle_match> matchs2 = new List<Circle_match>();
                        matchs2.Add(matchs[0]);
                        for (int j = 1; j < matchs.Count; j++)
                        {
                            bool isNew = true;
                            for (int k = 0; k < matchs2.Count; k++)
                            {
                                if (matchs[j].i1 == matchs2[k].i1 && matchs[j].i2 == matchs2[k].i2)
                                {
                                    isNew = false;
                                    break;
                                }
                            }
                            if (isNew)
                                matchs2.Add(matchs[j]);
                        }
                        matchs = matchs2;
                    }

                    if (matchs.Count == 3)
                    {

                        // The three candidates must use three different lc1 points and three
                        // different lc2 points. If any two repeat on either side, this prefix is
                        // abandoned.
                        if (!(matchs[0].i1 != matchs[1].i1 && matchs[1].i1 != matchs[2].i1) || matchs[2].i1 == matchs[0].i1)
                            continue;
                        if (!(matchs[0].i2 != matchs[1].i2 && matchs[1].i2 != matchs[2].i2) || matchs[2].i2 == matchs[0].i2)
                            continue;



                        //已知三点进行仿射变换
                        lc = new List<convert_point>();

                        // Builds one pair per candidate, source from lc1 and target from lc2, and
                        // returns at once.
                        for (int j = 0; j < 3; j++)
                        {
                            convert_point c = new convert_point()
                            {
                                SourceX = lc1[matchs[j].i1].x,
                                SourceY = lc1[matchs[j].i1].y,
                                SourceZ = lc1[matchs[j].i1].z,
                                TargetX = lc2[matchs[j].i2].x,
                                TargetY = lc2[matchs[j].i2].y,
                                TargetZ = lc2[matchs[j].i2].z
                            };
                            lc.Add(c);
                        }
                        return "successful";

                    }
                    else if (matchs.Count == 6 || matchs.Count == 10 || matchs.Count == 15)
                    {
                        //匹配成功则记录
                        lc = new List<convert_point>();

                        //先确定前6个点是否唯一
                        for (int j = 0; j < 6; j++)
                        {
                            // The counts 6, 10 and 15 equal n(n−1)/2 for n = 4, 5 and 6. Any of
                            // them leaves at least six candidates, so reading the first six stays
                            // in range.
                            convert_point c1 = new convert_point()
                            {
                                SourceX = lc1[matchs[j].i1].x,
                                SourceY = lc1[matchs[j].i1].y,
                                SourceZ = lc1[matchs[j].i1].z,
                                TargetX = lc2[matchs[j].i2].x,
                                TargetY = lc2[matchs[j].i2].y,
                                TargetZ = lc2[matchs[j].i2].z
                            };
                            bool isNew = true;
                            foreach (var c in lc)
                            {
                                if (ReferenceEquals(c, c1))
                                {
                                    isNew = false;
                                    break;
                                }

                            }
                            if (isNew)
                                lc.Add(c1);

                        }

                        // Two built pairs with identical source coordinates, or identical target
                        // coordinates, end the whole method with "fail" instead of moving on to a
                        // larger prefix.
                        for (int j = 0; j < lc.Count - 1; j++)
                        {
                            for (int k = j + 1; k < lc.Count; k++)
                            {
                                if (lc[j].SourceX == lc[k].SourceX && lc[j].SourceY == lc[k].SourceY && lc[j].SourceZ == lc[k].SourceZ)
                                {

                                    return "fail";
                                }
                                if (lc[j].TargetX == lc[k].TargetX && lc[j].TargetY == lc[k].TargetY && lc[j].TargetZ == lc[k].TargetZ)
                                {

                                    return "fail";
                                }
                            }
                        }
                        return "successful";
                    }
                }
            }
            // Reached when no prefix gave exactly three distinct candidates or a count of 6, 10 or
            // 15. lc is still the empty list set at the start, because every branch that refills
            // it returns.
            return "fail";
        }

        #region 大角度解算
        /// <summary>
        /// Models each target as T + (1 + k)·Rα·Rβ·Rγ·Source and refines dx, dy, dz, α, β and γ
        /// from zero by repeated linearised least squares. Only six unknowns are solved, so k stays
        /// 0 and the factor (1 + k) stays 1. Q receives the residual figure of the last pass.
        /// </summary>
        public static void LargeAnlge_SevenParameter_Adjustment(List<convert_point> pairs, out SevenParameter SevenParameter, out double Q)
        {
            double dx = 0, dy = 0, dz = 0, k = 0, α = 0, β = 0, γ = 0;
            Q = 0;
            int count = 0;
            int NumPoints = pairs.Count;
            // x holds one pass's six corrections: the three translations, then α, β and γ.
            Matrix x = new Matrix(new double[6, 1]);
            Matrix L = new Matrix(new double[pairs.Count * 3, 1]);

            // The pass limit stops the loop if the corrections never fall below the threshold
            // checked at its end.
            while (count < 10000)
            {
                count++;
                // Each pair adds three rows, one per axis, so B is 3n × 6. P is the 3n identity,
                // so every observation has equal weight.
                Matrix B = new Matrix(new double[pairs.Count * 3, 6]);
                Matrix Lb = new Matrix(new double[pairs.Count * 3, 1]);
                Matrix P = new Matrix(new double[pairs.Count * 3, pairs.Count * 3]);

                Matrix v;

                for (int i = 0; i < pairs.Count; i++)
                {
                    Matrix Source = new Matrix(new double[,] { { pairs[i].SourceX }, { pairs[i].SourceY }, { pairs[i].SourceZ } });
                    Matrix Target = new Matrix(new double[,] { { pairs[i].TargetX }, { pairs[i].TargetY }, { pairs[i].TargetZ } });
                    Matrix T = new Matrix(new double[,] { { dx }, { dy }, { dz } });

                    // Each dR matrix is its R differentiated element by element with respect to
                    // its own angle. Example: cos α becomes −sin α at row 1, column 1 of dR_α.
                    double sinX = Math.Sin(α);
                    double cosX = Math.Cos(α);
                    Matrix R_α = new Matrix(new double[,] { { 1, 0, 0 }, { 0, cosX, sinX }, { 0, -sinX, cosX } });
                    double[,] a2 = new double[3, 3];
                    a2[1, 1] = -1 * sinX;
                    a2[1, 2] = cosX;
                    a2[2, 1] = -1 * cosX;
                    a2[2, 2] = -1 * sinX;
                    Matrix dR_α = new Matrix(a2);
                    double sinY = Math.Sin(β);
                    double cosY = Math.Cos(β);
                    Matrix R_β = new Matrix(new double[,] { { cosY, 0, -sinY }, { 0, 1, 0 }, { sinY, 0, cosY } });
                    double[,] a4 = new double[3, 3];
                    a4[0, 0] = -1 * sinY;
                    a4[0, 2] = -1 * cosY;
                    a4[2, 0] = cosY;
                    a4[2, 2] = -1 * sinY;
                    Matrix dR_β = new Matrix(a4);
                    double sinZ = Math.Sin(γ);
                    double cosZ = Math.Cos(γ);
                    Matrix R_γ = new Matrix(new double[,] { { cosZ, sinZ, 0 }, { -sinZ, cosZ, 0 }, { 0, 0, 1 } });
                    double[,] a3 = new double[3, 3];
                    a3[0, 0] = -1 * sinZ;
                    a3[0, 1] = cosZ;
                    a3[1, 0] = -1 * cosZ;
                    a3[1, 1] = -1 * sinZ;
                    Matrix dR_γ = new Matrix(a3);
                    // Swapping one factor of the rotation product for its derivative gives the
                    // partial derivative of the modelled target with respect to α, β or γ.
                    Matrix Ax = ((1 + k) * dR_α * R_β * R_γ * Source);
                    Matrix Ay = (1 + k) * R_α * dR_β * R_γ * Source;
                    Matrix Az = (1 + k) * R_α * R_β * dR_γ * Source;
                    // v is the observed target minus the target predicted from the current
                    // estimates, giving three misclosures per pair.
                    v = Target - T - (1 + k) * R_α * R_β * R_γ * Source;

                    int j = i * 3;
                    int row1 = j;
                    int row2 = j + 1;
                    int row3 = j + 2;
                    // The translation columns are 1 on their own axis's row because the modelled
                    // target shifts one for one with dx, dy and dz.
                    B[row1, 0] = 1;
                    B[row1, 3] = Ax[0, 0];
                    B[row1, 4] = Ay[0, 0];
                    B[row1, 5] = Az[0, 0];
                    B[row2, 1] = 1;
                    B[row2, 3] = Ax[1, 0];
                    B[row2, 4] = Ay[1, 0];
                    B[row2, 5] = Az[1, 0];
                    B[row3, 2] = 1;
                    B[row3, 3] = Ax[2, 0];
                    B[row3, 4] = Ay[2, 0];
                    B[row3, 5] = Az[2, 0];
                    Lb[row1, 0] = v[0, 0];
                    Lb[row2, 0] = v[1, 0];
                    Lb[row3, 0] = v[2, 0];
                    P[row1, row1] = 1;
                    P[row2, row2] = 1;
                    P[row3, row3] = 1;
                }

                Matrix BT;
                BT = Matrix_Method.T(B);
                // Solves the weighted normal equations for the six corrections. At least six rows,
                // so at least two pairs, are needed to match six unknowns.
                x = Matrix_Method.Inv(BT * P * B) * (BT * P * Lb);
                L = B * x - Lb;
                Matrix LT;
                LT = Matrix_Method.T(L);
                Matrix LTPL;
                LTPL = LT * P * L;
                // Q is the square root of the weighted residual sum over 3n − 6. Example: 3 pairs
                // give 9 rows and a divisor of 3. With exactly two pairs the divisor is 0, and
                // double division yields infinity or NaN.
                Q = Math.Sqrt(LTPL[0, 0] / (3 * pairs.Count - 6));
                // The corrections are added to the running estimates, so the next pass linearises
                // about the improved values.
                dx = dx + x[0, 0] * 1;
                dy = dy + x[1, 0] * 1;
                dz = dz + x[2, 0] * 1;
                α = α + x[3, 0];
                β = β + x[4, 0];
                γ = γ + x[5, 0];
                // Convergence requires all six corrections to be below 1e-12 in magnitude.
                if (Math.Abs(x[0, 0]) < 1e-12 && Math.Abs(x[1, 0]) < 1e-12 && Math.Abs(x[2, 0]) < 1e-12 && Math.Abs(x[3, 0]) < 1e-12 && Math.Abs(x[4, 0]) < 1e-12 && Math.Abs(x[5, 0]) < 1e-12)
                {
                    break;
                }
            }
            SevenParameter = new SevenParameter();
            SevenParameter.dx = dx;
            SevenParameter.dy = dy;
            SevenParameter.dz = dz;
            // k is reported multiplied by 1e6. It stays 0 in this method, so the reported value is
            // 0.
            SevenParameter.k = k * 1e6;
            SevenParameter.α = α;
            SevenParameter.β = β;
            SevenParameter.γ = γ;

        }

        /// <summary>
        /// Returns a 3 × 4 array whose first three columns hold Rα·Rβ·Rγ, in the same order used by
        /// the adjustment, and whose last column holds dx, dy, dz. The scale k is not included.
        /// </summary>
        public static double[,] GetR(SevenParameter SevenParameter)
        {
            double α = SevenParameter.α;
            double β = SevenParameter.β;
            double γ = SevenParameter.γ;
            Matrix T = new Matrix(new double[,] { { SevenParameter.dx }, { SevenParameter.dy }, { SevenParameter.dz } });
            Matrix R_α = new Matrix(new double[,] { { 1, 0, 0 }, { 0, Math.Cos(α), Math.Sin(α) }, { 0, -1 * Math.Sin(α), Math.Cos(α) } });
            Matrix R_β = new Matrix(new double[,] { { Math.Cos(β), 0, -1 * Math.Sin(β) }, { 0, 1, 0 }, { Math.Sin(β), 0, Math.Cos(β) } });
            Matrix R_γ = new Matrix(new double[,] { { Math.Cos(γ), Math.Sin(γ), 0 }, { -1 * Math.Sin(γ), Math.Cos(γ), 0 }, { 0, 0, 1 } });
            Matrix R = (R_α * R_β * R_γ);
            double[,] result = new double[3, 4];
            result[0, 0] = R[0, 0];
            result[0, 1] = R[0, 1];
            result[0, 2] = R[0, 2];
            result[1, 0] = R[1, 0];
            result[1, 1] = R[1, 1];
            result[1, 2] = R[1, 2];
            result[2, 0] = R[2, 0];
            result[2, 1] = R[2, 1];
            result[2, 2] = R[2, 2];
            result[0, 3] = SevenParameter.dx;
            result[1, 3] = SevenParameter.dy;
            result[2, 3] = SevenParameter.dz;
            return result;
        }

        /// <summary>
        /// 根据输入的R矩阵计算出转换后的坐标
        /// </summary>
        /// <param name="SevenParameter"></param>
        /// <param name="R"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns>
        /// </returns>

        #region
        public static Faro_point LargeAnlge_CulCoordByR(SevenParameter SevenParameter, double[,] R, float x, float y, float z)
        {
            // Rotates the point with R's first three columns and adds the SevenParameter
            // translation; no scale is applied. Row 0 is stored in Y and row 1 in X, so the first
            // two axes are exchanged relative to R's rows.
            Faro_point Coord = new Faro_point();
            Coord.Y = SevenParameter.dx + R[0, 0] * x + R[0, 1] * y + R[0, 2] * z;
            Coord.X = SevenParameter.dy + R[1, 0] * x + R[1, 1] * y + R[1, 2] * z;
            Coord.Z = SevenParameter.dz + R[2, 0] * x + R[2, 1] * y + R[2, 2] * z;
            return Coord;
        }

        /// <summary>
        /// Same transform and the same Y/X exchange as the float overload, taking double
        /// coordinates.
        /// </summary>
        public static Faro_point LargeAnlge_CulCoordByR(SevenParameter SevenParameter, double[,] R, double x, double y, double z)
        {
            Faro_point Coord = new Faro_point();
            Coord.Y = SevenParameter.dx + R[0, 0] * x + R[0, 1] * y + R[0, 2] * z;
            Coord.X = SevenParameter.dy + R[1, 0] * x + R[1, 1] * y + R[1, 2] * z;
            Coord.Z = SevenParameter.dz + R[2, 0] * x + R[2, 1] * y + R[2, 2] * z;
            return Coord;
        }

        /// <summary>
        /// 根据输入的R矩阵计算出转换后的坐标
        /// </summary>
        /// <param name="R"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static Faro_point LargeAnlge_CulCoordByR(double[,] R, float x, float y, float z)
        {
            // Takes the translation from R's fourth column instead of a SevenParameter, which fits
            // the layout GetR builds. The same Y/X exchange applies.
            Faro_point Coord = new Faro_point();
            Coord.Y = R[0, 3] + R[0, 0] * x + R[0, 1] * y + R[0, 2] * z;
            Coord.X = R[1, 3] + R[1, 0] * x + R[1, 1] * y + R[1, 2] * z;
            Coord.Z = R[2, 3] + R[2, 0] * x + R[2, 1] * y + R[2, 2] * z;
            return Coord;
        }

        /// <summary>
        /// Transforms parallel arrays point by point. The count comes from x, so y and z must be at
        /// least as long; empty arrays give an empty list.
        /// </summary>
        public static List<Faro_point> LargeAnlge_CulCoordByR(SevenParameter SevenParameter, double[,] R, float[] x, float[] y, float[] z)
        {
            List<Faro_point> result = new List<Faro_point>();
            for (int i = 0; i < x.Length; i++)
            {
                Faro_point Coord = new Faro_point();
                Coord.Y = SevenParameter.dx + R[0, 0] * x[i] + R[0, 1] * y[i] + R[0, 2] * z[i];
                Coord.X = SevenParameter.dy + R[1, 0] * x[i] + R[1, 1] * y[i] + R[1, 2] * z[i];
                Coord.Z = SevenParameter.dz + R[2, 0] * x[i] + R[2, 1] * y[i] + R[2, 2] * z[i];
                result.Add(Coord);
            }
            return result;
        }


        #endregion
        #endregion

        /// <summary>
        /// Performs the same matching as CheckCircle on ControlPoint lists, with acc required and
        /// lc as the last parameter. When too few distances agree, its message omits the count.
        /// </summary>
        public string CheckCircle2(List<ControlPoint> lc1, List<ControlPoint> lc2, double acc, out List<convert_point> lc)
        {
            lc = new List<convert_point>();
            List<Circle_match> allMatchs = new List<Circle_match>();
            List<Circle_match> Dist1 = new List<Circle_match>();
            List<Circle_match> Dist2 = new List<Circle_match>();
            // As in CheckCircle, each unordered pair of points yields one distance entry, so n
            // points give n(n−1)/2 entries.
            for (int i = 0; i < lc1.Count - 1; i++)
            {
                for (int j = i + 1; j < lc1.Count; j++)
                {
                    Circle_match Dist = new Circle_match() { i1 = i, j1 = j, d = SupportMath.GetD(lc1[i], lc1[j]) };
                    Dist1.Add(Dist);
                }
            }

            for (int i = 0; i < lc2.Count - 1; i++)
            {
                for (int j = i + 1; j < lc2.Count; j++)
                {
                    Circle_match Dist = new Circle_match() { i2 = i, j2 = j, d = SupportMath.GetD(lc2[i], lc2[j]) };
                    Dist2.Add(Dist);
                }
            }


            for (int i = 0; i < Dist1.Count; i++)
            {
                for (int j = 0; j < Dist2.Count; j++)
                {
                    // Scores 2 within acc and 1 within ten times acc. Example with acc = 0.1: a
                    // gap of 0.3 scores 1.
                    Circle_match match = new Circle_match() { i1 = Dist1[i].i1, j1 = Dist1[i].j1, i2 = Dist2[j].i2, j2 = Dist2[j].j2, d = Math.Abs(Dist1[i].d - Dist2[j].d), score = 0 };
                    if (match.d < acc)
                        match.score = 2;
                    else if (match.d < acc * 10)
                        match.score = 1;
                    allMatchs.Add(match);

                }
            }
            allMatchs = allMatchs.OrderBy(l => l.d).ToList();
            List<Circle_match> effective_matchs = allMatchs.FindAll(l => l.score == 2).ToList();

            #region   在acc 等级下的有效匹配点数
            // Keeps scores 1 and 2 and sorts them first by agreement, so the working tolerance is
            // ten times acc.
            effective_matchs = allMatchs.FindAll(l => l.score > 0).ToList();
            #endregion


            acc = acc * 10;
            if (effective_matchs.Count < 3)
            {
                return "匹配点数不足";
            }
            int jj = effective_matchs.Count - 2;
            // Passes take prefixes of 3, 4, … up to all entries. Example: 6 entries give four
            // passes.
            for (int i = 0; i < jj; i++)
            {
                #region
                List<int> shared1 = new List<int>();
                List<int> shared2 = new List<int>();



                List<Circle_match> matchs = new List<Circle_match>();

                // Records the point shared by each two entries in lc1 and in lc2, using 999 when
                // there is none.
                for (int j = 0; j < i + 3; j++)
                {
                    for (int k = j + 1; k < i + 3; k++)
                    {
                        if (effective_matchs[j].i1 == effective_matchs[k].i1)
                        {
                            shared1.Add(effective_matchs[j].i1);
                        }
                        else if (effective_matchs[j].i1 == effective_matchs[k].j1)
                        {
                            shared1.Add(effective_matchs[j].i1);
                        }
                        else if (effective_matchs[j].j1 == effective_matchs[k].i1)
                        {
                            shared1.Add(effective_matchs[j].j1);
                        }
                        else if (effective_matchs[j].j1 == effective_matchs[k].j1)
                        {
                            shared1.Add(effective_matchs[j].j1);
                        }
                        else
                        {
                            shared1.Add(999);
                        }

                        if (effective_matchs[j].i2 == effective_matchs[k].i2)
                        {
                            shared2.Add(effective_matchs[j].i2);
                        }
                        else if (effective_matchs[j].i2 == effective_matchs[k].j2)
                        {
                            shared2.Add(effective_matchs[j].i2);
                        }
                        else if (effective_matchs[j].j2 == effective_matchs[k].i2)
                        {
                            shared2.Add(effective_matchs[j].j2);
                        }
                        else if (effective_matchs[j].j2 == effective_matchs[k].j2)
                        {
                            shared2.Add(effective_matchs[j].j2);
                        }
                        else
                        {
                            shared2.Add(999);
                        }
                    }
                }

                // Example: a prefix of 4 entries gives 4·3/2 = 6 results to turn into candidates.
                for (int j = 0; j < (i + 3) * (i + 2) / 2; j++)
                {
                    if (shared1[j] == 998 || shared1[j] == 999 || shared2[j] == 999)
                        continue;
                    Circle_match m = new Circle_match() { i1 = shared1[j], i2 = shared2[j] };
                    matchs.Add(m);
                }

                #endregion

                // Fewer than three candidates move on to the next prefix.
                if (matchs.Count < 3)
                {
                    continue;
                }
                else
                {
                    //去掉重复
                    if (matchs.Count > 3)
                    {
                        // Duplicates of an (i1, i2) pair are removed only when more than three
                        // candidates exist.
                        List<Circle_match> matchs2 = new List<Circle_match>();
                        matchs2.Add(matchs[0]);
                        for (int j = 1; j < matchs.Count; j++)
                        {
                            bool isNew = true;
                            for (int k = 0; k < matchs2.Count; k++)
                            {
                                if (matchs[j].i1 == matchs2[k].i1 && matchs[j].i2 == matchs2[k].i2)
                                {
                                    isNew = false;
                                    break;
                                }
                            }
                            if (isNew)
                                matchs2.Add(matchs[j]);
                        }
                        matchs = matchs2;
                    }

                    if (matchs.Count == 3)
                    {

                        // Exactly three candidates must name three distinct points on each side,
                        // or the prefix is skipped.
                        if (!(matchs[0].i1 != matchs[1].i1 && matchs[1].i1 != matchs[2].i1) || matchs[2].i1 == matchs[0].i1)
                            continue;
                        if (!(matchs[0].i2 != matchs[1].i2 && matchs[1].i2 != matchs[2].i2) || matchs[2].i2 == matchs[0].i2)
                            continue;



                        //已知三点进行仿射变换
                        lc = new List<convert_point>();

                        // Builds the three pairs from lc1 as source and lc2 as target, then
                        // returns.
                        for (int j = 0; j < 3; j++)
                        {
                            convert_point c = new convert_point()
                            {
                                SourceX = lc1[matchs[j].i1].x,
                                SourceY = lc1[matchs[j].i1].y,
                                SourceZ = lc1[matchs[j].i1].z,
                                TargetX = lc2[matchs[j].i2].x,
                                TargetY = lc2[matchs[j].i2].y,
                                TargetZ = lc2[matchs[j].i2].z
                            };
                            lc.Add(c);
                        }
                        return "successful";

                    }
                    else if (matchs.Count == 6 || matchs.Count == 10 || matchs.Count == 15)
                    {
                        //匹配成功则记录
                        lc = new List<convert_point>();

                        //先确定前6个点是否唯一
                        for (int j = 0; j < 6; j++)
                        {
                            // 6, 10 and 15 candidates all allow the first six to be read.
                            convert_point c1 = new convert_point()
                            {
                                SourceX = lc1[matchs[j].i1].x,
                                SourceY = lc1[matchs[j].i1].y,
                                SourceZ = lc1[matchs[j].i1].z,
                                TargetX = lc2[matchs[j].i2].x,
                                TargetY = lc2[matchs[j].i2].y,
                                TargetZ = lc2[matchs[j].i2].z
                            };
                            bool isNew = true;
                            foreach (var c in lc)
                            {
                                if (ReferenceEquals(c, c1))
                                {
                                    isNew = false;
                                    break;
                                }

                            }
                            if (isNew)
                                lc.Add(c1);

                        }

                        // A repeated source or target coordinate ends the method with "fail" and
                        // leaves lc partly filled.
                        for (int j = 0; j < lc.Count - 1; j++)
                        {
                            for (int k = j + 1; k < lc.Count; k++)
                            {
                                if (lc[j].SourceX == lc[k].SourceX && lc[j].SourceY == lc[k].SourceY && lc[j].SourceZ == lc[k].SourceZ)
                                {
                                    return "fail";
                                }
                                if (lc[j].TargetX == lc[k].TargetX && lc[j].TargetY == lc[k].TargetY && lc[j].TargetZ == lc[k].TargetZ)
                                {
                                    return "fail";
                                }
                            }
                        }
                        return "successful";
                    }
                }
            }
            // Reached only with lc still the empty list set at the start.
            return "fail";
        }


    }
}
