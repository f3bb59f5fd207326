/*
 * Declares the records behind settings and reports: the program parameter set with its colour band
 * for over/under-break values, scanner connection entries, per-section report figures, and the
 * main window's tree of named nodes with buttons. All of them are property bags for serialization
 * and display, and three classes are declared empty.
 */
using System.Collections.Generic;

namespace TOUModel
{
    /// <summary>色带的一段：超欠挖值在 [left_limit, right_limit) 内的颜色</summary>
    public class ColorPicker
    {
        public string name { get; set; }
        /// <summary>
        /// Under the half-open rule in the summary, bands [-0.1, 0) and [0, 0.1) put a value of
        /// exactly 0 in the second band.
        /// </summary>
        public double left_limit { get; set; }
        public double right_limit { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>软件参数（Setting.json）</summary>
    public class Setting_Parameter
    {
        public string ThemeName { get; set; }
        public string MeasureCompany { get; set; }
        public string MeasurePerson { get; set; }
        public string MeasureMessage { get; set; }
        public double Max_Over { get; set; }
        public double Max_Underbreak { get; set; }
        public double MileageUnit_Quantity { get; set; }
        public double MileageUnit_Section { get; set; }
        public double Mileage_User { get; set; }
        public double Width_CutSection { get; set; }
        public double BallRidus { get; set; }
        public double FilterOverPoint_Limit { get; set; }
        public bool IsAutoSaveCloud { get; set; }
        /// <summary>
        /// Unlike the model lists elsewhere, this list has no initialiser. It is null on a new
        /// instance and after loading JSON that lacks the key.
        /// </summary>
        public List<ColorPicker> OU_ColorMap { get; set; }
    }

    public enum ScannerType
    {
        BIM360 = 0,
        Linux = 1,
    }

    /// <summary>扫描仪连接信息（ScannerKey.tou）</summary>
    public class ScannerConnectParam
    {
        public int ID { get; set; }
        public string ScannerName { get; set; }
        /// <summary>
        /// Under Newtonsoft's default enum handling, this is saved as its number, 0 or 1.
        /// </summary>
        public ScannerType Type { get; set; }
        public string IP { get; set; }
        public string Key { get; set; }
    }

    /// <summary>断面报告：一个断面的面积、周长与超欠挖统计</summary>
    public class SectionReport
    {
        public string Project { get; set; }
        public string Road { get; set; }
        public string ProMessage { get; set; }
        public string DoPerson { get; set; }
        public string DoCompany { get; set; }
        public string DoDate { get; set; }
        public string DoMessage { get; set; }
        public string SavePhotoPath { get; set; }
        public double Mileage { get; set; }
        public double C_max { get; set; }
        public double Q_max { get; set; }
        public double CQ_mean { get; set; }
        public double Area_Design { get; set; }
        public double Area_Real { get; set; }
        public double Area_More { get; set; }
        public double Area_Less { get; set; }
        public double Perimeter_Design { get; set; }
        public double Perimeter_Real { get; set; }
    }

    public class TaskManagerShow
    {
    }

    public class Mark_Message
    {
    }

    public class Section_Show
    {
    }

    /// <summary>主窗口树的一个节点</summary>
    public class MainTreeViewShow
    {
        public string Name { get; set; }
        /// <summary>
        /// Neither list is initialised, so a node built without children or buttons carries null
        /// here, and tree code must allow for that.
        /// </summary>
        public List<MainTreeViewShow> TreeChildren { get; set; }
        public List<ButtonType> LButtonType { get; set; }
    }

    /// <summary>树节点上的按钮：PID 为页面号，GoWhere 为跳转码</summary>
    public class ButtonType
    {
        public int PID { get; set; }
        public string ButtonName { get; set; }
        public string GoWhere { get; set; }
    }
}
