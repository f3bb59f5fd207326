/*
 * Serves as the bindable state of a result page. It holds display strings for mileage, coordinates
 * and mileage range, a collection of marks, the measured point's ID, mileage, coordinates and
 * deviations, section offset rows, section areas and perimeters, and a free text value. Every
 * setter raises the inherited RisPropertyChanged so bound views refresh. Area and perimeter values
 * are rounded to three decimals as they are stored.
 */
using System;
using System.Collections.ObjectModel;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.UserPageBLL
{
    public class Result_oldBLL : NotityHelper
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
        /// Replacing MM notifies the view. Marks added to or removed from the collection are
        /// reported by ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<Mark_Message> MM { get { return mm; } set { mm = value; RisPropertyChanged("MM"); } }
        /// <summary>
        /// 测量点ID
        /// </summary>
        public int ID { get { return id; } set { id = value; RisPropertyChanged("ID"); } }
        /// <summary>
        /// 里程
        /// </summary>
        public double Mileage { get { return mileage; } set { mileage = value; RisPropertyChanged("Mileage"); } }
        /// <summary>
        /// NX,经度
        /// </summary>
        public double x_cir { get { return xcir; } set { xcir = value; RisPropertyChanged("x_cir"); } }
        /// <summary>
        /// EY,纬度
        /// </summary>
        public double y_cir { get { return ycir; } set { ycir = value; RisPropertyChanged("y_cir"); } }
        /// <summary>
        /// NX偏差值
        /// </summary>
        public double NX { get { return nx; } set { nx = value; RisPropertyChanged("NX"); } }
        /// <summary>
        /// EY偏差值
        /// </summary>
        public double EY { get { return ey; } set { ey = value; RisPropertyChanged("EY"); } }
        /// <summary>
        /// 水平偏移量
        /// </summary>
        public double HZ { get { return hz; } set { hz = value; RisPropertyChanged("HZ"); } }
        /// <summary>
        /// 断面偏移，实际和自由计算
        /// </summary>
        public ObservableCollection<Section_Show> SS
        {
            get { return ss; }
            set
            {
                // A null assignment is ignored, so SS keeps its previous collection and no change
                // is raised. Through this setter SS never becomes null.
                if (value != null)
                {
                    ss = value;
                    RisPropertyChanged("SS");
                }
            }
        }
        /// <summary>
        /// 断面面积(内侧)
        /// </summary>
        public double InArea { get { return inArea; } set { inArea = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("InArea"); } }
        /// <summary>
        /// 断面面积(外侧)
        /// </summary>
        public double OutArea { get { return outArea; } set { outArea = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("OutArea"); } }
        /// <summary>
        /// 断面面积（设计）
        /// </summary>
        public double DesignArea { get { return designArea; } set { designArea = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("DesignArea"); } }
        /// <summary>
        /// Like the area and perimeter setters, this rounds the value by formatting it with three
        /// decimals and parsing the text back in the current culture. For example, 12.34567 becomes
        /// "12.346" and is stored as 12.346.
        /// </summary>
        public double S { get { return s; } set { s = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("S"); } }
        /// <summary>
        /// 实测面积周长
        /// </summary>
        public double Perimeter_Real { get { return perimeter_Real; } set { perimeter_Real = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("Perimeter_Real"); } }
        /// <summary>
        /// 设计面积周长
        /// </summary>
        public double Perimeter_Design { get { return perimeter_Design; } set { perimeter_Design = Convert.ToDouble(string.Format("{0:N3}", value)); RisPropertyChanged("Perimeter_Design"); } }

        /// <summary>
        /// TextValue and TextStr notify only when the new value differs from the old one. The other
        /// setters notify on every assignment.
        /// </summary>
        public double TextValue { get { return textvalue; }set { if (value != textvalue) { textvalue = value; RisPropertyChanged("TextValue"); } } }
        public string TextStr { get { return textstr; } set { if (textstr != value) { textstr = value; RisPropertyChanged("TextStr"); } } }

        /// <summary>
        /// Passes the text unchanged to the inherited message-box broadcast event.
        /// </summary>
        public void MessageShow(string a)
        {
            RisMessageBoxBroadCastEvent(a);
        }
        //-------------------------------------
        #region 私有变量
        private string now_y = "里程:无";
        /// <summary>
        /// Display strings start as label text with a placeholder for no value, matching the page's
        /// labelled fields.
        /// </summary>
        private string xn = "X(N)：无";
        private string ye = "Y(E)：无";
        private string zh = "Z(H)：无";
        private string xmin = "最小里程：";
        private string xmax = "最大里程：";
        /// <summary>
        /// Collections start empty rather than null, so bindings have a list to show before any
        /// data is loaded.
        /// </summary>
        private ObservableCollection<Mark_Message> mm = new ObservableCollection<Mark_Message>();
        private int id = 0;
        private double mileage = 0;
        private double xcir = 0;
        private double ycir = 0;
        private double nx = 0;
        private double ey = 0;
        private double hz = 0;
        private ObservableCollection<Section_Show> ss = new ObservableCollection<Section_Show>();
        /// <summary>
        /// Areas, perimeters and S stay at zero until a result is assigned through their rounding
        /// setters.
        /// </summary>
        private double inArea = 0;
        private double outArea = 0;
        private double designArea = 0;
        private double s = 0;
        private double perimeter_Real = 0;
        private double perimeter_Design = 0;
        private double textvalue = 0;
        private string textstr = "";
        #endregion
    }
}
