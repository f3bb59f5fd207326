/*
 * Known point coordinates, with the horizontal angle, vertical angle and slope distance observed
 * to that point.
 */
namespace JALLEREN.Module
{
    /// <summary>已知点的坐标与全站仪观测值（水平角、竖直角为度，斜距为米）</summary>
    public class StaPoint
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public double har { get; set; }
        public double var { get; set; }
        public double sd { get; set; }
    }
}
