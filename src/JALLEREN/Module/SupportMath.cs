/*
 * Static math and formatting helpers for survey values: swaps, 2D and 3D distances, degree and
 * radian conversion and wrapping, degree-minute-second splitting, a 0..2π direction angle, and
 * mileage strings of the form K12+345.67. All methods are pure functions or use ref/out
 * parameters, with no shared state.
 */
using Math_House;
using System;

namespace JALLEREN.Module
{
    /// <summary>
    /// 数学工具类
    /// </summary>
    public class SupportMath
    {
        /// <summary>
        /// 交换整型数字
        /// </summary>
        public static void Swap(ref int a, ref int b)
        {
            int tem = a;
            a = b;
            b = tem;
        }

        /// <summary>
        /// 交换单精度浮点数字
        /// </summary>
        public static void Swap(ref float a, ref float b)
        {
            float tem = a;
            a = b;
            b = tem;
        }

        /// <summary>
        /// 交换双精度浮点数字
        /// </summary>
        public static void Swap(ref double a, ref double b)
        {
            double tem = a;
            a = b;
            b = tem;
        }

        /// <summary>
        /// 两个三维点间的距离
        /// </summary>
        public static double GetD(TOUModel.Point_xyz p1, TOUModel.Point_xyz p2)
        {
            return Math.Sqrt(Math.Pow((p1.x - p2.x), 2) + Math.Pow(p1.y - p2.y, 2) + Math.Pow(p1.z - p2.z, 2));
        }


        /// <summary>
        /// 求2坐标的距离
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static double GetD(TOUModel.ControlPoint c1, TOUModel.ControlPoint c2)
        {
            return Math.Sqrt(Math.Pow((c1.x - c2.x), 2) + Math.Pow(c1.y - c2.y, 2) + Math.Pow(c1.z - c2.z, 2));
        }

        /// <summary>
        /// 已知两坐标差求斜距
        /// </summary>
        public static double GetD(double dx, double dy)
        {
            // Plane distance from the coordinate differences alone.
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 已知3个坐标差求斜距
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        /// <returns></returns>
        public static double GetD(double dx, double dy, double dz)
        {
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// 把弧度转为度
        /// </summary>
        /// <param name="rad">弧度</param>
        /// <returns>角度</returns>
        public static double Rad2Deg(double rad)
        {
            return rad * 180 / Math.PI;
        }

        /// <summary>
        /// 把度转为弧度
        /// </summary>
        /// <param name="deg">角度</param>
        /// <returns>弧度</returns>
        public static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180;
        }

        /// <summary>
        /// 把度 转换到 0~360度 之间来
        /// </summary>
        /// <param name="deg">原始角度</param>
        /// <returns>转换后角度</returns>
        public static double DegTo360(double deg)
        {
            // Adds or subtracts 360 repeatedly, one recursive step each time. Example: -30 gives
            // 330, and 725 gives 365, then 5.
            if (deg < 0)
                return DegTo360(deg + 360);
            else if (deg >= 360)
                return DegTo360(deg - 360);
            else
                return deg;
        }

        /// <summary>
        /// 度分秒转十进制度，只取整数度部分
        /// </summary>
        /// <param name="Dfm"></param>
        /// <param name="deg"></param>
        public static void DfmToDeg(double Dfm, out double deg)
        {
            // Only the whole-degree part is kept. Example: 30.3015 gives 30.
            deg = Math.Floor(Dfm);
        }

        /// <summary>
        /// 十进制度转度分秒
        /// </summary>
        public static void DegToDFM(double deg, out int Du, out int Fen, out double Miao)
        {
            // Works on the absolute value. Example: 12.5125 gives Du 12, Fen floor(30.75)=30, and
            // Miao 1845-1800=45.
            double d = Math.Abs(deg);
            Du = (int)Math.Floor(d);

            Fen = (int)Math.Floor((d - Du) * 60);

            Miao = 3600 * (d - Du) - 60 * Fen;

            // The sign goes on the first nonzero part only. Example: -0.25 gives 0, -15, 0.
            if (deg < 0) { if (Du != 0) Du = -Du; else if (Fen != 0) Fen = -Fen; else Miao = -Miao; }
        }

        /// <summary>
        /// 求0~2π之间的方向角（弧度）
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="dx"></param>
        /// <returns></returns>
        public static double Arctan(double dy, double dx)
        {
            // Math.Atan2 returns -π..π, and adding 2π to negatives maps it to 0..2π.
            double a = Math.Atan2(dy, dx);
            if (a < 0)
                a += 2 * Math.PI;
            return a;
        }

        #region 获取字符串

        /// <summary>
        /// 将里程转换为XK0+000的格式
        /// </summary>
        /// <param name="m"></param>
        /// <param name="decimal_places">保留小数位</param>
        /// <param name="head">里程字符串前面前缀</param>
        /// <returns></returns>
        public static string ToMileageStr(double m, int decimal_places, string head = "K")
        {
            //先取千米的部分，  再取米的部分，但是米的部分是按照小数位来的
            int qianmi = (int)(m / 1000);
            // The metre part is scaled up by one power of ten per decimal place so that the cast
            // below truncates at that precision.
            double mi = m - qianmi * 1000;
            if (decimal_places < 0)
                decimal_places = 0;
            double xiaoshuEr = 1;
            for (int i = 0; i < decimal_places; i++)
            {
                mi *= 10;
                xiaoshuEr *= 10;
            }
            // Math.Round to 6 places absorbs floating error before truncating, e.g. 34566.9999999
            // becomes 34567. The extra digits are cut, not rounded: 12345.678 with 2 places gives
            // 345.67.
            double miu = (int)Math.Round(mi, 6) / xiaoshuEr;

            // The metre part is padded to three integer digits and the requested decimals.
            // Example: 12345.678 with 2 places gives K12+345.67, and 1005 with 0 places gives
            // K1+005.
            return head + qianmi + "+" + miu.ToString("000" + (decimal_places > 0 ? "." + new string('0', decimal_places) : ""));
        }
        #endregion
    }



}
