using TOUPublic.Protocol;

namespace StationControl
{
    /// <summary>直接写给全站仪的命令（应答由被动接收收到），行格式见 SokiaBLL</summary>
    public class CMD_SokiaNet
    {
        /// <summary>读测站坐标：应答 NEZ,N,E,Z</summary>
        public string CMD_GetStationNEZ
        {
            get { return SokiaBLL.Line("NEZ"); }
        }

        /// <summary>读望远镜角度：应答 ANG,水平角,竖直角</summary>
        public string CMD_GetTelescopeAngle
        {
            get { return SokiaBLL.Line("ANG"); }
        }

        /// <summary>转动望远镜到水平角 har、竖直角 var（dddmmss 或 ddd.mmss）</summary>
        public string CMD_Look(string har, string var)
        {
            // har and var go out unchecked; a comma in either adds fields to the GOTO line.
            return SokiaBLL.Line("GOTO", har, var);
        }
    }
}
