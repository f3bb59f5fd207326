/*
 * Declares property-only records for three-dimensional points and their roles in scan registration
 * and total-station surveying: named control points, source/target pairs for a coordinate
 * transform, pairwise match candidates, a seven-parameter transform, several scanner point
 * layouts, and station observations. None of them carries behaviour. The only link between the
 * classes is that ControlPoint inherits the lowercase x, y and z of Point_xyz.
 */
namespace TOUModel
{
    public class Point_xyz
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    /// <summary>控制点（靶球）：有名字的坐标点</summary>
    public class ControlPoint : Point_xyz
    {
        public string name { get; set; }
    }

    /// <summary>转换点对：源坐标（扫描）与目标坐标（控制网）</summary>
    public class convert_point
    {
        public double SourceX { get; set; }
        public double SourceY { get; set; }
        public double SourceZ { get; set; }
        public double TargetX { get; set; }
        public double TargetY { get; set; }
        public double TargetZ { get; set; }
    }

    /// <summary>靶球匹配：两组点的点号（i1,i2 与 j1,j2）与其距离 d、得分</summary>
    public class Circle_match
    {
        public double d { get; set; }
        public int i1 { get; set; }
        public int i2 { get; set; }
        public int j1 { get; set; }
        public int j2 { get; set; }
        public int score { get; set; }
    }

    /// <summary>七参数：平移 dx,dy,dz，尺度 k，旋转 α,β,γ（弧度）</summary>
    public class SevenParameter
    {
        public double dx { get; set; }
        public double dy { get; set; }
        public double dz { get; set; }
        public double k { get; set; }
        /// <summary>
        /// The angles are stored in radians, so degree-based input must be converted before it is
        /// assigned here.
        /// </summary>
        public double α { get; set; }
        public double β { get; set; }
        public double γ { get; set; }
    }

    public class Faro_point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>带距离（扫描仪到点）的扫描点</summary>
    public class Faro_point_withR
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double R { get; set; }
    }

    public class Faro_point_Color
    {
        /// <summary>
        /// Coordinates are float here, unlike the double of Faro_point and Faro_point_withR, so
        /// large projected coordinates lose digits once stored in this type.
        /// </summary>
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public byte Color { get; set; }
    }

    /// <summary>点云文件“Cloud.XYZCMXsYsDs”的一条记录</summary>
    public class CloudAll
    {
        /// <summary>
        /// The property order follows the letters of the file name: X, Y, Z, C, M, Xs, Ys, Ds. X,
        /// Y, Z and Mileage are double, while Xs, Ys and Ds are float.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public byte Color { get; set; }
        public double Mileage { get; set; }
        public float Xs { get; set; }
        public float Ys { get; set; }
        public float Ds { get; set; }
    }

    /// <summary>全站仪观测点：坐标与水平角、竖直角（度）、斜距</summary>
    public class StaPointManager
    {
        public int ID { get; set; }
        public string name { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public double Har { get; set; }
        public double Var { get; set; }
        public double SD { get; set; }
    }

    /// <summary>测站：坐标与定向角</summary>
    public class StaMessage
    {
        public string name { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public double TranAngle { get; set; }
    }
}
