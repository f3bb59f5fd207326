/*
 * Holds the text shown on a result comparison page: the current mileage, the absolute X/Y/Z
 * coordinates and the mileage range. Each value is a string whose setter raises the inherited
 * RisPropertyChanged notification, so bound views refresh. The public SU field carries a section
 * unit, but as a plain field it raises no notification when it is replaced.
 */
using TOUModel;

namespace JALLEREN.UserPageBLL
{
    public class ResultComparePageBLL : TOUPublic.Public.Tool.NotityHelper
    {
        /// <summary>
        /// 当前里程
        /// </summary>
        public string Now_Y { get { return now_y; } set { now_y = value; RisPropertyChanged("Now_Y"); } }
        /// <summary>
        /// 绝对坐标X,N,经度
        /// </summary>
        public string XN { get { return xn; } set { xn = value; RisPropertyChanged("XN"); } }
        /// <summary>
        /// 绝对坐标Y,E,纬度
        /// </summary>
        public string YE { get { return ye; } set { ye = value; RisPropertyChanged("YE"); } }
        /// <summary>
        /// 绝对坐标Z
        /// </summary>
        public string ZH { get { return zh; } set { zh = value; RisPropertyChanged("ZH"); } }
        /// <summary>
        /// 最小里程
        /// </summary>
        public string XMIN { get { return xmin; } set { xmin = value; RisPropertyChanged("XMIN"); } }
        /// <summary>
        /// 最大里程
        /// </summary>
        public string XMAX { get { return xmax; } set { xmax = value; RisPropertyChanged("XMAX"); } }

        /// <summary>
        /// 断面单元
        /// </summary>
        public Section_Unit SU = new Section_Unit();
        //------------------------------------------------------
        #region 私有变量
        private string now_y = "里程:无";
        /// <summary>
        /// Defaults are label text followed by a placeholder, so the page shows labelled empty
        /// values before any result is assigned. These setters notify on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        private string xn = "X(N)：无";
        private string ye = "Y(E)：无";
        private string zh = "Z(H)：无";
        private string xmin = "最小里程：";
        private string xmax = "最大里程：";
        #endregion
    }
}
