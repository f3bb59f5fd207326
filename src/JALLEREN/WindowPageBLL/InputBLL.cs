/*
 * Passes a message text on to RisMessageBoxBroadCastEvent through Mes, and holds nothing else.
 */
using Math_House;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class InputBLL : NotityHelper
    {
        public void Mes(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }
    }
}
