/*
 * Rasterises measured points into integer grids so a point can be found by its Xe and M
 * coordinates without scanning the point lists. AnTuSuoJi_UpdateInResult fills the Map1 grids from
 * the current task result for GetPicXYZ, GetValue, GetDs and GetM. AnTuSuoJi_Ini fills both the
 * Map1 and Map2 grids from two data sets over a mileage window, renders their Ds difference as an
 * image and prepares SecCompare. Both initialisers replace the shared bounds Wmin..Hmax, which
 * every query uses to turn coordinates into cell indices, so queries give nothing useful until one
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TOUModel;
using System.Windows;
using Math_House;
using JALLEREN.Tool;

namespace JALLEREN.Module
{
   public class MapQuickSearch
    {
        /// <summary>
        /// Grids for the first data set, indexed [column, row] with column = round(Xe *
        /// CellsPerMetre) - Wmin and row = round(M * CellsPerMetre) - Hmin; each cell holds the
        /// quantity times ValueScale as an int, and 0 where no point fell.
        /// </summary>
        private int[,] Map1_Xs;
        private int[,] Map1_Ys;
        private int[,] Map1_Ds;
        private int[,] Map1_M;
        private int[,] Map1_Xe;
        /// <summary>
        /// Occupancy marks built only by AnTuSuoJi_Ini: column + 1 for a filled cell, so any value
        /// above 0 means the cell holds a point.
        /// </summary>
        private int[,] Map1_N;

        /// <summary>
        /// Same layout as the Map1 grids, filled only by AnTuSuoJi_Ini from the second data set.
        /// </summary>
        private int[,] Map2_Xs;
        private int[,] Map2_Ys;
        private int[,] Map2_Ds;
        private int[,] Map2_M;
        private int[,] Map2_Xe;
        private int[,] Map2_N;

        /// <summary>
        /// Per-cell Ds difference (first set minus second) passed to the image writer; 999 marks
        /// cells not filled in both sets.
        /// </summary>
        private float[,] ComparePhoto;

        private TOUModel.CenterLine_Unit centerLine_Unit = new CenterLine_Unit();
        /// <summary>
        /// Grid bounds in cell units, inclusive; column index 0 corresponds to Wmin and row index 0
        /// to Hmin. Both initialisers reset them to 0 if they throw.
        /// </summary>
        private int Wmin = 0;
        private int Wmax = 0;
        private int Hmin = 0;
        private int Hmax = 0;
        /// <summary>
        /// At 200 a cell spans 0.005 coordinate units, so points closer than that on both axes
        /// share a cell and the later point overwrites the earlier one.
        /// </summary>
        private double CellsPerMetre =200;
        /// <summary>
        /// Stored values keep three decimals: Ds 1.2347 becomes (int)1234.7 = 1234 and reads back
        /// as 1.234, since the cast truncates toward zero.
        /// </summary>
        private double ValueScale = 1000;


        //初始化--数组结果
        public void AnTuSuoJi_UpdateInResult()
        {
            // Rebuilds only the Map1 grids; the Map2 and N grids are left as they were. There is
            // no per-point range check, so a point outside the stated extents throws into the
            // catch, leaving the grids partly filled and the bounds zeroed.
            try
            {
                this.centerLine_Unit = PublicResource.project_now.centerLine_Now;

                // Floor for minima and Ceiling for maxima keep every rounded point inside:
                // xmin_all = -1.234 gives Floor(-246.8) = -247, and a point at Xe = -1.234 lands
                // in column Round(-246.8) + 247 = 0.
                this.Wmin = (int)Math.Floor(PublicResource.task_Result.DataMessage.xmin_all * CellsPerMetre);
                this.Wmax = (int)Math.Ceiling(PublicResource.task_Result.DataMessage.xmax_all * CellsPerMetre);
                this.Hmin = (int)Math.Floor(PublicResource.task_Result.DataMessage.ymin_all * CellsPerMetre);
                this.Hmax = (int)Math.Ceiling(PublicResource.task_Result.DataMessage.ymax_all * CellsPerMetre);
                // +1 because both bounds are inclusive cell indices.
                int w = Wmax - Wmin + 1;
                int h = Hmax - Hmin + 1;
                this.Map1_M = new int[w, h];
                this.Map1_Xs = new int[w, h];
                this.Map1_Ys = new int[w, h];
                this.Map1_Ds = new int[w, h];
                this.Map1_Xe = new int[w, h];
                for (int i = 0; i < PublicResource.task_Result.DataMessage.lp_num; i++)
                {
                    // Xe picks the column and M the row; Math.Round rounds exact halves to the
                    // even index by default.
                    int Wnow = (int)(Math.Round(PublicResource.task_Result.DataMessage.lp_Xe[i] * CellsPerMetre) - Wmin);
                    int Hnow = (int)(Math.Round(PublicResource.task_Result.DataMessage.lp_M[i] * CellsPerMetre) - Hmin);
                    this.Map1_M[Wnow, Hnow] = (int)(PublicResource.task_Result.DataMessage.lp_M[i] * ValueScale);
                    this.Map1_Xs[Wnow, Hnow] = (int)(PublicResource.task_Result.DataMessage.lp_Xs[i] * ValueScale);
                    this.Map1_Ys[Wnow, Hnow] = (int)(PublicResource.task_Result.DataMessage.lp_Ys[i] * ValueScale);
                    this.Map1_Ds[Wnow, Hnow] = (int)(PublicResource.task_Result.DataMessage.lp_Ds[i] * ValueScale);
                    this.Map1_Xe[Wnow, Hnow] = (int)(PublicResource.task_Result.DataMessage.lp_Xe[i] * ValueScale);
                }
            }
            catch
            {
                this.Wmin = 0;
                this.Wmax = 0;
                this.Hmin = 0;
                this.Hmax = 0;
            }

        }
        //点到图像坐标
        public bool GetPicXYZ(double xnow, double ynow, out double x0, out double y0, out double z0, out int AX, out int AY)
        {
            // Finds the filled cell at or nearest to (xnow, ynow), where filled means M or Ds is
            // non-zero, and converts its Xs/Ys through Get_NEZ using the current centre line and
            // ynow as the mileage. AX/AY return the cell indices for later GetDs/GetM calls.
            // Returns false with all outputs 0 when nothing is found or an exception occurs.
            x0 = 0;
            y0 = 0;
            z0 = 0;
            AX = 0;
            AY = 0;
            try
            {
                int Wnow = (int)Math.Round(xnow * CellsPerMetre) - Wmin;
                int Hnow = (int)Math.Round(ynow * CellsPerMetre) - Hmin;
                // The start cell is read without a bounds check, so a query outside the grid
                // throws here and returns false without searching.
                if (Map1_M[Wnow, Hnow] != 0 || Map1_Ds[Wnow, Hnow] != 0)
                {
                    AX = Wnow;
                    AY = Hnow;
                    Math_House.Curve_element_calculation.Get_NEZ(PublicResource.project_now.centerLine_Now.P_cef, PublicResource.project_now.centerLine_Now.V_cef, ynow, Map1_Xs[Wnow, Hnow] / ValueScale, Map1_Ys[Wnow, Hnow] / ValueScale, out x0, out  y0, out  z0);
                    return true;
                }
                else
                {
                    // Spiral search beginning one column to the right of the start. With dx = i -
                    // Wnow and dy = j - Hnow, the branches below walk square rings: from (1,0) the
                    // steps go to (1,-1), (0,-1), (-1,-1), (-1,0), (-1,1), (0,1), (1,1), then out
                    // to (2,1) for the next ring.
                    int i = Wnow + 1, j = Hnow;
                    // 400 steps cover every ring up to nine cells from the start (19 x 19 - 1 =
                    // 360 cells) plus 40 cells of the tenth; cells outside the grid still use up
                    // steps.
                    for (int K = 0; K < 400; K++)
                    {
                        if (i >= 0 && j >= 0 && i <= Wmax - Wmin && j <= Hmax - Hmin)
                        {
                            if (Map1_M[i, j] != 0 || Map1_Ds[i, j] != 0)
                            {
                                AX = i;
                                AY = j;
                                Math_House.Curve_element_calculation.Get_NEZ(PublicResource.project_now.centerLine_Now.P_cef, PublicResource.project_now.centerLine_Now.V_cef, ynow, Map1_Xs[i, j] / ValueScale, Map1_Ys[i, j] / ValueScale, out x0, out  y0, out  z0);
                                return true;
                            }


                        }
                        if (i - Wnow >= 0)
                        {
                            if (i - Wnow <= j - Hnow)
                            {
                                i = i + 1;
                            }
                            else if (i - Wnow <= Hnow - j)
                            {
                                i = i - 1;

                            }
                            else
                            {
                                j = j - 1;
                            }
                        }
                        else
                        {
                            if (Wnow - i <= j - Hnow)
                            {
                                i = i + 1;
                            }
                            else if (Wnow - i < Hnow - j)
                            {
                                i = i - 1;
                            }
                            else
                            {
                                j = j + 1;
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;

        }
        /// <summary>
        /// Reads by cell indices as returned in AX/AY by GetPicXYZ, with no range check; GetM works
        /// the same way.
        /// </summary>
        public double GetDs(int Axnow, int Aynow)
        {
            return this.Map1_Ds[Axnow, Aynow]/ValueScale;
        }
        public double GetM(int Axnow, int Aynow)
        {
            return this.Map1_M[Axnow, Aynow] / ValueScale;
        }
        /// <summary>
        /// The type string selects the grid, with a "2" suffix for the second data set. Returns NaN
        /// for an unknown type, a cell outside the grid or a grid not yet built, because the
        /// exception is swallowed; an empty cell inside the grid gives 0.
        /// </summary>
        public double GetValue(string type, double xnow, double ynow)
        {
            int Wnow = (int)Math.Round(xnow * CellsPerMetre) - Wmin;
            int Hnow = (int)Math.Round(ynow * CellsPerMetre) - Hmin;
            double Value = double.NaN;
            try
            {
                switch (type)
                {
                    case "Xs":
                        Value = this.Map1_Xs[Wnow,Hnow]/ValueScale;
                        break;
                    case "Ys":
                        Value = this.Map1_Ys[Wnow, Hnow] / ValueScale;
                        break;
                    case "M":
                        Value = this.Map1_M[Wnow, Hnow] / ValueScale;
                        break;
                    case "Ds":
                        Value = this.Map1_Ds[Wnow, Hnow] / ValueScale;
                        break;
                    case "Xe":
                        Value = this.Map1_Xe[Wnow, Hnow] / ValueScale;
                        break;
                    case "Xs2":
                        Value = this.Map2_Xs[Wnow, Hnow] / ValueScale;
                        break;
                    case "Ys2":
                        Value = this.Map2_Ys[Wnow, Hnow] / ValueScale;
                        break;
                    case "M2":
                        Value = this.Map2_M[Wnow, Hnow] / ValueScale;
                        break;
                    case "Ds2":
                        Value = this.Map2_Ds[Wnow, Hnow] / ValueScale;
                        break;
                    case "Xe2":
                        Value = this.Map2_Xe[Wnow, Hnow] / ValueScale;
                        break;
                }
                
            }
            catch
            {
            }
            return Value;
        }

        //初始化--数组比较
        public void AnTuSuoJi_Ini(Data_Message dM1 ,Data_Message dM2,double startM,double endM, string savephotopath, List<ColorPicker> LCP)
        {
  
            // Spans the union of both sets' Xe extents and the mileage window startM..endM; points
            // outside are skipped instead of throwing. Example: startM 10.0 and endM 10.5 give
            // Hmin 2000, Hmax 2100 and 101 rows.
            try
            {
                double W1min = Math.Floor(dM1.xmin_all * CellsPerMetre);
                double W2min = Math.Floor(dM2.xmin_all * CellsPerMetre);
                double W1max = Math.Ceiling(dM1.xmax_all * CellsPerMetre);
                double W2max = Math.Ceiling(dM2.xmax_all * CellsPerMetre);
                this.Wmin = (int)Math.Min(W1min, W2min);
                this.Wmax = (int)Math.Max(W1max, W2max);
                this.Hmin = (int)Math.Floor(startM * CellsPerMetre);
                this.Hmax = (int)Math.Ceiling(endM * CellsPerMetre);
                int w = Wmax - Wmin + 1;
                int h = Hmax - Hmin + 1;
                this.Map1_M = new int[w, h];
                this.Map1_Xs = new int[w, h];
                this.Map1_Ys = new int[w, h];
                this.Map2_Xs = new int[w, h];
                this.Map2_Ys = new int[w, h];


                this.Map1_N = new int[w, h];
                this.Map2_N = new int[w, h];
                this.Map1_Ds = new int[w, h];
                this.Map2_Ds = new int[w, h];
                this.Map2_M = new int[w, h];
                this.Map1_Xe = new int[w, h];
                this.Map2_Xe = new int[w, h];

                this.ComparePhoto = new float[w, h];

                for (int i = 0; i < dM1.lp_num; i++)
                {
                 
                    int Wnow = (int)(Math.Round(dM1.lp_Xe[i] * CellsPerMetre) - Wmin);
                    int Hnow = (int)(Math.Round(dM1.lp_M[i] * CellsPerMetre) - Hmin);
                    if (Wnow >= 0 && Wnow < w && Hnow >= 0 && Hnow < h)
                    {
                        this.Map1_M[Wnow, Hnow] = (int)(dM1.lp_M[i] * ValueScale);
                        this.Map1_Xs[Wnow, Hnow] = (int)(dM1.lp_Xs[i] * ValueScale);
                        this.Map1_Ys[Wnow, Hnow] = (int)(dM1.lp_Ys[i] * ValueScale);
                        // Column + 1 keeps the mark positive even for column 0, since 0 means
                        // empty.
                        this.Map1_N[Wnow, Hnow] = Wnow + 1;
                        this.Map1_Ds[Wnow, Hnow] = (int)(dM1.lp_Ds[i] * ValueScale);
                        this.Map1_Xe[Wnow, Hnow] = (int)(dM1.lp_Xe[i] * ValueScale);
                    }
                    
                }
                for (int i = 0; i < dM2.lp_num; i++)
                {
                    int Wnow = (int)Math.Round(dM2.lp_Xe[i] * CellsPerMetre) - Wmin;
                    int Hnow = (int)Math.Round(dM2.lp_M[i] * CellsPerMetre) - Hmin;
                    if (Wnow >= 0 && Wnow < w && Hnow >= 0 && Hnow < h)
                    {
                        this.Map2_Xs[Wnow, Hnow] = (int)(dM2.lp_Xs[i] * ValueScale);
                        this.Map2_Ys[Wnow, Hnow] = (int)(dM2.lp_Ys[i] * ValueScale);
                        this.Map2_N[Wnow, Hnow] = Wnow + 1;
                        this.Map2_Ds[Wnow, Hnow] = (int)(dM2.lp_Ds[i] * ValueScale);
                        this.Map2_M[Wnow, Hnow] = (int)(dM2.lp_M[i] * ValueScale);
                        this.Map2_Xe[Wnow, Hnow] = (int)(dM2.lp_Xe[i] * ValueScale);
                    }
                }

                  //统筹获取舱的范围
                PublicResource.task_now1.DataMessage.xmin =Wmin /CellsPerMetre;
                // With the line above, writes the grid bounds back to task_now1 in coordinate
                // units; they can be slightly wider than the data because of the Floor/Ceiling in
                // cell units.
                PublicResource.task_now1.DataMessage.xmax = Wmax / CellsPerMetre;
                PublicResource.task_now1.DataMessage.ymin = Hmin / CellsPerMetre;
                PublicResource.task_now1.DataMessage.ymax = Hmax / CellsPerMetre;

                for (int i = 0; i < w; i++)
                {
                    for (int j = 0; j < h; j++)
                    {
                        // Both N grids store column + 1 for the same column, so equality with a
                        // positive value means the cell is filled in both sets. Example: Ds 1.234
                        // and 1.229 give (1234 - 1229) / 1000 = 0.005.
                        if (Map1_N[i, j] == Map2_N[i, j] && Map1_N[i, j] > 0)
                        {
                            this.ComparePhoto[i, j] = (float)((Map1_Ds[i, j] - Map2_Ds[i, j]) / ValueScale);
                        }
                        else
                        {
                            this.ComparePhoto[i, j] = 999;
                        }


                    }

                }
                // ToList makes a new list, which is passed to GetComparePic in place of the
                // caller's.
                LCP = LCP.ToList<ColorPicker>();
                GetPhoto GP = new GetPhoto();
                GP.GetComparePic(savephotopath, w, h, ComparePhoto, LCP);


            }
            catch
            {
                this.Wmin = 0;
                this.Wmax = 0;
                this.Hmin = 0;
                this.Hmax = 0;
            }

        }
        /// <summary>
        /// Compares the two sets along the row nearest mileage m. It needs the N grids from
        /// AnTuSuoJi_Ini, and an m outside that window gives an out-of-range row and throws.
        /// lpp_all gets every filled cell of the row in column order: first-set points in X1/Y1 and
        /// second-set points in X2/Y2, with the other pair 0.
        /// </summary>
        public void SecCompare(double m, Section_Unit su,
       out List<Math_House.Point_Pair> lpp, out List<Math_House.Point_Pair> lpp_all)
        {
            lpp = new List<Point_Pair>();
            lpp_all = new List<Point_Pair>();

            int Hnow = (int)Math.Round(m * CellsPerMetre - Hmin);
            for (int W_Now = 0; W_Now < Wmax - Wmin + 1; W_Now++)
            {

                if (Map1_N[W_Now, Hnow] > 0)
                {
                    Point_Pair pp1 = new Point_Pair { X1 = Map1_Xs[W_Now, Hnow] / ValueScale, X2 = 0, Y1 = Map1_Ys[W_Now, Hnow] / ValueScale, Y2 = 0 };
                    lpp_all.Add(pp1);
                }
                if (Map2_N[W_Now, Hnow] > 0)
                {
                    Point_Pair pp2 = new Point_Pair { X1 = 0, X2 = Map2_Xs[W_Now, Hnow] / ValueScale, Y1 = 0, Y2 = Map2_Ys[W_Now, Hnow] / ValueScale };
                    lpp_all.Add(pp2);
                }
             
                }

            // Distances are measured from the section's focus point.
            double Focus_cx = su.Ds.Focus_X;
            double Focus_cy = su.Ds.Focus_Y;

            // Per-column squared distances from the focus, one array per set. A column stays 0
            // when that set has no point there or its point lies exactly on the focus. Each column
            // is visited once, so S_Now is still 0 when checked below.
            double[] S_Now = new double[Wmax - Wmin + 1];
            double[] Sr1 = new double[Wmax - Wmin+1];
            double[] Sr2 = new double[Wmax - Wmin + 1];
            for (int W_Now = 0; W_Now < Wmax - Wmin+1; W_Now++)
            {
                if (Map1_N[W_Now, Hnow] > 0)
                {
                    double D_2Now = (Map1_Ys[W_Now, Hnow] / ValueScale - Focus_cy) * (Map1_Ys[W_Now, Hnow] / ValueScale - Focus_cy) + (Map1_Xs[W_Now, Hnow] / ValueScale - Focus_cx) * (Map1_Xs[W_Now, Hnow] / ValueScale - Focus_cx);

                    if (Sr1[W_Now] < D_2Now)
                        Sr1[W_Now] = D_2Now;


                }
                if (Map2_N[W_Now, Hnow] > 0)
                {
                    double D_2Now = (Map2_Ys[W_Now, Hnow]/ ValueScale - Focus_cy) * (Map2_Ys[W_Now, Hnow] / ValueScale - Focus_cy) + (Map2_Xs[W_Now, Hnow] / ValueScale - Focus_cx) * (Map2_Xs[W_Now, Hnow] / ValueScale - Focus_cx);
                    if (Sr2[W_Now] < D_2Now)
                        Sr2[W_Now] = D_2Now;
                }

            }
            for (int W_Now = 0; W_Now < Wmax - Wmin + 1; W_Now++)
            {
                if (S_Now[W_Now] == 0)
                {
                    // Only columns filled in both sets are compared.
                    if (Sr1[W_Now] == 0 || Sr2[W_Now] == 0)
                        continue;
                    S_Now[W_Now] = S_Now[W_Now] + 1;
                    // Samples every 20th column counted from Wmin, which is every 0.1 units at 200
                    // cells per unit; a sampled column missing either set is skipped, not replaced
                    // by a neighbour.
                    if (W_Now % 20 == 0)
                    {
                        // ds is the first set's distance minus the second's. Squared distances
                        // 7.29 and 7.263025 give 2.700 - 2.695 = 0.005, so ds is positive when the
                        // first set lies farther from the focus.
                        Point_Pair pp = new Point_Pair { X1 = Map1_Xs[W_Now, Hnow] / ValueScale, Y1 = Map1_Ys[W_Now, Hnow] / ValueScale, X2 = Map2_Xs[W_Now, Hnow] / ValueScale, Y2 = Map2_Ys[W_Now, Hnow] / ValueScale, ds = -Math.Sqrt(Sr2[W_Now]) + Math.Sqrt(Sr1[W_Now]) };
                        lpp.Add(pp);
                    }
                }

            }


        }


    }
}
