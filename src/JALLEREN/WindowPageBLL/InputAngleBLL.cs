/*
 * Converts an angle in radians into degrees, minutes and seconds for display. Ini sets HuDu, Du,
 * Fen and Miao, and finally DUFENMIAO, a text of the form degrees.minutes.seconds. Assigning a new
 * DUFENMIAO raises updateDFM_even before its property notification, so subscribers receive the
 * text first.
 */
using System;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public delegate void UpdateDFM(string dfm);
    public class InputAngleBLL : NotityHelper
    {
        public event UpdateDFM updateDFM_even;
        public void UpDFM(string dfm)
        {
            updateDFM_even?.Invoke(dfm);
        }
        private double hudu = 0.0;

        public double HuDu
        {
            get
            {
                return hudu;
            }
            set
            {
                if (hudu == value)
                    return;
                hudu = value;
                RisPropertyChanged("HuDu");
            }
        }

        private int du = 0;

        public int Du
        {
            get
            {
                return du;
            }
            set
            {
                if (du == value)
                    return;
                du = value;
                RisPropertyChanged("Du");
            }
        }

        private int fen = 0;

        public int Fen
        {
            get
            {
                return fen;
            }
            set
            {
                if (fen == value)
                    return;
                fen = value;
                RisPropertyChanged("Fen");
            }
        }

        private double miao = 0.0;

        public double Miao
        {
            get
            {
                return miao;
            }
            set
            {
                if (miao == value)
                    return;
                miao = value;
                RisPropertyChanged("Miao");
            }
        }

        public string dufenmiao = "0.0.0000";

        public string DUFENMIAO
        {
            get
            {
                return dufenmiao;
            }
            set
            {
                if (dufenmiao == value)
                    return;
                dufenmiao = value;
                UpDFM(dufenmiao);
                RisPropertyChanged("DUFENMIAO");
            }
        }

        /// <summary>
        /// Seconds are rounded to two decimals, and a rounded value of 60 carries into minutes,
        /// which in turn carry into degrees. Example: 30.999999° gives Du 30, Fen 59 and Miao
        /// 59.9964, which rounds to 60, so the result becomes 31.0.0.00. Because Math.Floor rounds
        /// down, negative angles split downwards: -0.5° gives Du -1, Fen 30 and Miao 0.
        /// </summary>
        public void Ini(double radians)
        {
            double degrees = radians * 180 / Math.PI;
            HuDu = radians;
            Du = (int)Math.Floor(degrees);
            Fen = (int)Math.Floor((degrees - du) * 60);
            // du and fen are the fields that the Du and Fen setters just wrote, so they hold the
            // same values as the properties.
            Miao = 3600 * degrees - 3600 * du - 60 * fen;
            Miao = Math.Round(Miao * 100) / 100;
            if (Miao == 60)
            {
                Fen += 1;
                Miao -= 60;
            }
            if (Fen >= 60)
            {
                Du += 1;
                Fen -= 60;
            }
            // N2 always prints two decimals and uses the current culture's decimal separator.
            DUFENMIAO = du + "." + fen + "." + String.Format("{0:N2}", miao);
        }
    }
}
