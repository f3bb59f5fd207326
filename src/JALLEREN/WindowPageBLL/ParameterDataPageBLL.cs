/*
 * Holds StartM, EndM and ParamName as bindable values. StartM and EndM notify on every assignment
 * and accept any pair of values, whatever their order.
 */
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class ParameterDataPageBLL : NotityHelper
    {

        private double startM = 0.0;

        public double StartM
        {
            get
            {
                return startM;
            }
            set
            {
                startM = value;
                RisPropertyChanged("StartM");
            }
        }

        private double endM = 0.0;

        public double EndM
        {
            get
            {
                return endM;
            }
            set
            {
                endM = value;
                RisPropertyChanged("EndM");
            }
        }

        private string paramName = "未知";

        public string ParamName
        {
            get
            {
                return paramName;
            }
            set
            {
                // Null is ignored, so the name can never become null and keeps its fixed
                // placeholder default until text is set. An empty string is accepted.
                if (value == null)
                    return;
                paramName = value;
                RisPropertyChanged("ParamName");
            }
        }
    }
}
