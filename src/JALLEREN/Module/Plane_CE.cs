using Math_House;
using TOUPublic;

namespace JALLEREN.Module
{
    /// <summary>
    /// 水平线元
    /// <para>一个坐标系，点完水平，就把中线转成Full_Plane_ce</para>
    /// </summary>
    public class Plane_CE
    {
        /// <summary>
        /// 里程
        /// </summary>
        public double Mileage { get; set; }
        /// <summary>
        /// 线型
        /// </summary>
        public Kind_pcs LineType { get; set; }
        /// <summary>
        /// 起始x坐标
        /// </summary>
        public double start_x { get; set; }
        /// <summary>
        /// 起始y坐标
        /// </summary>
        public double start_y { get; set; }
        /// <summary>
        /// 末尾x坐标
        /// </summary>
        public double end_x { get; set; }
        /// <summary>
        /// 末尾y坐标
        /// </summary>
        public double end_y { get; set; }
        /// <summary>
        /// 圆心x坐标
        /// </summary>
        public double circle_x { get; set; }
        /// <summary>
        /// 圆心y坐标
        /// </summary>
        public double circle_y { get; set; }
        /// <summary>
        /// 方向角
        /// </summary>
        public double dirStart { get; set; }
        /// <summary>
        /// 方向角
        /// </summary>
        public double dirEnd { get; set; }
        /// <summary>
        /// 起点半径
        /// </summary>
        public double radiusStart { get; set; }
        /// <summary>
        /// 终点半径
        /// </summary>
        public double radiusEnd { get; set; }
        /// <summary>
        /// 线长
        /// </summary>
        public double length { get; set; }
        /// <summary>
        /// 1右偏 -1左偏
        /// </summary>
        public L_R l_r { get; set; }
    }
}
