/*
 * Drives a measuring instrument over a serial port and turns its readings into coordinates for a
 * bound view. Open(SerialPortParmeter) creates the port and the protocol object (baseProtocolBLL).
 * The request methods (Test, GetSD, SetPoint, Stop, GoTo, SetRefresh, SetX, LightOn, LightOff)
 * serve both as entry points and as the completion callbacks handed to that protocol object, and
 * they resend while their counter stays at zero or above. Successful readings go to the *_Show
 * properties, are logged line by line through STR, and are passed to updatepoints_even as decimal
 * degrees and distance. BuildStation sets the station position and orientation in StaPoint, which
 * CalculatePoint and the angle/coordinate helpers then use.
 */
using StationControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using JALLEREN.Module;
using TOUModel;
using TOUPublic.Communication;
using TOUPublic.Protocol;
using TOUPublic.Public.Tool;

namespace JALLEREN.UserPageBLL
{
    /// <summary>
    /// Inherits RisPropertyChanged, RisMsgBroadCastWithoutSenderEvent and
    /// RisMessageBoxBroadCastEvent from NotityHelper. Most properties here call RisPropertyChanged
    /// with their own name when set; SerialPortParmeter does not.
    /// </summary>
    public class StationControlPageBLL : NotityHelper
    {

        public delegate void UpdatePoints(double har, double var, double sd);
        public UpdatePoints updatepoints_even;
        /// <summary>
        /// Runs the subscriber synchronously on the calling thread, which for measurements is
        /// whatever thread delivered the protocol callback.
        /// </summary>
        public void UpdateP(double har, double var, double sd)
        {
            if (updatepoints_even != null)
                updatepoints_even(har, var, sd);
        }
        /// <summary>
        /// Backing field for the SerialPortParmeter property only. Open reads spParam instead, so
        /// setting this property does not change the port that Open uses.
        /// </summary>
        private SerialPortParmeter serialPortParmeter;
        public SerialPortParmeter SerialPortParmeter
        {
            get { return serialPortParmeter; }
            set
            {
                serialPortParmeter = value;
            }
        }
        /// <summary>
        /// Until this runs, SelectMode is an empty string and SelectMode_Ds has no items.
        /// Afterwards the first of the four mode names is selected.
        /// </summary>
        public void Initialize()
        {
            SelectMode_Ds = new ObservableCollection<string>()
            {
                "单次精测",
                "重复精测",
                "单次速测",
                "多次速测"
            };
            SelectMode = SelectMode_Ds[0];
        }
        /// <summary>
        /// Only Open(SerialPortParmeter) sets this to true, after the port has opened; Close sets
        /// it to false. The parameterless Open never changes it.
        /// </summary>
        public bool IsConnect = false;
        /// <summary>
        /// GetSD sets this to false and SetPoint sets it to true just before their readings go to
        /// updatepoints_even, so a subscriber can tell which request produced the point.
        /// </summary>
        public bool IsKnowMeasure = false;
        private string str = "消息";
        /// <summary>
        /// Works as a message log: each new text is raised to the view and broadcast.
        /// </summary>
        public string STR
        {
            get { return str; }
            set
            {
                // Because of this equality check, assigning the same text twice in a row
                // broadcasts it only once.
                if (str != value)
                {
                    str = value;
                    RisPropertyChanged("STR");
                    RisMsgBroadCastWithoutSenderEvent(str);
                }
            }
        }
        /// <summary>
        /// Builds the command strings that TurnTo, GetStationNEZ and GetSetTelescopeAngle write
        /// straight to comm, without going through baseProtocolBLL.
        /// </summary>
        CMD_SokiaNet cmd_Sokia = new CMD_SokiaNet();
        /// <summary>
        /// Open(SerialPortParmeter) replaces this value with the parameters it is given.
        /// </summary>
        public SerialPortParmeter spParam = new SerialPortParmeter();
        ICommunication comm;
        /// <summary>
        /// Created only in Open(SerialPortParmeter). Every request method returns at once while it
        /// is null.
        /// </summary>
        BaseProtocolBLL baseProtocolBLL;
        private void OpenCallBack(ICommunication sender, bool isOpen, string commName)
        {

        }

        private void GUIDChangedCallBack(ICommunication sender, string name, string newGuid, string oldGuid)
        {

        }
        /// <summary>
        /// Unlike the other overload, this one creates no baseProtocolBLL, sends no test and does
        /// not touch IsConnect. After it, the request methods return immediately.
        /// </summary>
        public bool Open()
        {

            comm = new SerialPortManager(false, TOUPublic.Public.Public.ProtocolType.Comm, spParam, OpenCallBack, GUIDChangedCallBack);
            comm.BeginPassiveReceive(BeginPassiveReceive_NOW);
            Thread.Sleep(1000);
            if (comm == null)
                return false;
            // Any exception from comm.Open is swallowed and reported as false, with no message.
            try
            {
                if (comm.Open())
                {
                    RisMessageBoxBroadCastEvent("成功");
                    STR = DateTime.Now.ToString() + ": 连接成功";
                }
                else
                {
                    RisMessageBoxBroadCastEvent("失败");
                    STR = DateTime.Now.ToString() + ": 连接失败";
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The protocol object is built on the same comm before the port opens, and the passive
        /// handler is registered before Open. A failed open returns false without a message.
        /// Exceptions from comm.Open are not caught here.
        /// </summary>
        public bool Open(SerialPortParmeter serialPort)
        {
            spParam = serialPort;
            comm = new SerialPortManager(false, TOUPublic.Public.Public.ProtocolType.Comm, spParam, OpenCallBack, GUIDChangedCallBack);
            baseProtocolBLL = new SokiaBLL(comm, TOUPublic.Public.Public.ProtocolType.Comm);
            comm.BeginPassiveReceive(BeginPassiveReceive_NOW);
            if (comm == null)
                return false;
            if (comm.Open())
            {
                RisMessageBoxBroadCastEvent("成功");
                STR = DateTime.Now.ToString() + ": 连接成功";
            }
            else
                return false;
            comm.BegainReceive(null);
            IsConnect = true;
            // Runs one connection test in the background. Test is entered with 1, so a single
            // request goes out with a count of 0, and this method returns true without waiting for
            // the result.
            ThreadPool.QueueUserWorkItem(a => { Test(1, "HHH", null, false); });
            return true;
        }

        /// <summary>
        /// Shares the retry pattern of the request methods below. The view calls it with sender
        /// null and isSuccess false to start a request. The protocol object calls it again with the
        /// outcome, and each failure resends with the counter lowered by one.
        /// </summary>
        public void Test(int number, string str, BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            // The counter is lowered first. An entry call with N sends with N-1, and a failed
            // reply carrying 0 drops to -1 and stops without resending.
            number--;
            if (isSuccess == true)
            {
                RisMessageBoxBroadCastEvent("Success");
                // Every success branch calls BegainReceive(null) again, except the one in
                // SetRefresh.
                comm.BegainReceive(null);
                return;
            }
            if (number < 0)
                return;
            else
                baseProtocolBLL.Test(number, str, Test);

        }


        /// <summary>
        /// On success, the reading is logged, shown in the display properties where the fields are
        /// usable, and passed to updatepoints_even with IsKnowMeasure false. On failure, the
        /// request is resent while the counter allows.
        /// </summary>
        public void GetSD(int number, BaseManager sender, bool isSuccess, string SearchState, string QEC, string Har, string Var, string SD)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                comm.BegainReceive(null);
                // Six separate STR assignments, each broadcast as its own line; the first is a
                // timestamped header.
                STR = "" + DateTime.Now.ToString() + " 测量信息：";
                STR = "搜索状态:" + SearchState;
                STR = "电量（%）:" + QEC;
                STR = "Har:" + Har;
                STR = "Var:" + Var;
                STR = "SD:" + SD;
                // The C# literal "\f" is the form-feed character, so this matches any field that
                // contains one. Such a field is treated as having no value, and its display
                // property is left unchanged.
                Regex rg = new Regex("\f");

                if (rg.IsMatch(SearchState) == false)
                {
                    SearchState_Show = SearchState;
                }
                // Removing dots does not change the form-feed test. An SD containing a form feed
                // is reported as no target found instead of updating SD_Show.
                if (rg.IsMatch(SD.Replace(".", "")) == false)
                {
                    SD_Show = SD;



                }
                else
                {
                    RisMessageBoxBroadCastEvent("未搜索到目标");
                    STR = DateTime.Now.ToString() + ": 未搜索到目标";
                }
                if (rg.IsMatch(QEC) == false)
                {
                    QEC_Show = QEC + "%";
                }
                if (rg.IsMatch(Har.Replace(".", "")) == false)
                {
                    Har_Show = Har;
                }
                if (rg.IsMatch(Var.Replace(".", "")) == false)
                {
                    Var_Show = Var;
                }
                // The tilt message appears only when both angles contain a form feed. One bad
                // angle alone just leaves its display unchanged.
                if (rg.IsMatch(Har.Replace(".", "")) == true && rg.IsMatch(Var.Replace(".", "")) == true)
                {
                    RisMessageBoxBroadCastEvent("倾斜超限");
                    STR = DateTime.Now.ToString() + ": 倾斜超限";
                }


                try
                {
                    IsKnowMeasure = false;
                    double har = DFMtoDeg(Har);
                    double var = DFMtoDeg(Var);
                    double sd = Convert.ToDouble(SD);
                    UpdateP(har, var, sd);
                }
                catch
                {
                    IsKnowMeasure = false;
                    UpdateP(0, 0, 0);
                }

                return;
            }
            if (number < 0)
                return;
            else
                baseProtocolBLL.GetSD(number, GetSD);

        }
        /// <summary>
        /// Same flow as GetSD, with these differences: IsKnowMeasure becomes true, the log has no
        /// header line, the retries go through GetSD with SetPoint as the callback, and running out
        /// of retries logs a line and sends 0, 0, 0.
        /// </summary>
        public void SetPoint(int number, BaseManager sender, bool isSuccess, string SearchState, string QEC, string Har, string Var, string SD)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                comm.BegainReceive(null);
                STR = "SearchState:" + SearchState;
                STR = "QEC:" + QEC;
                STR = "Har:" + Har;
                STR = "Var:" + Var;
                STR = "SD:" + SD;
                Regex rg = new Regex("\f");
                if (rg.IsMatch(SearchState) == false)
                {
                    SearchState_Show = SearchState;
                }
                if (rg.IsMatch(SD.Replace(".", "")) == false)
                {
                    SD_Show = SD;


                }
                else
                {
                    RisMessageBoxBroadCastEvent("未搜索到目标");
                    STR = DateTime.Now.ToString() + ": 未搜索到目标";
                }
                if (rg.IsMatch(QEC) == false)
                {
                    QEC_Show = QEC + "%";
                }
                if (rg.IsMatch(Har.Replace(".", "")) == false)
                {
                    Har_Show = Har;
                }
                if (rg.IsMatch(Var.Replace(".", "")) == false)
                {
                    Var_Show = Var;
                }
                if (rg.IsMatch(Har.Replace(".", "")) == true && rg.IsMatch(Var.Replace(".", "")) == true)
                {
                    RisMessageBoxBroadCastEvent("倾斜超限");
                    STR = DateTime.Now.ToString() + ": 倾斜超限";
                }
                try
                {
                    IsKnowMeasure = true;
                    double har = DFMtoDeg(Har);
                    double var = DFMtoDeg(Var);
                    double sd = Convert.ToDouble(SD);
                    UpdateP(har, var, sd);
                }
                catch
                {
                    IsKnowMeasure = true;
                    UpdateP(0, 0, 0);
                }

                return;
            }
            // Both branches resend the same way. They differ only in the text logged once the
            // counter is exhausted.
            if (sender == null)
            {
                if (number < 0)
                {
                    STR = "" + DateTime.Now.ToString() + "sender == null";
                    UpdateP(0, 0, 0);
                    return;
                }
                else
                    baseProtocolBLL.GetSD(number, SetPoint);
            }
            else
            {
                if (number < 0)
                {
                    STR = "" + DateTime.Now.ToString() + "number<0";
                    UpdateP(0, 0, 0);
                    return;
                }
                else
                    baseProtocolBLL.GetSD(number, SetPoint);
            }

        }
        /// <summary>
        /// Resends StopMeasureAndMotor while the counter allows. Success only logs and restarts
        /// receiving.
        /// </summary>
        public void Stop(int number, BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                comm.BegainReceive(null);
                STR = DateTime.Now.ToString() + ": 停止马达";
                return;
            }
            if (number < 0)
                return;
            else
                baseProtocolBLL.StopMeasureAndMotor(number, Stop);

        }
        /// <summary>
        /// Har and Var are passed unchanged to baseProtocolBLL.GoTo on every retry.
        /// </summary>
        public void GoTo(int number, string Har, string Var, BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                comm.BegainReceive(null);
                RisMessageBoxBroadCastEvent("完成");
                return;
            }
            if (number < 0)
                return;
            else
                baseProtocolBLL.GoTo(number, Har, Var, GoTo);

        }

        /// <summary>
        /// On success, the prism type code and constant are shown and logged. On failure, the same
        /// Type and Value are resent while the counter allows.
        /// </summary>
        public void SetRefresh(int number, string Type, string Value, BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                RisMessageBoxBroadCastEvent("设置棱镜常数成功");
                // The conversion runs before the type mapping, so a non-numeric Value throws here
                // and neither RefreshType nor STR is updated.
                RefreshValue = Convert.ToDouble(Value);
                // Any code other than "0" to "3" falls back to the same label as "0".
                switch (Type)
                {
                    case "0":
                        RefreshType = "棱镜";
                        break;
                    case "1":
                        RefreshType = "反射片";
                        break;
                    case "2":
                        RefreshType = "无棱镜";
                        break;
                    case "3":
                        RefreshType = "360棱镜";
                        break;
                    default:
                        RefreshType = "棱镜";
                        break;
                }
                STR = "" + DateTime.Now.ToString() + "设置为" + RefreshType + " 棱镜常数为" + Value;
                return;
            }
            if (number < 0)
                return;
            else
                baseProtocolBLL.SetRefresh(number, Type, Value, SetRefresh);

        }
        /// <summary>
        /// mode is forwarded unchanged to SetMeasure. When the counter runs out, failure is
        /// reported only if the last call came from a reply with a sender. An entry call with
        /// sender null and number 0 or less returns silently.
        /// </summary>
        public void SetX(int number, string mode, BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            number--;
            if (isSuccess == true)
            {
                RisMessageBoxBroadCastEvent("设置成功");
                STR = DateTime.Now.ToString() + " :" + "设置成功";
                comm.BegainReceive(null);
                return;
            }
            if (sender == null)
            {
                if (number < 0)
                    return;
                else
                    baseProtocolBLL.SetMeasure(number, mode, SetX);
            }
            else
            {
                if (number < 0)
                {
                    RisMessageBoxBroadCastEvent("设置失败");
                    return;
                }
                else
                    baseProtocolBLL.SetMeasure(number, mode, SetX);
            }

        }
        /// <summary>
        /// Has no counter. An entry call (null, false) sends the command with this method as the
        /// callback. A failed reply with a non-null sender reports failure and is not resent.
        /// </summary>
        public void LightOn(BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            if (isSuccess == true)
            {
                RisMessageBoxBroadCastEvent("打开激光");
                comm.BegainReceive(null);
                return;
            }
            if (sender == null)
            {
                baseProtocolBLL.LightOn(LightOn);
            }
            else
            {
                RisMessageBoxBroadCastEvent("打开激光失败");
            }
        }
        /// <summary>
        /// Follows the same send and report rules as LightOn for the laser-off command.
        /// </summary>
        public void LightOff(BaseManager sender, bool isSuccess)
        {
            if (baseProtocolBLL == null)
                return;

            if (isSuccess == true)
            {
                RisMessageBoxBroadCastEvent("关闭激光");
                comm.BegainReceive(null);
                return;
            }
            if (sender == null)
            {
                baseProtocolBLL.LightOff(LightOff);
            }
            else
            {
                RisMessageBoxBroadCastEvent("关闭激光失败");
            }
        }
        public void Close()
        {
            // comm is not cleared on close, so the comm == null checks in TurnTo and elsewhere
            // still pass after Close. IsConnect is what reflects the closed state.
            if (comm == null)
            {
                RisMessageBoxBroadCastEvent("连接不存在");
                STR = DateTime.Now.ToString() + ": 连接不存在";
                IsConnect = false;
                return;
            }
            // If Close throws, IsConnect keeps its previous value.
            try
            {
                comm.Close();
                IsConnect = false;
                RisMessageBoxBroadCastEvent("已断开");
                STR = DateTime.Now.ToString() + ": 已断开连接";
            }
            catch
            {
                RisMessageBoxBroadCastEvent("无法断开");
                STR = DateTime.Now.ToString() + ": 无法断开连接";
            }
        }
        /// <summary>
        /// Each chunk is decoded as UTF-8 and its CRLF pairs are removed, but a lone CR or LF
        /// stays. Chunks are not joined, so one reply can appear as several STR lines.
        /// </summary>
        public void BeginPassiveReceive_NOW(ICommunication sender, byte[] bytes)
        {
            try
            {
                string text = Encoding.UTF8.GetString(bytes);
                STR = text.Replace("\r\n", "");
            }
            catch (Exception e)
            {
                RisMessageBoxBroadCastEvent("ERROR" + e.Message);
                STR = "ERROR" + e.Message;
                return;
            }
        }
        /// <summary>
        /// Converts decimal degrees to the DDDMMSS text built by DoubleToString before writing the
        /// look command directly to the port.
        /// </summary>
        public void TurnTo(double Har, double Var)
        {
            if (comm == null)
            {
                RisMessageBoxBroadCastEvent("连接不存在");
                return;
            }

            comm.WriteString(cmd_Sokia.CMD_Look(DoubleToString(Har), DoubleToString(Var)));
        }
        /// <summary>
        /// Passes both strings unchanged to CMD_Look, with no conversion or format check.
        /// </summary>
        public void TurnTo(string Har, string Var)
        {
            if (comm == null)
            {
                RisMessageBoxBroadCastEvent("连接不存在");
                return;
            }

            comm.WriteString(cmd_Sokia.CMD_Look(Har, Var));
        }
        /// <summary>
        /// Converts decimal degrees to DDDMMSS text. Degrees are padded to at least three digits,
        /// and minutes and seconds to two. Example: 123.5 gives 123, 30 and 0, which becomes
        /// "1233000". Seconds are truncated, so floating error just below a whole second drops to
        /// the lower second.
        /// </summary>
        public string DoubleToString(double Har)
        {
            int degree = (int)Math.Floor(Har);
            int minute = (int)Math.Floor((Har * 60 - degree * 60));
            int second = (int)(Har * 3600 - degree * 3600 - minute * 60);

            string retHar = "";
            if (degree < 10)
            {
                retHar = "00" + degree;
            }
            else if (degree < 100)
            {
                retHar = "0" + degree;
            }
            else
            {
                retHar = degree.ToString();
            }
            if (minute < 10)
            {
                retHar = retHar + "0" + minute;
            }
            else
            {
                retHar = retHar + minute;
            }
            if (second < 10)
            {
                retHar = retHar + "0" + second;
            }
            else
            {
                retHar = retHar + second;
            }
            return retHar;
        }
        /// <summary>
        /// Converts a packed DDD.MMSS value to DDDMMSS text. Example: 123.3045 gives degree 123,
        /// minute 30 and second 45, which becomes "1233045".
        /// </summary>
        public string DfmToString(double Dfm)
        {
            int degree = (int)Math.Floor(Dfm);
            // Rounding to six places before flooring stops a minute value computed as just under a
            // whole number, such as 29.9999999, from dropping to 29.
            int minute = (int)Math.Floor(Math.Round(Dfm * 100 - degree * 100, 6));
            int second = (int)Math.Round(Dfm * 10000 - degree * 10000 - minute * 100);

            string retHar = "";
            if (degree < 10)
            {
                retHar = "00" + degree;
            }
            else if (degree < 100)
            {
                retHar = "0" + degree;
            }
            else
            {
                retHar = degree.ToString();
            }
            if (minute < 10)
            {
                retHar = retHar + "0" + minute;
            }
            else
            {
                retHar = retHar + minute;
            }
            if (second < 10)
            {
                retHar = retHar + "0" + second;
            }
            else
            {
                retHar = retHar + second;
            }
            return retHar;
        }
        /// <summary>
        /// This only writes the command. This class handles incoming text only in
        /// BeginPassiveReceive_NOW, which posts it to STR.
        /// </summary>
        public void GetStationNEZ()
        {
            if (comm == null)
            {
                RisMessageBoxBroadCastEvent("连接不存在");
                return;
            }

            comm.WriteString(cmd_Sokia.CMD_GetStationNEZ);
        }
        /// <summary>
        /// Like GetStationNEZ, this writes the command directly, and any reply reaches only
        /// BeginPassiveReceive_NOW.
        /// </summary>
        public void GetSetTelescopeAngle()
        {
            if (comm == null)
            {
                RisMessageBoxBroadCastEvent("连接不存在");
                return;
            }

            comm.WriteString(cmd_Sokia.CMD_GetTelescopeAngle);
        }
        /// <summary>
        /// The display properties below raise a change notification on every set, even when the
        /// value is unchanged.
        /// </summary>
        string x_show = "";
        public string X_Show
        {
            get { return x_show; }
            set
            {
                x_show = value;
                RisPropertyChanged("X_Show");
            }
        }
        string y_show = "";
        public string Y_Show
        {
            get { return y_show; }
            set
            {
                y_show = value;
                RisPropertyChanged("Y_Show");
            }
        }
        string z_show = "";
        public string Z_Show
        {
            get { return z_show; }
            set
            {
                z_show = value;
                RisPropertyChanged("Z_Show");
            }
        }

        string searchstate = "";
        public string SearchState_Show
        {
            get { return searchstate; }
            set
            {
                searchstate = value;
                RisPropertyChanged("SearchState_Show");
            }
        }
        string har_show = "";
        public string Har_Show
        {
            get { return har_show; }
            set
            {
                har_show = value;
                RisPropertyChanged("Har_Show");
            }
        }
        string var_show = "";
        public string Var_Show
        {
            get { return var_show; }
            set
            {
                var_show = value;
                RisPropertyChanged("Var_Show");
            }
        }
        string sd_show = "";
        public string SD_Show
        {
            get { return sd_show; }
            set
            {
                sd_show = value;
                RisPropertyChanged("SD_Show");
            }
        }
        string qec = "";
        public string QEC_Show
        {
            get { return qec; }
            set
            {
                qec = value;
                RisPropertyChanged("QEC_Show");
            }
        }

        string selectmode = "";
        public string SelectMode
        {
            get { return selectmode; }
            set
            {
                selectmode = value;
                RisPropertyChanged("SelectMode");
            }
        }

        /// <summary>
        /// Initialize replaces this collection rather than filling it, so a view sees the new list
        /// through the SelectMode_Ds notification.
        /// </summary>
        ObservableCollection<string> selectmode_ds = new ObservableCollection<string>();
        public ObservableCollection<string> SelectMode_Ds
        {
            get { return selectmode_ds; }
            set
            {
                selectmode_ds = value;
                RisPropertyChanged("SelectMode_Ds");
            }
        }
        double stax = 0;
        public double StaX
        {
            get { return stax; }
            set
            {
                stax = value;
                RisPropertyChanged("StaX");
            }
        }
        double stay = 0;
        public double StaY
        {
            get { return stay; }
            set
            {
                stay = value;
                RisPropertyChanged("StaY");
            }
        }
        double staz = 0;
        public double StaZ
        {
            get { return staz; }
            set
            {
                staz = value;
                RisPropertyChanged("StaZ");
            }
        }
        string refreshtype = "无棱镜";
        public string RefreshType
        {
            get { return refreshtype; }
            set
            {
                refreshtype = value;
                RisPropertyChanged("RefreshType");
            }
        }
        double refreshvalue = 0;
        public double RefreshValue
        {
            get { return refreshvalue; }
            set
            {
                refreshvalue = value;
                RisPropertyChanged("RefreshValue");
            }
        }
        ObservableCollection<StaPointManager> staPointManagers = new ObservableCollection<StaPointManager>();
        public ObservableCollection<StaPointManager> LSPM
        {
            get { return staPointManagers; }
            set
            {
                staPointManagers = value;
                RisPropertyChanged("LSPM");
            }
        }
        public double DFMtoDeg(string DFM)
        {
            double targetValue = Convert.ToDouble(DFM);
            double positiveValue = Math.Abs(targetValue);
            double retAngle = DHI(positiveValue);
            if (targetValue < 0)
                retAngle = -retAngle;
            return retAngle;
        }
        /// <summary>
        /// DFM转换为DHI
        /// </summary>
        /// <param name="dfm"></param>
        /// <returns></returns>
        private double DHI(double dfm)
        {
            double deg = Math.Floor(dfm);//获取度数
            // Rounding to six places before flooring stops a value such as 29.9999999 from giving
            // 29 minutes. Seconds are the remaining hundredths and are not rounded.
            double minT = Math.Floor(Math.Round((dfm - deg) * 100, 6));
            double s = ((dfm - deg) * 10000) - (minT * 100);//获取秒
            // Example: 12.3045 gives 12 + 30/60 + 45/3600 = 12.5125.
            return deg + minT / 60 + s / 3600;//DFM转换为DHI
        }
        /// <summary>
        /// 以"00000.0000"将角度值转换成左边前加0符号、后2位是秒、中间两位是分、后面的字符是度的字符串
        /// </summary>
        /// <param name="dJiao">传入的角度值</param>
        /// <returns>返回的结果</returns>
        public string DHIRange(double dJiao)
        {
            double absJiao = Math.Abs(dJiao);
            int deg = Convert.ToInt32(Math.Floor(absJiao));
            double minutes = (absJiao - deg) * 60;
            Int32 min = Convert.ToInt32(Math.Floor(minutes));
            double seconds = (minutes - min) * 60;
            // Minutes and seconds are floored, so floating error such as 26.9999 seconds yields
            // 26.
            int sec = Convert.ToInt32(Math.Floor(seconds));
            string text = "";
            // Only one 360 is subtracted, so 360 to 719 map into 0 to 359, while 720 and above
            // stay at 360 or more.
            if (deg >= 360)
            {
                deg = deg - 360;
            }
            if (deg < 10)
            {
                text = "00" + deg;
            }
            else if (deg < 100)
            {
                text = "0" + deg;
            }
            else
            {
                text = deg.ToString();
            }
            if (min < 10)
            {
                text = string.Format("{0}0{1}", text, min);
            }
            else
            {
                text = text + min;
            }
            if (sec < 10)
            {
                text = string.Format("{0}0{1}", text, sec);
            }
            else
            {
                text = text + sec;
            }
            // The sign comes from the original value and is added after padding. Example: -10.5
            // gives "-0103000".
            if (dJiao < 0)
            {
                text = "-" + text;
            }
            return text;
        }
        public string DHAPosition(string Position)
        {
            // The unescaped "." matches any character. Only the first match is used, and anything
            // after the four digits is ignored. With no match, every group is empty and the result
            // is "". Example: "12.3045" gives "0123045".
            Match m = Regex.Match(Position, @"(\d+).(\d\d)(\d\d)");
            string deg = m.Groups[1].Value;
            if (deg.Length == 1)
            {
                deg = "00" + deg;
            }
            else if (deg.Length == 2)
            {
                deg = "0" + deg;
            }
            return deg + m.Groups[2].Value + m.Groups[3].Value;
        }
        /// <summary>
        /// Sets StaPoint in one of two ways: from a point named S taken as the known station, or by
        /// intersecting distances to the first two points. The orientation comes from GetZ0 in both
        /// cases, and StaX, StaY and StaZ and the log are updated to match.
        /// </summary>
        public void BuildStation(List<StaPointManager> Lsp)
        {
            // Any list with fewer than two entries stops here, even if one of them is the station.
            if (Lsp.Count < 2)
            {
                RisMessageBoxBroadCastEvent("必须有两个已知点才可进行建站");
                return;
            }
            // A point named S supplies the station coordinates directly.
            StaPointManager m = Lsp.Find((l) => l.name == "S");
            if (m == null)
            {
                // Angles reach getStaPointBy2p in radians. Only the first two entries set the
                // position, but every entry contributes to the orientation in GetZ0.
                StaPoint = getStaPointBy2p(Lsp[0].x, Lsp[0].y, Lsp[0].z, SupportMath.Deg2Rad(Lsp[0].Har), SupportMath.Deg2Rad(Lsp[0].Var), Lsp[0].SD,
                    Lsp[1].x, Lsp[1].y, Lsp[1].z, SupportMath.Deg2Rad(Lsp[1].Har), SupportMath.Deg2Rad(Lsp[1].Var), Lsp[1].SD);
                // TranAngle is the orientation that CalculatePoint, GetXYZ, GetDx and GetDy add to
                // each measured Har.
                StaPoint.TranAngle = GetZ0(Lsp, StaPoint.x, StaPoint.y);

                StaPoint.name = "S";
                RisMessageBoxBroadCastEvent("建站完成");
                StaX = StaPoint.x; StaY = StaPoint.y; StaZ = StaPoint.z;
                STR = "Z0：" + StaPoint.TranAngle;
            }
            else
            {
                StaPoint = new StaMessage()
                {
                    x = m.x,
                    y = m.y,
                    z = m.z,
                    name = m.name
                };
                // Removing S changes the caller's list, so only the other points set the
                // orientation. Because the list held at least two entries, at least one remains.
                Lsp.Remove(m);
                StaPoint.TranAngle = GetZ0(Lsp, StaPoint.x, StaPoint.y);
                StaPoint.name = "S";

                RisMessageBoxBroadCastEvent("建站完成");
                StaX = StaPoint.x; StaY = StaPoint.y; StaZ = StaPoint.z;
                STR = "Z0：" + StaPoint.TranAngle;
            }
        }
        /// <summary>
        /// BuildStation replaces this. CalculatePoint reads whatever it holds, including this
        /// initial value before any station is built.
        /// </summary>
        public StaMessage StaPoint = new StaMessage() { name = "" };
        /// <summary>
        /// Computes the orientation Z0 in degrees. For each point, the direction from the station
        /// given by SupportMath.Arctan, converted to degrees, minus its measured Har is one
        /// estimate, and the estimates are averaged.
        /// </summary>
        public double GetZ0(List<StaPointManager> lsp, double Xs0, double Ys0)
        {
            double ret = 0;
            int Count = lsp.Count;
            double[] dataZ = new double[Count];
            double[] dataZ0 = new double[Count];
            for (int i = 0; i < Count; i++)
            {
                StaPointManager m = lsp[i];
                double tAngle = SupportMath.Arctan(m.y - Ys0, m.x - Xs0);
                dataZ[i] = SupportMath.Rad2Deg(tAngle) - m.Har;

                dataZ0[i] = SupportMath.DegTo360(dataZ[i]);

            }

            // Only neighbouring entries in list order are compared. If any pair of normalized
            // estimates differs by more than 180, such as 359 and 1 whose plain mean would be 180,
            // the raw estimates are averaged instead and returned without normalizing.
            if (Count > 1)
            {

                for (int i = 0; i < Count - 1; i++)
                {
                    double d = Math.Abs(dataZ0[i] - dataZ0[i + 1]);
                    if (d > 180)
                    {
                        return dataZ.Sum() / Count;

                    }

                }
                ret = dataZ0.Sum() / Count;


            }
            else
                ret = dataZ0[0];

            return ret;
        }
        #region 测站点计算未知点
        /// <summary>
        /// 已知测站点得到，第三个点，例如角度为Har、Var、sd
        /// </summary>
        /// <param name="har">Har</param>
        /// <param name="var">Var</param>
        /// <param name="sd">Sd</param>
        /// <param name="sta"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void GetXYZ(double har, double var, double sd, StaMessage sta, out double x, out double y, out double z)
        {
            // The direction is Har plus the station's TranAngle. Var is measured from the
            // vertical, since its cosine gives the height difference in GetDz.
            x = GetDx(har, var, sd, sta.TranAngle) + sta.x;
            y = GetDy(har, var, sd, sta.TranAngle) + sta.y;
            z = GetDz(var, sd) + sta.z;
        }
        /// <summary>
        /// 已知测站点坐标、未知点坐标，算出Har、Var、Sd
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="sta"></param>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <param name="sd"></param>
        public void GetHVS(double x, double y, double z, StaMessage sta, out double har, out double var, out double sd)
        {
            // sd is the 3D distance and d the horizontal one.
            sd = SupportMath.GetD(x - sta.x, y - sta.y, z - sta.z);
            double d = SupportMath.GetD(x - sta.x, y - sta.y);
            // The vertical angle is 90 degrees minus the elevation, the same from-vertical angle
            // that GetDz and GetDx use.
            var = SupportMath.Rad2Deg(90.0 / 180.0 * Math.PI - Math.Atan2(z - sta.z, d));
            // Subtracting TranAngle undoes the Har + TranAngle used by GetDx and GetDy.
            har = SupportMath.Rad2Deg(SupportMath.Arctan(y - sta.y, x - sta.x)) - sta.TranAngle;
            har = SupportMath.DegTo360(har);
            var = SupportMath.DegTo360(var);
        }
        /// <summary>
        /// 计算dx
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <param name="sd"></param>
        /// <param name="tAngle"></param>
        /// <returns></returns>
        public double GetDx(double har, double var, double sd, double tAngle)
        {
            // Example: har 0, tAngle 90, var 90, sd 10 gives dx of about 0 here, and 10 from
            // GetDy.
            return sd * Math.Sin(SupportMath.Deg2Rad(var)) * Math.Cos(SupportMath.Deg2Rad(har + tAngle));
        }
        /// <summary>
        /// 计算dy
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <param name="sd"></param>
        /// <param name="tAngle"></param>
        /// <returns></returns>
        public double GetDy(double har, double var, double sd, double tAngle)
        {
            return sd * Math.Sin(SupportMath.Deg2Rad(var)) * Math.Sin(SupportMath.Deg2Rad(har + tAngle));
        }
        /// <summary>
        /// 计算dz
        /// </summary>
        /// <param name="var"></param>
        /// <param name="sd"></param>
        /// <returns></returns>
        public double GetDz(double var, double sd)
        {
            // var 90 gives no height change; var 0 gives the full sd.
            return sd * Math.Cos(SupportMath.Deg2Rad(var));
        }
        /// <summary>
        /// 通过测站点得到测量点的坐标
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <param name="sd"></param>
        /// <returns></returns>
        public StaMessage CalculatePoint(double har, double var, double sd)
        {
            // Uses the same formulas as GetXYZ but reads the station from StaPoint.
            double dZ = sd * Math.Cos(SupportMath.Deg2Rad(var));
            double disXoY = sd * Math.Sin(SupportMath.Deg2Rad(var));
            double dX = disXoY * Math.Cos(SupportMath.Deg2Rad(har + StaPoint.TranAngle));
            double dY = disXoY * Math.Sin(SupportMath.Deg2Rad(har + StaPoint.TranAngle));
            return new StaMessage()
            {
                x = (StaPoint.x + dX),
                y = (StaPoint.y + dY),
                z = (StaPoint.z + dZ),
                name = "M"
            };
        }
        /// <summary>
        /// 通过两个已知点和角度距离反求测站点固定方法，测站方法是前进交会法，目标点的角度是全圆方法0-360度
        /// </summary>
        /// <param name="target1_x">第一个目标点x</param>
        /// <param name="target1_y">第一个目标点y</param>
        /// <param name="target1_z">第一个目标点z</param>
        /// <param name="target1_ha">第一个目标点水平角(这个角度的单位是弧度)</param>
        /// <param name="target1_va">第一个目标点垂直角(这个角度的单位是弧度)</param>
        /// <param name="target1_sd">第一个目标点斜距</param>
        /// <param name="target2_x">第二个目标点x</param>
        /// <param name="target2_y">第二个目标点y</param>
        /// <param name="target2_z">第二个目标点z</param>
        /// <param name="target2_ha">第二个目标点水平角(这个角度的单位是弧度)</param>
        /// <param name="target2_va">第二个目标点垂直角(这个角度的单位是弧度)</param>
        /// <param name="target2_sd">第二个目标点斜距</param>
        /// <returns></returns>
        public StaMessage getStaPointBy2p(double target1_x, double target1_y, double target1_z, double target1_ha, double target1_va, double target1_sd, double target2_x, double target2_y, double target2_z, double target2_ha, double target2_va, double target2_sd)
        {
            double[] result = new double[2];
            double stationZ = 0;
            // Any exception is swallowed, and the StaMessage is built from result and stationZ as
            // they stand. Both start as zeros.
            try
            {
                double angleDiff = target2_ha - target1_ha;
                // Brings the angle from target 1 to target 2 into the range 0 to 2π with a single
                // wrap.
                if (angleDiff < 0) angleDiff += Math.PI * 2; else if (angleDiff > Math.PI * 2) angleDiff -= Math.PI * 2;
                // Horizontal distance from the station to each target: slope distance times the
                // sine of the from-vertical angle.
                double a = Math.Sin(target1_va) * target1_sd;
                double b = Math.Sin(target2_va) * target2_sd;
                // Above π the targets are swapped. Since linearIntersection_cw places the station
                // to the left of its first-to-second direction, swapping puts it on the other side
                // of the line through the targets.
                if (angleDiff > Math.PI)
                {
                    linearIntersection_cw(out result, target2_x, target2_y, b, target1_x, target1_y, a);
                }
                else
                {
                    linearIntersection_cw(out result, target1_x, target1_y, a, target2_x, target2_y, b);
                }
                // Each target gives a station height, its z minus the vertical component, and the
                // two heights are averaged.
                double z1 = target1_z - Math.Cos(target1_va) * target1_sd;
                double z2 = target2_z - Math.Cos(target2_va) * target2_sd;
                stationZ = (z1 + z2) / 2;
            }
            catch { }

            return new StaMessage()
            {
                x = result[0],
                y = result[1],
                z = stationZ,
                name = ""
            };
        }
        /// <summary>
        /// Finds the point at distance da from A and db from B, on the left of the direction A to
        /// B. The result goes into coor as x, y.
        /// </summary>
        public void linearIntersection_cw(out double[] coor, double xa, double ya, double da, double xb, double yb, double db)
        {
            coor = new double[2];
            if (ya == yb)
                yb += 0.000000000001;
            // π/2 minus atan2(Δx, Δy) turns the bearing of A to B into an angle measured
            // counterclockwise from the x axis.
            double A_az = Math.PI / 2 - Math.Atan2(xb - xa, yb - ya);
            if (A_az < 0) A_az += Math.PI * 2;
            double sd_a = da;
            double sd_b = db;
            double d = Math.Sqrt((xa - xb) * (xa - xb) + (ya - yb) * (ya - yb));
            // Law of cosines for the angle at A. The clamp keeps Acos valid when the distances
            // cannot form a triangle, and the point then falls on the line through A and B.
            double x1 = sd_a * Math.Cos(Math.Acos(Math.Max(-1, Math.Min(1, (d * d + sd_a * sd_a - sd_b * sd_b) / (2 * sd_a * d)))));
            double y1 = Math.Sqrt(sd_a * sd_a - x1 * x1);
            // Rotating (x1, y1) by A_az puts the station to the left of A to B. Example: A(0,0),
            // B(0,10), da 6, db 8 gives cosine 0.6, x1 3.6, y1 4.8, A_az π/2, so the station is
            // (-4.8, 3.6), which is 6 from A and 8 from B.
            coor[0] = xa + x1 * Math.Cos(A_az) - y1 * Math.Sin(A_az);
            coor[1] = ya + x1 * Math.Sin(A_az) + y1 * Math.Cos(A_az);
        }
        #endregion
    }
}
