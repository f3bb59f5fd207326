using Math_House;

namespace JALLEREN.Module
{
    /// <summary>
    /// 用于展示的水平线元
    /// </summary>
    public class Plane_ce_showing : Math_House.Plane_ce
    {
        /// <summary>
        /// 线的偏向
        /// </summary>
        public Line_R Line_R { get; set; }
        /// <summary>
        /// 度分秒形式的方位角
        /// </summary>
        public string La1_dufenmiao { get; set; }
        /// <summary>
        /// 展示的线型
        /// </summary>
        public Kind_pcs Kind_show { get; set; }
    }
}
