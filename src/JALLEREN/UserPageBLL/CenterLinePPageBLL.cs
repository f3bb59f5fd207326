/*
 * Holds the bindable state of a page with two editable grids: Plane_ce_showing rows in
 * Oplance_ce_Showing and Plane_jd rows in Oplane_Jdf, plus pick-lists and single-value fields that
 * notify through RisPropertyChanged. Ini(true) fills both grids from
 * PublicResource.centerline_unit, and either Updata overload rebuilds the row grid from another
 * list, deriving display fields such as Kind_show, Line_R and a degree-minute-second text of
 * Azimuthan. PlaneshowToCe turns the rows back into Plane_ce, taking kind and side from those
 * display fields. isChangeCe and isChangeJdf are set when a grid collection is replaced and
 * cleared again by Ini.
 */
using System;
using System.Collections.Generic;
using TOUPublic.Public.Tool;
using Math_House;
using System.Collections.ObjectModel;
using System.Windows;
using TOUPublic.UI.Form;
using JALLEREN.Module;

namespace JALLEREN.UserPageBLL
{
    public class CenterLinePPageBLL : NotityHelper
    {
        /// <summary>
        /// Fills the pick-lists and, when isLoad is true, rebuilds both grids from
        /// PublicResource.centerline_unit; with isLoad false it stops after the pick-lists and the
        /// flag reset and leaves the grids as they are.
        /// </summary>
        public void Ini(bool isLoad = false)
        {
            LineType_Ds = new List<Kind_pcs>();
            LineType_Ds.Add(Kind_pcs.直线);
            LineType_Ds.Add(Kind_pcs.曲线);
            LineType_Ds.Add(Kind_pcs.缓和曲线);

            Line_R_Ds.Add(Line_R.Left);
            Line_R_Ds.Add(Line_R.Right);

            // Lr_Ds holds the numeric side codes kept in l_r; in the conversions below -1 pairs
            // with Line_R.Left and 1 with Line_R.Right.
            Lr_Ds.Add(-1);
            Lr_Ds.Add(1);
            // Cleared before the early return, so a call with isLoad false also starts with no
            // pending grid changes.
            isChangeCe = false;
            isChangeJdf = false;
            if(isLoad==false)
            {
                return;
            }
            // A null centerline_unit, or a null P_jdf or P_cef on it, leaves the matching grid
            // unchanged instead of clearing it.
            if(PublicResource.centerline_unit!=null)
            {
                if(PublicResource.centerline_unit.P_jdf!=null)
                {
                    // Assigning through the property raises isChangeJdf; the reset at the end of
                    // this method undoes that, so a load does not count as an edit.
                    Oplane_Jdf = new ObservableCollection<Plane_jd>();
                    foreach(Plane_jd jd in PublicResource.centerline_unit.P_jdf)
                    {
                        // Each entry is rebuilt field by field into a new Plane_jd, so edits made
                        // to the grid item change the new object and not the one held in P_jdf.
                        Plane_jd jdCopy = new Plane_jd()
                        {
                            X = jd.X,
                             Y = jd.Y,
                              Ls1 = jd.Ls1,
                               Ls2 = jd.Ls2,
                                T1 = jd.T1,
                                 Mileage = jd.Mileage,
                                  Name = jd.Name,
                                   R = jd.R,
                                    R1 = jd.R1,
                                     R2 = jd.R2,
                                      T2 = jd.T2,
                                       a = jd.a
                        };
                        Oplane_Jdf.Add(jdCopy);
                    }
                }
                if(PublicResource.centerline_unit.P_cef!=null)
                {
                    Oplance_ce_Showing = new ObservableCollection<Plane_ce_showing>();
                    for(int i=0;i< PublicResource.centerline_unit.P_cef.Count;i++)
                    {
                        Plane_ce c = PublicResource.centerline_unit.P_cef[i];
                        // Zero-length entries are left out, so the grid can hold fewer rows than
                        // P_cef.Count; Updata(List<Plane_ce>) has no such filter.
                        if(c.Ls==0)
                        {
                            continue;
                        }
                        Plane_ce_showing showing = new Plane_ce_showing()
                        {
                            X = c.X,
                            Y = c.Y,
                            Azimuthan = c.Azimuthan,
                            Ls = c.Ls,
                            R = c.R,
                            R1 = c.R1,
                            R2 = c.R2,
                            Kind = c.Kind,
                            Mileage = c.Mileage,
                             l_r = c.l_r,
                            La_cos = c.La_cos,
                            La_sin = c.La_sin,
                            A = c.A,
                            C = c.C,
                            Center_x = c.Center_x,
                            Center_y = c.Center_y,
                            Name = c.Name
                        };
                        // Kind_pc.C rows show a constant radius by copying R into both R1 and R2;
                        // any kind other than C or L falls through to 缓和曲线.
                        if(showing.Kind == Kind_pc.C)
                        {
                            showing.Kind_show = Kind_pcs.曲线;
                            showing.R1 = showing.R;
                            showing.R2 = showing.R;
                        }
                        else if(showing.Kind == Kind_pc.L)
                        {
                            showing.Kind_show = Kind_pcs.直线;
                        }
                        else
                        {
                            showing.Kind_show = Kind_pcs.缓和曲线;
                        }
                        // Only -1 maps to Left; 1, 0 or any other code shows as Right.
                        if(showing.l_r ==-1)
                        {
                            showing.Line_R = Line_R.Left;
                        }
                        else
                        {
                            showing.Line_R = Line_R.Right;
                        }
                        // Converts the radian angle to degree-minute-second text: 0.5 rad is
                        // 28.6479°, giving 28 degrees, floor(0.6479*60) = 38 minutes and about
                        // 52.40 seconds, shown as 28°38′52.40″, with N2 giving the seconds two
                        // decimals.
                        double YDufenmiaima = (showing.Azimuthan * 180.0 / Math.PI);
                        int YzDu = (int)Math.Floor(YDufenmiaima);
                        int Yzfen = (int)Math.Floor((YDufenmiaima - YzDu) * 60);
                        double Yzmiao = (3600.0 * YDufenmiaima) - (3600 * YzDu) - 60 * Yzfen;
                        showing.La1_dufenmiao = YzDu + "°" + Yzfen + "′" + string.Format("{0:N2}", Yzmiao) + "″";
                        Oplance_ce_Showing.Add(showing);
                    }
                }
            }
            // Assigning Oplane_Jdf and Oplance_ce_Showing above raised both change flags, so they
            // are cleared again to mark the freshly loaded grids as unedited.
            isChangeCe = false;
            isChangeJdf = false;
         }
        // 删除所有平曲线线元信息
        public void Delete_pce()
        {
            // A null Selection_ce2 means clearing every row after DetermineBox confirms; only an
            // explicit false result cancels, so a true or a null result both clear the grid.
            if (Selection_ce2 == null)
            {
                DetermineBox _DetermineBox = new DetermineBox("是否删除所有平曲线线元信息");
                bool? dialogResult = _DetermineBox.ShowDialog();
                if (dialogResult == false)
                {
                    RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
                    return;
                }
                else
                {
                    // Clear empties the existing collection in place, so the setter is not used
                    // and isChangeCe is not raised by this path.
                    Oplance_ce_Showing.Clear();
                }
               
            }
            // After a clear the selection is still null and success is reported; otherwise Remove
            // decides, and a selection not found in the grid gets the 请选择需要删除的信息! message.
            if (Selection_ce2 == null || Oplance_ce_Showing.Remove(Selection_ce2))
                RisMessageBoxBroadCastEvent("删除成功!");
            else
                RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
        }
        /// <summary>
        /// Same flow as Delete_pce applied to Oplane_Jdf: a null Selection_jd asks before clearing
        /// every Plane_jd row, otherwise only the selected row is removed.
        /// </summary>
        public void Delete_pjd()
        {
            if (Selection_jd == null)
            {
                DetermineBox _DetermineBox = new DetermineBox("是否删除所有平曲线交点信息");
                bool? dialogResult = _DetermineBox.ShowDialog();
                if (dialogResult == false)
                {
                    RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
                    return;
                }
                else
                {
                    Oplane_Jdf.Clear();
                }

            }
            if (Selection_jd == null || Oplane_Jdf.Remove(Selection_jd))
                RisMessageBoxBroadCastEvent("删除成功!");
            else
                RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
        }

        public void MessageShow(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }

        /// <summary>
        /// Rebuilds the row grid from Plane_CE items, mapping start point, start direction, length
        /// and start and end radii onto new rows, then deriving C and A from the radii before the
        /// kind fixes them up.
        /// </summary>
        public void Updata(List<Plane_CE> l)
        {
            // A new collection goes through the setter, which notifies the page and raises
            // isChangeCe, so the rebuilt grid counts as changed.
            Oplance_ce_Showing = new ObservableCollection<Plane_ce_showing>();
            foreach (Plane_CE p in l)
            {
                Plane_ce_showing ceShow = new Plane_ce_showing()
                {
                    X = p.start_x,
                    Y = p.start_y,
                    Azimuthan = p.dirStart,
                    Ls = p.length,
                    Mileage = p.Mileage,
                    R1 = p.radiusStart,
                    R2 = p.radiusEnd,
                    Center_x = p.circle_x,
                    Center_y = p.circle_y,
                };
                // An infinite start radius gives C = Ls * R2 and shows R1 as 0; for example Ls 100
                // and R2 400 give C 40000 and A 200. An infinite end radius is handled the same
                // way using R1.
                if (double.IsInfinity(ceShow.R1))
                {
                    ceShow.C = ceShow.Ls * ceShow.R2;
                    ceShow.A = Math.Sqrt(ceShow.C);
                    ceShow.R1 = 0;
                }
                else if (double.IsInfinity(ceShow.R2))
                {
                    ceShow.C = ceShow.Ls * ceShow.R1;
                    ceShow.A = Math.Sqrt(ceShow.C);
                    ceShow.R2 = 0;
                }
                else
                {
                    // With both radii finite, C = Ls*R1*R2/|R2-R1|: Ls 50, R1 600 and R2 300 give
                    // 50*600*300/300 = 30000 and A about 173.2. Equal radii make the divisor 0, so
                    // C becomes infinite, or NaN when the numerator is also 0.
                    ceShow.C = ceShow.Ls * ceShow.R2 * ceShow.R1 / Math.Abs(ceShow.R2 - ceShow.R1);
                    ceShow.A = Math.Sqrt(ceShow.C);
                }
                // NaN in A or C, for instance from the square root of a negative product, is shown
                // as 0; infinite values pass through unchanged.
                if (double.IsNaN(ceShow.A))
                {
                    ceShow.A = 0;
                }
                if(double.IsNaN(ceShow.C))
                {
                    ceShow.C = 0;
                }
                // Cosine and sine are computed here from Azimuthan; Plane_CE supplies no such
                // values.
                ceShow.La_cos = Math.Cos(ceShow.Azimuthan);
                ceShow.La_sin = Math.Sin(ceShow.Azimuthan);
                if (p.LineType == Kind_pcs.直线)
                {
                    ceShow.Kind = Kind_pc.L;
                    ceShow.Kind_show = Kind_pcs.直线;
                }
                else if (p.LineType == Kind_pcs.曲线)
                {
                    // 曲线 rows take the start radius as R and reset A and C to 0, so the
                    // radius-based values above only last for the other kinds.
                    ceShow.Kind = Kind_pc.C;
                    ceShow.Kind_show = Kind_pcs.曲线;
                    ceShow.R = ceShow.R1;
                    ceShow.A = 0;
                    ceShow.C = 0;
                }
                else
                {
                    // Any LineType other than 直线 and 曲线 becomes Kind_pc.A shown as 缓和曲线.
                    ceShow.Kind = Kind_pc.A;
                    ceShow.Kind_show = Kind_pcs.缓和曲线;
                }
                // L_R.左 becomes code -1 and Left; every other side value becomes 1 and Right.
                if(p.l_r == L_R.左)
                {
                    ceShow.l_r = -1;
                    ceShow.Line_R = Line_R.Left;
                }
                else
                {
                    ceShow.l_r = 1;
                    ceShow.Line_R = Line_R.Right;
                }
                // Same text conversion as in Ini; a negative angle floors downward, so -0.5° gives
                // -1° and floor(0.5*60) = 30 minutes with 0 seconds, shown as -1°30′0.00″.
                double Dufenmiaima = (ceShow.Azimuthan * 180.0 / Math.PI);
                int zDu = (int)Math.Floor(Dufenmiaima);
                int zfen = (int)Math.Floor((Dufenmiaima - zDu) * 60);
                double zmiao = (3600.0 * Dufenmiaima) - (3600 * zDu) - 60 * zfen;
                ceShow.La1_dufenmiao = zDu + "°" + zfen + "′" + string.Format("{0:N2}", zmiao) + "″";
                Oplance_ce_Showing.Add(ceShow);
            }
        }
        /// <summary>
        /// Rebuilds the row grid from Plane_ce items, copying Kind, l_r, A and C as stored and
        /// deriving only the display fields; unlike Ini it keeps zero-length entries.
        /// </summary>
        public void Updata(List<Plane_ce> l)
        {
            Oplance_ce_Showing = new ObservableCollection<Plane_ce_showing>();
            foreach (Plane_ce p in l)
            {
                Plane_ce_showing ceShow = new Plane_ce_showing()
                {
                    X = p.X,
                    Y = p.Y,
                    Azimuthan = p.Azimuthan,
                    Ls = p.Ls,
                    Mileage = p.Mileage,
                    R = p.R,
                    R1 = p.R1,
                    R2 = p.R2,
                    Center_x = p.Center_x,
                    Center_y = p.Center_y,
                    Kind = p.Kind,
                    l_r = p.l_r,
                    C = p.C,
                    A= p.A,
                };
                // Same kind mapping as in Ini: C shows 曲线 with R copied into both end radii, L
                // shows 直线, anything else 缓和曲线.
                if (ceShow.Kind == Kind_pc.L)
                {
                    ceShow.Kind_show = Kind_pcs.直线;
                }
                else if (ceShow.Kind == Kind_pc.C)
                {
                    ceShow.Kind_show = Kind_pcs.曲线;
                    ceShow.R1 = ceShow.R;
                    ceShow.R2 = ceShow.R;
                }
                else
                {
                    ceShow.Kind_show = Kind_pcs.缓和曲线;
                }
                // Stored NaN values for A or C are shown as 0.
                if (double.IsNaN(ceShow.A))
                {
                    ceShow.A = 0;
                }
                if (double.IsNaN(ceShow.C))
                {
                    ceShow.C = 0;
                }
                // Cosine and sine are recomputed from Azimuthan rather than copied from the source
                // item.
                ceShow.La_cos = Math.Cos(ceShow.Azimuthan);
                ceShow.La_sin = Math.Sin(ceShow.Azimuthan);
                // Only l_r -1 shows as Left; every other code shows as Right.
                if(p.l_r == -1)
                {
                    ceShow.Line_R = Line_R.Left;
                }
                else
                {
                    ceShow.Line_R = Line_R.Right;
                }
                double Dufenmiaima = (ceShow.Azimuthan * 180.0 / Math.PI);
                int zDu = (int)Math.Floor(Dufenmiaima);
                int zfen = (int)Math.Floor((Dufenmiaima - zDu) * 60);
                double zmiao = (3600.0 * Dufenmiaima) - (3600 * zDu) - 60 * zfen;
                ceShow.La1_dufenmiao = zDu + "°" + zfen + "′" + string.Format("{0:N2}", zmiao) + "″";
                Oplance_ce_Showing.Add(ceShow);
            }
        }
        /// <summary>
        /// Turns the grid rows, in grid order, into new Plane_ce objects, taking Kind from
        /// Kind_show and the side code from Line_R, so the displayed kind and side override the
        /// Kind and l_r stored on the row.
        /// </summary>
        public List<Plane_ce> PlaneshowToCe()
        {
            List<Plane_ce> l_p_ce = new List<Plane_ce>();
            foreach (Plane_ce_showing p_c in Oplance_ce_Showing)
            {
                // La_cos and La_sin are copied as stored, not recomputed from Azimuthan.
                Plane_ce p_c2 = new Plane_ce()
                {
                    A = p_c.A,
                    Azimuthan = p_c.Azimuthan,
                    C = p_c.C,
                    Center_x = p_c.Center_x,
                    Center_y = p_c.Center_y,
                    coefficient = p_c.coefficient,
                    La_cos = p_c.La_cos,
                    La_sin = p_c.La_sin,
                    Ls = p_c.Ls,
                    Mileage = p_c.Mileage,
                    Name = p_c.Name,
                    R = p_c.R,
                    R1 = p_c.R1,
                    R2 = p_c.R2,
                    X = p_c.X,
                    Y = p_c.Y
                };
                // A row showing neither 曲线 nor 直线 becomes Kind_pc.A.
                if (p_c.Kind_show == Kind_pcs.曲线)
                {
                    p_c2.Kind = Kind_pc.C;
                }
                else if (p_c.Kind_show == Kind_pcs.直线)
                {
                    p_c2.Kind = Kind_pc.L;
                }
                else
                {
                    p_c2.Kind = Kind_pc.A;
                }
                // Right becomes 1 and anything else -1, the reverse of the mapping used when the
                // rows were built.
                if (p_c.Line_R == Line_R.Right)
                {
                    p_c2.l_r = 1;
                }
                else
                {
                    p_c2.l_r = -1;
                }
                l_p_ce.Add(p_c2);
            }
            return l_p_ce;
        }
        #region 属性&&变量
        /// <summary>
        /// Starts as a new CenterLine_Unit; the setter notifies only when a different reference is
        /// assigned.
        /// </summary>
        private TOUModel.CenterLine_Unit centerLine_Unit = new TOUModel.CenterLine_Unit();

        public TOUModel.CenterLine_Unit CenterLine_Unit
        {
            get { return centerLine_Unit; }
            set
            {
                if(centerLine_Unit!=value)
                {
                    centerLine_Unit = value;
                    RisPropertyChanged("CenterLine_Unit");
                }
            }
        }
        private string centerLine_Name = null;

        /// <summary>
        /// Unlike most properties here, this one notifies on every set, even when the value is
        /// unchanged.
        /// </summary>
        public string CenterLine_Name
        {
            get { return centerLine_Name; }
            set { centerLine_Name = value; RisPropertyChanged("CenterLine_Name"); }
        }
        /// <summary>
        /// Set by the Oplance_ce_Showing and Oplane_Jdf setters when the collection is replaced and
        /// cleared by Ini; adding, removing or clearing items in place does not touch them.
        /// </summary>
        public bool isChangeCe = false;
        public bool isChangeJdf = false;
        private ObservableCollection<Plane_ce_showing> oplane_ce_show = new System.Collections.ObjectModel.ObservableCollection<Plane_ce_showing>();

        public ObservableCollection<Plane_ce_showing> Oplance_ce_Showing
        {
            get { return oplane_ce_show; }
            // Only a different instance raises isChangeCe and notifies; assigning the same
            // collection again does nothing.
            set { if (oplane_ce_show != value) { isChangeCe = true; oplane_ce_show = value; RisPropertyChanged("Oplance_ce_Showing"); } }
        }
        private ObservableCollection<Plane_jd> oplane_Jdf = new System.Collections.ObjectModel.ObservableCollection<Plane_jd>();

        public ObservableCollection<Plane_jd> Oplane_Jdf
        {
            get { return oplane_Jdf; }
            set { if (oplane_Jdf != value) { isChangeJdf = true; oplane_Jdf = value; RisPropertyChanged("Oplane_Jdf"); } }
        }
        /// <summary>
        /// Starts as a new row rather than null, so Delete_pce goes down the single-row removal
        /// path until the selection is set to null.
        /// </summary>
        private Plane_ce_showing selection_ce2 = new Plane_ce_showing();

        public Plane_ce_showing Selection_ce2
        {
            get { return selection_ce2; }
            set { if (selection_ce2 != value) { selection_ce2 = value; RisPropertyChanged("Selection_ce2"); } }
        }
        /// <summary>
        /// Starts as a new Plane_jd rather than null, so Delete_pjd removes a single row unless the
        /// selection is set to null.
        /// </summary>
        private Plane_jd selection_jd = new Plane_jd();

        public Plane_jd Selection_jd
        {
            get { return selection_jd; }
            set { if (selection_jd != value) { selection_jd = value; RisPropertyChanged("Selection_jd"); } }
        }
        private bool iscancontrol = true;

        public bool IsCanControl
        {
            get { return iscancontrol; }
            set { iscancontrol = value; RisPropertyChanged("IsCanControl"); }
        }
        private double mileage = 0;

        public double Mileage
        {
            get { return mileage; }
            set { if (mileage != value) { mileage = value; RisPropertyChanged("Mileage"); } }
        }
        private string name = "";

        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; RisPropertyChanged("Name"); } }
        }
        private double x = 0;

        public double X
        {
            get { return x; }
            set { if (x != value) { x = value; RisPropertyChanged("X"); } }
        }
        private double y = 0;

        public double Y
        {
            get { return y; }
            set { if (y != value) { y = value; RisPropertyChanged("Y"); } }
        }
        private double ls1 = 0;

        public double Ls1
        {
            get { return ls1; }
            set { if (ls1 != value) { ls1 = value; RisPropertyChanged("Ls1"); } }
        }
        private double ls2 = 0;

        public double Ls2
        {
            get { return ls2; }
            set { if (ls2 != value) { ls2 = value; RisPropertyChanged("Ls2"); } }
        }
        private double rs1 = 0;

        public double Rs1
        {
            get { return rs1; }
            set { if (rs1 != value) { rs1 = value; RisPropertyChanged("Rs1"); } }
        }
        private double rs2 = 0;

        public double Rs2
        {
            get { return rs2; }
            set { if (rs2 != value) { rs2 = value; RisPropertyChanged("Rs2"); } }
        }
        private double l = 0;

        public double L
        {
            get { return l; }
            set { if (l != value) { l = value; RisPropertyChanged("L"); } }
        }
        private double a1 = 0;

        public double a
        {
            get { return a1; }
            set { if (a1 != value) { a1 = value;RisPropertyChanged("a"); } }
        }
        private Name_pc kind1 = Name_pc.Z;

        public Name_pc kind
        {
            get { return kind1; }
            set { if (kind1 != value) { kind1 = value;RisPropertyChanged("kind"); } }
        }
        /// <summary>
        /// Default text uses the same degree, minute and second symbols as the strings built by Ini
        /// and Updata.
        /// </summary>
        private string dufenmiao = "0°00′00″";

        public string La1_dufenmiao
        {
            get { return dufenmiao; }
            set { if (dufenmiao != value) { dufenmiao = value; RisPropertyChanged("La1_dufenmiao"); } }
        }
        /// <summary>
        /// Defaults to -1, the code paired with Line_R.Left elsewhere in this class.
        /// </summary>
        private int l_r1 = -1;

        public int l_r
        {
            get { return l_r1; }
            set { if (l_r1 != value) { l_r1 = value; RisPropertyChanged("l_r"); } }
        }
        private List<int> lr_ds = new List<int>();

        public List<int> Lr_Ds
        {
            get { return lr_ds; }
            set { lr_ds = value; RisPropertyChanged("Lr_Ds"); }
        }
        private Line_R line_r = Line_R.Left;

        public Line_R Line_r
        {
            get { return line_r; }
            set { if (line_r != value) { line_r = value; RisPropertyChanged("Line_r"); } }
        }
        private List<Line_R> line_R_Ds = new List<Line_R>();

        public List<Line_R> Line_R_Ds
        {
            get { return line_R_Ds; }
            set { line_R_Ds = value; RisPropertyChanged("Line_R_Ds"); }
        }
        private double deflection = 0;

        public double Deflection
        {
            get { return deflection; }
            set { if (deflection != value) { deflection = value; RisPropertyChanged("Deflection"); } }
        }
        private Kind_pcs kind_show = Kind_pcs.直线;

        public Kind_pcs Kind_show
        {
            get { return kind_show; }
            set { kind_show = value; RisPropertyChanged("Kind_show"); }
        }
        /// <summary>
        /// Replaced by Ini with 直线, 曲线 and 缓和曲线 in that order; Kind_show values are matched against
        /// these in the conversions.
        /// </summary>
        private List<Kind_pcs> lineType_Ds = new List<Kind_pcs>();

        public List<Kind_pcs> LineType_Ds
        {
            get { return lineType_Ds; }
            set { lineType_Ds = value; RisPropertyChanged("LineType_Ds"); }
        }
        private double start_x1 = 0;

        public double start_x
        {
            get { return start_x1; }
            set { if (start_x1 != value) { start_x1 = value; RisPropertyChanged("start_x"); } }
        }
        private double start_y1 = 0;

        public double start_y
        {
            get { return start_y1; }
            set { if (start_y1 != value) { start_y1 = value; RisPropertyChanged("start_y"); } }
        }
        private double end_x1 = 0;

        public double end_x
        {
            get { return end_x1; }
            set { if (end_x1 != value) { end_x1 = value; RisPropertyChanged("end_x"); } }
        }
        private double end_y1 = 0;

        public double end_y
        {
            get { return end_y1; }
            set { if (end_y1 != value) { end_y1 = value; RisPropertyChanged("end_y"); } }
        }
        private double circle_x1 = 0;

        public double circle_x
        {
            get { return circle_x1; }
            set { if (circle_x1 != value) { circle_x1 = value; RisPropertyChanged("circle_x"); } }
        }
        private double circle_y1 = 0;

        public double circle_y
        {
            get { return circle_y1; }
            set { if (circle_y1 != value) { circle_y1 = value; RisPropertyChanged("circle_y"); } }
        }
        private double dirStart1 = 0;

        public double Azimuthan
        {
            get { return dirStart1; }
            set { if (dirStart1 != value) { dirStart1 = value; RisPropertyChanged("Azimuthan"); } }
        }
        private double dirEnd1 = 0;

        public double dirEnd
        {
            get { return dirEnd1; }
            set { if (dirEnd1 != value) { dirEnd1 = value; RisPropertyChanged("dirEnd"); } }
        }
        private double radiusStart1 = 0;

        public double radiusStart
        {
            get { return radiusStart1; }
            set { if (radiusStart1 != value) { radiusStart1 = value; RisPropertyChanged("radiusStart"); } }
        }
        private double radiusEnd1 = 0;

        public double radiusEnd
        {
            get { return radiusEnd1; }
            set { if (radiusEnd1 != value) { radiusEnd1 = value; RisPropertyChanged("radiusEnd"); } }
        }
        private double r1 = 0;

        private double R1
        {
            get { return r1; }
            set { if (r1 != value) { r1 = value; RisPropertyChanged("R1"); } }
        }
        private double r2 = 0;

        public double R2
        {
            get { return r2; }
            set { if (r2 != value) { r2 = value; RisPropertyChanged("R2"); } }
        }
        private double ls = 0;

        public double Ls
        {
            get { return ls; }
            set { if (ls != value) { ls = value; RisPropertyChanged("Ls"); } }
        }
        private double length1 = 0;

        public double length
        {
            get { return length1; }
            set { if (length1 != value) { length1 = value; RisPropertyChanged("length"); } }
        }
        private double h1 = 0;

        public double h
        {
            get { return h1; }
            set { if (h1 != value) { h1 = value; RisPropertyChanged("h"); } }
        }
        private double r = 0;

        public double R
        {
            get { return r; }
            set { if (r != value) { r = value; RisPropertyChanged("R"); } }
        }
        private double e = 0;

        public double E
        {
            get { return e; }
            set { if (e != value) { e = value; RisPropertyChanged("E"); } }
        }
        private double t1 = 0;

        public double T1
        {
            get { return t1; }
            set { if (t1 != value) { t1 = value; RisPropertyChanged("T1"); } }
        }
        private double t2 = 0;

        public double T2
        {
            get { return t2; }
            set { if (t2 != value) { t2 = value; RisPropertyChanged("T2"); } }
        }
        private double line_Length = 0;

        public double Line_Length
        {
            get { return line_Length; }
            set { if (line_Length != value) { line_Length = value; RisPropertyChanged("Line_Length"); } }
        }
        #endregion


    }
}
