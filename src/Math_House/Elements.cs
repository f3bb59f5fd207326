/*
 * Declares the enums and property-only records shared by the alignment, vertical profile, design
 * section and over/under-break code: plane elements and intersection points, vertical grade
 * points, section elements, and measured tunnel points in single and batched form. None of the
 * types has behaviour. Other code fills and reads them and Newtonsoft.Json writes them, so saved
 * files depend on the property names and on the enum numbers.
 */
using Newtonsoft.Json;

namespace Math_House
{
    /// <summary>平曲线线元类型：直线、圆曲线、缓和曲线</summary>
    public enum Kind_pc
    {
        L = 0,
        C = 1,
        A = 2,
    }

    /// <summary>展示用的线型（与 Kind_pc 一一对应）</summary>
    public enum Kind_pcs
    {
        /// <summary>
        /// Kind_pcs uses the same numbers as Kind_pc, so a value converts between the two by a
        /// cast. 曲线 and 一般圆曲线 share 1, so ToString on that value yields only one of the two names,
        /// and which one is not guaranteed.
        /// </summary>
        直线 = 0,
        曲线 = 1,
        一般圆曲线 = 曲线,
        缓和曲线 = 2,
    }

    public enum Name_pc
    {
        Z = 0,
    }

    /// <summary>偏向：左 -1，右 1</summary>
    public enum L_R
    {
        /// <summary>
        /// L_R and Line_R carry the same -1 and 1, so a cast between them keeps the side. The int
        /// Plane_ce.l_r uses these numbers too.
        /// </summary>
        左 = -1,
        右 = 1,
    }

    public enum Line_R
    {
        Left = -1,
        Right = 1,
    }

    /// <summary>竖曲线类型：凸（K=1）与凹（K=-1）</summary>
    public enum Kind_vce
    {
        /// <summary>
        /// The numbers here are 0 and 1, unlike the ±1 stored in Vertical_ce.K, so turning one into
        /// the other needs a mapping rather than a cast. The Chinese names are aliases of the
        /// English ones.
        /// </summary>
        Ridge = 0,
        凸曲线 = Ridge,
        Depression = 1,
        凹曲线 = Depression,
    }

    /// <summary>断面元类型：直线、圆弧（不超过半圆）、圆弧（超过半圆，即右镶边）与编辑页的点类型</summary>
    public enum Kind_se
    {
        strlin = 0,
        cicur = 1,
        cicur2 = 2,
        /// <summary>
        /// 右镶边 is an alias of cicur2. Values 3 to 5 share this enum but name point positions for
        /// the editing page rather than element shapes.
        /// </summary>
        右镶边 = cicur2,
        开始点 = 3,
        中间点 = 4,
        结束点 = 5,
    }

    /// <summary>平曲线线元：起点 (X,Y)、方位角、长度；缓和曲线的曲率由 1/R1 线性变到 1/R2</summary>
    public class Plane_ce
    {
        public Name_pc Name { get; set; }
        public Kind_pc Kind { get; set; }
        public double Mileage { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Ls { get; set; }
        public double La_cos { get; set; }
        public double La_sin { get; set; }
        public double Azimuthan { get; set; }
        /// <summary>1 右偏，-1 左偏</summary>
        public int l_r { get; set; }
        public double A { get; set; }
        public double C { get; set; }
        public double R { get; set; }
        public double R1 { get; set; }
        public double R2 { get; set; }
        public double Center_x { get; set; }
        public double Center_y { get; set; }
        public double coefficient { get; set; }
    }

    /// <summary>平曲线交点</summary>
    public class Plane_jd
    {
        public string Name { get; set; }
        public double Mileage { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double R { get; set; }
        public double R1 { get; set; }
        public double R2 { get; set; }
        public double T1 { get; set; }
        public double T2 { get; set; }
        public double Ls1 { get; set; }
        public double Ls2 { get; set; }
        public double a { get; set; }
        public double Deflection { get; set; }
        public double E { get; set; }
        public double L { get; set; }
        public double C1 { get; set; }
        public double C2 { get; set; }
        public L_R l_r { get; set; }
    }

    /// <summary>竖曲线变坡点：里程、高程、坡度（%），竖曲线半径与切线长</summary>
    public class Vertical_ce
    {
        public double Mileage { get; set; }
        public double h { get; set; }
        public double Slope { get; set; }
        public double R { get; set; }
        public double T1 { get; set; }
        public double T2 { get; set; }
        public double E { get; set; }
        public int K { get; set; }
        public double Line_Length { get; set; }
        /// <summary>
        /// The JSON key is "Kind" rather than the property name. Renaming the property therefore
        /// keeps saved files readable, while changing the attribute string does not.
        /// </summary>
        [JsonProperty("Kind")]
        public Kind_vce Kind_vce { get; set; }
    }

    /// <summary>断面元：R=0 为直线，R&gt;0 为圆弧</summary>
    public class Section_element
    {
        public Kind_se kind { get; set; }
        public double Start_x { get; set; }
        public double Start_y { get; set; }
        public double End_x { get; set; }
        public double End_y { get; set; }
        public double Start_a { get; set; }
        public double End_a { get; set; }
        public double Start_d { get; set; }
        public double Center_x { get; set; }
        public double Center_y { get; set; }
        public double R { get; set; }
        public double Length { get; set; }
        public double Vx { get; set; }
        public double Vy { get; set; }
    }

    /// <summary>隧道点：里程、断面坐标 (Xs,Ys)、沿轮廓长度 xe、超欠挖值 ds</summary>
    public class Tunnel_point
    {
        public double Mileage { get; set; }
        public double Xs { get; set; }
        public double Ys { get; set; }
        public double xe { get; set; }
        public double ds { get; set; }
        public int Color { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// Has the same fields as Tunnel_point without colour and screen position. The section values
    /// are narrowed to float to match the arrays of NTunnel_point, while Mileage stays double.
    /// </summary>
    public class OU_point
    {
        public double Mileage { get; set; }
        public float Xs { get; set; }
        public float Ys { get; set; }
        public float xe { get; set; }
        public float ds { get; set; }
    }

    /// <summary>成批的隧道点（数组形式，与 .cqw 文件一致）</summary>
    public class NTunnel_point
    {
        public int Num { get; set; }
        /// <summary>
        /// Index i in Mileage, Xs, Ys, xe and ds describes one point. Num is stored on its own and
        /// is not derived from the array lengths.
        /// </summary>
        public double[] Mileage { get; set; }
        public float[] Xs { get; set; }
        public float[] Ys { get; set; }
        public float[] xe { get; set; }
        public float[] ds { get; set; }
    }

    /// <summary>点对：实测点 (X1,Y1) 与其在设计轮廓上的对应点 (X2,Y2)，ds 为有符号距离</summary>
    public class Point_Pair
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double ds { get; set; }
    }
}
