/*
 * Holds six bindable double values, X, Y, Z, D, Har and Var. Each starts at 0, and the class has
 * no logic beyond change notification.
 */
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class InputPointCoorBLL : NotityHelper
    {
        private double x = 0.0;

        public double X
        {
            get
            {
                return x;
            }
            // None of these setters checks for equality, so assigning the current value again
            // still raises a change notification.
            set
            {
                x = value;
                RisPropertyChanged("X");
            }
        }

        private double y = 0.0;

        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
                RisPropertyChanged("Y");
            }
        }

        private double z = 0.0;

        public double Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
                RisPropertyChanged("Z");
            }
        }

        private double d = 0.0;

        public double D
        {
            get
            {
                return d;
            }
            set
            {
                d = value;
                RisPropertyChanged("D");
            }
        }

        private double har = 0.0;

        public double Har
        {
            get
            {
                return har;
            }
            set
            {
                har = value;
                RisPropertyChanged("Har");
            }
        }

        private double var = 0.0;

        public double Var
        {
            get
            {
                return var;
            }
            set
            {
                var = value;
                RisPropertyChanged("Var");
            }
        }
    }
}
