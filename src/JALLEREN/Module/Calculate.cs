/*
 * Estimates one instrument station's X, Y, Z and orientation angle from observations to points of
 * known coordinates, each with slope distance sd, horizontal angle har and zenith angle var in
 * degrees. BuildXYZ averages the distance intersections of every pair of points (getStaPointBy2p,
 * linearIntersection_cw) into approximate coordinates and takes an approximate orientation from
 * GetZ0. It then linearizes the distance, horizontal-angle and zenith-angle equations around those
 * values and solves one least-squares step through MathMethor. Angles pass between degrees,
 * radians and arcseconds, and deg2deg folds degrees into [0, 360).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALLEREN.Module
{

    public class Calculate
    {
        /// <summary>
        /// Scales angle derivatives to arcseconds, matching the 3600 factors on the angle
        /// misclosures in GetXL5 and GetXK5; R and K below enter only GetXK5's refraction term.
        /// </summary>
        private double rou = 206265;//每弧度的秒数
        double R = 6371000;//地球半径
        double K = 0.14;//大气折光系数

        /// <summary>
        /// Sta comes back as a 4×1 column: X, Y, Z and the orientation in degrees within [0, 360).
        /// At least two points are needed so pairCount is nonzero. A has 3N rows in three blocks
        /// (distance, horizontal angle, zenith angle) and columns for dX, dY, dZ and the
        /// orientation change in arcseconds.
        /// </summary>
        public void BuildXYZ(List<StaPoint> lsp, out double[,] Sta)
        {
            int N = lsp.Count;
            //求任意两已知点反算后的平均坐标作为近似值
            int pairCount = 0;
            double X0 = 0, Y0 = 0, Z0 = 0;
            for (int i = 0; i < lsp.Count - 1; i++)
            {
                for (int j = i + 1; j < lsp.Count; j++)
                {
                    pairCount++;
                    StaPoint Sp = getStaPointBy2p(lsp[i], lsp[j]);
                    X0 += Sp.x;
                    Y0 += Sp.y;
                    Z0 += Sp.z;
                }
            }
            X0 /= pairCount;
            Y0 /= pairCount;
            Z0 /= pairCount;
            //计算天顶仪的近似方向置角
            double A0 = GetZ0(lsp, X0, Y0);

            //系数矩阵
            double[,] A = new double[3 * N, 4];
            //常数矩阵
            double[,] L = new double[3 * N, 1];
            for (int i = 0; i < N; i++)
            {
                // Distance rows hold the derivatives of the slope distance by the station
                // coordinates, a misclosure in metres and no orientation term.
                double Si0 = GetSi0(lsp[i].x, X0, lsp[i].y, Y0, lsp[i].z, Z0);
                A[i, 0] = GetXS1(lsp[i].x, X0, Si0);
                A[i, 1] = GetXS2(lsp[i].y, Y0, Si0);
                A[i, 2] = GetXS3(lsp[i].z, Z0, Si0);
                A[i, 3] = 0;
                L[i, 0] = GetXS5(lsp[i].sd, Si0);
            }
            for (int i = 0; i < N; i++)
            {
                double Di0 = GetDi0(lsp[i].x, X0, lsp[i].y, Y0);
                // GetTi0 returns radians, so Ti0 is converted before GetXL5; the -1 in column 3
                // carries the orientation unknown.
                double Ti0 = GetTi0(lsp[i].x, X0, lsp[i].y, Y0);
                A[i + N, 0] = GetXL1(lsp[i].y, Y0, Di0);
                A[i + N, 1] = GetXL2(lsp[i].x, X0, Di0);
                A[i + N, 2] = 0;
                A[i + N, 3] = -1;
                L[i + N, 0] = GetXL5(lsp[i].har, A0, Rad2Deg(Ti0));

            }
            for (int i = 0; i < N; i++)
            {
                //计算近似坐标Si0,Di0,Ai0
                double Si0 = GetSi0(lsp[i].x, X0, lsp[i].y, Y0, lsp[i].z, Z0);
                double Di0 = GetDi0(lsp[i].x, X0, lsp[i].y, Y0);
                // GetAi0 returns radians; it is converted to degrees so GetXK5 can subtract it
                // from the observed var.
                double Ai0 = GetAi0(lsp[i].x, lsp[i].y, lsp[i].z, X0, Y0, Z0);
                A[i + N + N, 0] = GetXK1(lsp[i].x, X0, lsp[i].z, Z0, Si0, Di0);
                A[i+2*N, 1] = GetXK2(lsp[i].y, Y0, lsp[i].z, Z0, Si0, Di0);
                A[i + N + N, 2] = GetXK3(Di0, Si0);
                A[i + N + N, 3] = 0;
                L[i + N + N, 0] = GetXK5(Di0, lsp[i].var, Rad2Deg(Ai0));
            }
            double[,] AInv;
            double[,] corrections;
            //求S,X,Y,Z,A改正数矩阵
            MathMethor.MatrixInv(A, out AInv);
            MathMethor.MatrixMulti(AInv, L, out corrections);
            Sta = new double[4, 1];
            Sta[0, 0] = X0 + corrections[0, 0];
            Sta[1, 0] = Y0 + corrections[1, 0];
            Sta[2, 0] = Z0 + corrections[2, 0];
            // The orientation correction is in arcseconds: A0 = 359.99 plus 72 arcseconds gives
            // 360.01, which is folded to 0.01.
            Sta[3, 0] = deg2deg(A0 + corrections[3, 0] / 3600);
        }
        //斜距方程
        public double GetXS1(double Xi, double Xs0, double Si0)
        {
            return  -(Xi - Xs0) / Si0;
        }
        public double GetXS2(double Yi, double Ys0, double Si0)
        {
            return  -(Yi - Ys0) / Si0;
        }
        public double GetXS3(double Zi, double Zs0, double Si0)
        {
            return  -(Zi - Zs0) / Si0;
        }
        public double GetXS5(double Si, double Si0)
        {
            return Si - Si0;
        }
        //求斜距Si0
        public double GetSi0(double Xi, double Xs0, double Yi, double Ys0, double Zi, double Zs0)
        {
            return getD(Xi - Xs0, Yi - Ys0, Zi - Zs0);
        }
        //求测站点X0,Y0,Z0
        public void GetS0(StaPoint M1, StaPoint M2, out double Xs0, out double Ys0, out double Zs0)
        {
            // angle is the interior angle at M1, in radians, of the triangle M1, M2, station.
            // Turning the M2-to-M1 direction by it gives Ti, the direction from the station to M1,
            // and GetX0 and GetY0 step back from M1 along Ti.
            double angle = GetTriangleAngle(M1.sd, M2.sd, M1.var, M2.var, M1.x - M2.x, M1.y - M2.y);
            double Ti = GetTi(arctan(M1.y - M2.y, M1.x - M2.x), angle);
            // -30 becomes 330 and 200 becomes -160; Ti is used only through sine and cosine, so
            // the folding leaves the coordinates unchanged.
            if (Ti < 0)
                Ti += 360;
            else if (Ti > 180)
                Ti -= 360;
            Xs0 = GetX0(M1.x, M1.sd, M1.var, Ti);
            Ys0 = GetY0(M1.y, M1.sd, M1.var, Ti);
            Zs0 = GetZ0(M1.z, M1.sd, M1.var);
        }

        public void GetTi(StaPoint M1, StaPoint M2)
        {
            double H1 = M1.sd * Math.Sin(Deg2Rad(M1.har));
            double H2 = M2.sd * Math.Sin(Deg2Rad(M2.har));
            double d12 = getD(M1.x - M2.x, M1.y - M2.y);
            double Angle = Math.Acos((H1 * H1 + H2 * H2 - d12 * d12) / (2 * H1 * H2));
        }
        // 求天顶仪测站点到每个点的方位角与水平角的差值 然后求平均作为天顶仪的方向置角
        // 需要判断是否刚好过了正北时
        public double GetZ0(List<StaPoint> lsp, double Xs0, double Ys0)
        {
            int N = lsp.Count;
            double[] L0 = new double[N];
            double[] L00 = new double[N];
            for (int i = 0; i < lsp.Count; i++)
            {
                StaPoint p = lsp[i];
                double azimuth = arctan(p.y - Ys0, p.x - Xs0);
                L0[i] = Rad2Deg(azimuth) - p.har;//水平角与天顶仪置角之差
                L00[i] = deg2deg(L0[i]);
            }
            for (int i = 0; i < lsp.Count - 1; i++)
            {
                
                // L0 holds the computed azimuth minus the observed har. Neighbouring folded values
                // more than 180 apart straddle 0/360, so the raw values are averaged instead: raw
                // -0.1 and 0.1 fold to 359.9 and 0.1 (mean 180), while their raw mean is 0. A
                // negative result is folded later by GetXL5 and deg2deg.
                double gap = Math.Abs(L00[i] - L00[i + 1]);
                if (gap > 180)
                {
                    return L0.Sum() / N;    // 刚好过了正北时需要另处理
                }
            }
            return L00.Sum() / N;
        }
        //水平角方程
        public double GetXL1(double Yi, double Ys0, double Di0)
        {
            // Derivatives of the azimuth by the station's X and Y, in arcseconds per metre.
            return rou * (Yi - Ys0) / (Di0 * Di0);
        }
        public double GetXL2(double Xi, double Xs0, double Di0)
        {
            return -rou * (Xi - Xs0) / (Di0 * Di0);
        }
        public double GetXL5(double Li, double Z0, double Ti0)
        {
            // Shifting by 180, folding and shifting back puts the misclosure in [-180, 180) before
            // it becomes arcseconds: a raw 359.99 becomes -0.01, i.e. -36.
            return (deg2deg(Li + Z0 - Ti0 + 180) - 180) * 3600;
        }
        //天顶距方程
        public double GetXK1(double Xi, double Xs0, double Zi, double Zs0, double Si0, double Di0)
        {
            // Derivatives of the zenith angle acos(dZ/S) by the station's X, Y and Z, in
            // arcseconds per metre.
            return -rou * (Xi - Xs0) * (Zi - Zs0) / (Si0 * Si0 * Di0);
        }
        public double GetXK2(double Yi, double Ys0, double Zi, double Zs0, double Si0, double Di0)
        {
            return -rou * (Yi - Ys0) * (Zi - Zs0) / (Si0 * Si0 * Di0);
        }
        public double GetXK3(double Di0, double Si0)
        {
            return rou * Di0 / (Si0 * Si0);
        }
        public double GetXK5(double Di0, double Ai, double Ai0)
        {
            // The refraction term is about 2.27 arcseconds for D = 1000 m.
            return rou * Di0 * K / 2 / R + (Ai - Ai0) * 3600;
        }
        //虚测站点坐标计算
        public double GetX0(double Xi, double Si, double Ai, double Ti)
        {
            // Si·sin(Ai) is the horizontal distance for zenith angle Ai in degrees; the station
            // lies that far back from point i along Ti.
            return Xi - Si * Math.Sin(Deg2Rad(Ai)) * Math.Cos(Deg2Rad(Ti));
        }
        public double GetY0(double Yi, double Si, double Ai, double Ti)
        {
            return Yi - Si * Math.Sin(Deg2Rad(Ai)) * Math.Sin(Deg2Rad(Ti));
        }
        public double GetZ0(double Zi, double Si, double Ai)
        {
            return Zi - Si * Math.Cos(Deg2Rad(Ai));
        }

        //计算 三角形夹角
        public double GetTriangleAngle(double Si, double Sj, double Ai, double Aj, double dX, double dY)
        {
            double Di = Si * Math.Sin(Deg2Rad(Ai));
            double Dj = Sj * Math.Sin(Deg2Rad(Aj));
            double Dij = Math.Sqrt(dX * dX + dY * dY);
            return GetTriangleAngle(Di, Dj, Dij);
        }
        public double GetTriangleAngle(double Di, double Dj, double Dij)
        {
            // Returns the angle opposite Dj, in radians: sides 6 and 10 with 8 opposite give
            // cosine 0.6, about 0.927 rad.
            return Math.Acos((Di * Di + Dij * Dij - Dj * Dj) / (2 * Di * Dij));
        }
        //计算 水平角
        public double GetTi(double Tij, double angle)
        {
            return Rad2Deg(Tij - angle);
        }
        //计算天顶仪到某点的坐标与测站坐标的方位角方向
        public double GetTi0(double Xi, double Xs0, double Yi, double Ys0)
        {
            return arctan(Yi - Ys0, Xi - Xs0);
        }

        public double arctan(double dy, double dx)
        {
            /// 1.通过x/y求arctan值
            double Angle = Math.Atan2(dy, dx); //根据斜率求出与坐标系之间的夹角
            // The angle is counted from +X toward +Y; arctan(-1, 0) gets -π/2 from Math.Atan2 and
            // returns 3π/2.
            if (Angle < 0)
            {
                Angle += 2 * Math.PI; // 转为0到2π之间
            }
            return Angle;
        }
        //计算近似平距和近似天顶距
        public double GetDi0(double Xi, double Xs0, double Yi, double Ys0)
        {
            return Math.Sqrt((Xi - Xs0) * (Xi - Xs0) + (Yi - Ys0) * (Yi - Ys0));
        }
        public double GetAi0(double Xi, double Yi, double Zi, double Xs0, double Ys0, double Zs0)
        {
            // If the point coincides with the station, the 0/0 yields NaN.
            return Math.Acos((Zi - Zs0) / Math.Sqrt((Xi - Xs0) * (Xi - Xs0) + (Yi - Ys0) * (Yi - Ys0) + (Zi - Zs0) * (Zi - Zs0)));
        }

        //常用的距离计算，角度弧度转换
        public double getD(double dx, double dy)
        {
            return Math.Sqrt(dx * dx + dy * dy);
        }
        public double getD(double dx, double dy, double dz)
        {
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        public double Deg2Rad(double deg)
        {    //度转换为弧度
            return deg * Math.PI / 180.0;
        }

        public double Rad2Deg(double rad)
        {    //弧度转换为度
            return rad * 180.0 / Math.PI;
        }
        public double deg2deg(double deg)
        {
            // 725 gives 5 and -30 gives 330. NaN fails every comparison and would keep adding 360,
            // so it is returned as is.
            if (deg >= 360)
                return deg2deg(deg - 360);
            else if (deg >= 0 || double.IsNaN(deg))
                return deg;
            else
                return deg2deg(deg + 360);

        }

        public StaPoint getStaPointBy2p(StaPoint lsp1, StaPoint lsp2)
        {
            double x1 = lsp1.x, y1 = lsp1.y, z1 = lsp1.z, A1 = Deg2Rad(lsp1.har), Z1 = Deg2Rad(lsp1.var), si1 = lsp1.sd;
            double x2 = lsp2.x, y2 = lsp2.y, z2 = lsp2.z, A2 = Deg2Rad(lsp2.har), Z2 = Deg2Rad(lsp2.var), si2 = lsp2.sd;
            double[] Coor = new double[2]; //平面坐标
            double heith = 0;   //高程

            try
            {
                // is the object on the right hand side of line1(XA,YA)--(XB,YB)?
                double dA = A2 - A1;
                // dA is the turn from the first to the second horizontal angle, folded into [0,
                // 2π]. Above π the points are passed in swapped order, which puts the intersection
                // on the other side of the line joining them.
                if (dA < 0)
                    dA += Math.PI * 2;
                else if (dA > Math.PI * 2)
                    dA -= Math.PI * 2;

                if (dA > Math.PI)
                {
                    //求出两个平距
                    double D1 = Math.Sin(Z1) * si1;//平距=sin（天顶距）*斜距
                    double D2 = Math.Sin(Z2) * si2;
                    linearIntersection_cw(out Coor, x2, y2, D2, x1, y1, D1);
                }
                else
                {
                    double D1 = Math.Sin(Z1) * si1;//平距=sin（天顶距）*斜距
                    double D2 = Math.Sin(Z2) * si2;
                    linearIntersection_cw(out Coor, x1, y1, D1, x2, y2, D2);
                }

                double Hi = z1 - Math.Cos(Z1) * si1;//高差=天头距余弦* 斜距
                double Hj = z2 - Math.Cos(Z2) * si2;
                heith = (Hi + Hj) / 2;
            }
            catch
            {
            }
            // If the try block throws, the exception is dropped and whatever Coor and heith hold
            // at that point is returned.
            return new StaPoint()
            {
                x = Coor[0],
                y = Coor[1],
                z = heith,
            };
        }

        public void linearIntersection_cw(out double[] coor, double xa, double ya, double da, double xb, double yb, double db)
        {
            /*
             * intersection with two known points and two computed distance values.
             * */

            coor = new double[2];
            if (ya == yb)
                yb += 1e-12;

            // ab is the bearing of A→B from +Y toward +X; la = π/2 - ab is the same direction
            // measured from +X toward +Y.
            double ab = Math.Atan2(xb - xa, yb - ya);
            double la = (Math.PI / 2) - ab;
            if (la < 0)
                la += (Math.PI * 2);
            double l = da;
            double d = db;
            double c = Math.Sqrt((xa - xb) * (xa - xb) + (ya - yb) * (ya - yb));
            // The cosine is clamped to [-1, 1], so distances that cannot close a triangle give u =
            // 0 or π instead of NaN.
            double u = Math.Acos(Math.Max(-1, Math.Min(1, (c * c + l * l - d * d) / (2 * c * l))));
            double dc = l * Math.Cos(u);
            double dcProj = Math.Sqrt(l * l - dc * dc);

            // The point lies dc along A→B and dcProj to its left: A(0,0), B(0,10), da 6 and db 8
            // give dc 3.6, dcProj 4.8 and the point (-4.8, 3.6), which is 6 from A and 8 from B.
            coor[0] = xa + dc * Math.Cos(la) - dcProj * Math.Sin(la);
            coor[1] = ya + dc * Math.Sin(la) + dcProj * Math.Cos(la);
        }
    }
}
